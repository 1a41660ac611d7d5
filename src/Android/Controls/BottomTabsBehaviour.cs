/*
 * Drives a five-slot bottom tab bar held in a ConstraintLayout. The constructor finds each slot's
 * container, glyph ImageView, title TextView and click-target view by resource id, keeping them in
 * parallel lists where index i is slot i. It also prebuilds a pair of tinted vector drawables for
 * each glyph key. Slot i always shows the provider's TabItems[i], whose Glyph string picks its
 * drawables. A click is mapped back to its slot index, then SelectTabItem records the selection,
 * repaints every slot and raises a selected or reselected event. Changes to the provider's
 * collection repaint on the UI thread, and Dispose unhooks and releases everything the constructor
 * wired up.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.VectorDrawable.Graphics.Drawable;
using Shared.Core.ViewModels;
using ITabItemsProvider = Shared.Core.ViewModels.ITabItemsProvider;

namespace Shared.Android.Controls
{
	public class BottomTabsBehaviour : IDisposable
	{
		private readonly ITabItemsProvider tabItemProvider;
		private readonly ConstraintLayout view;
		private readonly Shared.Core.Infrastructure.Screen.IScreen screen;
		private readonly Color selectedColor;
		private readonly Color unselectedColor;

		/// <summary>
		/// These three lists are parallel: the same index refers to the same slot in each, and to
		/// TabItems at that index.
		/// </summary>
		private readonly List<LinearLayout> tabItems = new List<LinearLayout>();
		private readonly List<Tuple<ImageView, TextView>> tabItemControls = new List<Tuple<ImageView, TextView>>();
		private readonly List<View> tabItemClickDelegates = new List<View>();
		/// <summary>
		/// Keyed by the TabItemDefinition.Glyph string; Item1 is the filled drawable in the
		/// selected colour and Item2 the outline in the unselected colour. A glyph with no entry
		/// here makes the repaint loops throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<string, Tuple<Drawable, Drawable>> glyphDrawables = new Dictionary<string, Tuple<Drawable, Drawable>>();

		/// <summary>
		/// SelectTabItem compares against this by reference to tell a reselect from a new
		/// selection. It stays null until the first SelectTabItem call, because the constructor's
		/// UpdateSelectedTabItem(0) only repaints.
		/// </summary>
		private Shared.Core.Infrastructure.Navigation.TabItemDefinition selectedTabItem;

		/// <summary>
		/// Defaults to false; while false, clicks and SelectTabItem do nothing, though
		/// UpdateSelectedTabItem can still repaint.
		/// </summary>
		public bool Enabled { get; set; }

		public event EventHandler<Shared.Core.Infrastructure.Navigation.TabItemDefinition> OnNavigationSelected;

		public event EventHandler<Shared.Core.Infrastructure.Navigation.TabItemDefinition> OnNavigationReselected;

		public BottomTabsBehaviour(ITabItemsProvider tabItemsProvider, ConstraintLayout view, ColorStateList colorStateList, Shared.Core.Infrastructure.Screen.IScreen screen)
		{
			this.tabItemProvider = tabItemsProvider;
			// Dispose removes this subscription again.
			this.tabItemProvider.TabItems.CollectionChanged += TabItemsOnCollectionChanged;

			this.view = view;
			var resources = view.Context.Resources;
			var theme = view.Context.Theme;
			this.screen = screen;

			var unselectedGreenColor = new Color(ResourcesCompat.GetColor(resources, Resource.Color.colorSecondary, theme));
			// The colour the state list gives for the checked state, falling back to the theme's
			// colorSecondary when the list has no checked entry; the unselected colour is the
			// list's default colour.
			selectedColor = new Color(colorStateList.GetColorForState(new[] {global::Android.Resource.Attribute.StateChecked}, unselectedGreenColor));
			unselectedColor = new Color(colorStateList.DefaultColor);

			tabItems.Add(view.FindViewById<LinearLayout>(Resource.Id.TabItem_Topics));
			tabItems.Add(view.FindViewById<LinearLayout>(Resource.Id.TabItem_News));
			tabItems.Add(view.FindViewById<LinearLayout>(Resource.Id.TabItem_Me));
			tabItems.Add(view.FindViewById<LinearLayout>(Resource.Id.TabItem_Events));
			tabItems.Add(view.FindViewById<LinearLayout>(Resource.Id.TabItem_More));

			tabItemControls.Add(Tuple.Create(view.FindViewById<ImageView>(Resource.Id.TabItem_Glyph_Topics), view.FindViewById<TextView>(Resource.Id.TabItem_Title_Topics)));
			tabItemControls.Add(Tuple.Create(view.FindViewById<ImageView>(Resource.Id.TabItem_Glyph_News), view.FindViewById<TextView>(Resource.Id.TabItem_Title_News)));
			tabItemControls.Add(Tuple.Create(view.FindViewById<ImageView>(Resource.Id.TabItem_Glyph_Me), view.FindViewById<TextView>(Resource.Id.TabItem_Title_Me)));
			tabItemControls.Add(Tuple.Create(view.FindViewById<ImageView>(Resource.Id.TabItem_Glyph_Events), view.FindViewById<TextView>(Resource.Id.TabItem_Title_Events)));
			tabItemControls.Add(Tuple.Create(view.FindViewById<ImageView>(Resource.Id.TabItem_Glyph_More), view.FindViewById<TextView>(Resource.Id.TabItem_Title_More)));

			tabItemClickDelegates.Add(view.FindViewById<View>(Resource.Id.TabItem_ClickDelegate_Topics));
			tabItemClickDelegates.Add(view.FindViewById<View>(Resource.Id.TabItem_ClickDelegate_News));
			tabItemClickDelegates.Add(view.FindViewById<View>(Resource.Id.TabItem_ClickDelegate_Me));
			tabItemClickDelegates.Add(view.FindViewById<View>(Resource.Id.TabItem_ClickDelegate_Events));
			tabItemClickDelegates.Add(view.FindViewById<View>(Resource.Id.TabItem_ClickDelegate_More));

			// All five click targets share one handler, which tells them apart by their position
			// in this list.
			foreach (var genericDelegate in tabItemClickDelegates) genericDelegate.Click += TabItem_Click;

			// Create tinted drawables.
			glyphDrawables.Add("TabItem_Topics", Tuple.Create(GetDrawable(Resource.Drawable.topics, selectedColor), GetDrawable(Resource.Drawable.topics_outline, unselectedColor)));
			glyphDrawables.Add("TabItem_Me", Tuple.Create(GetDrawable(Resource.Drawable.my, selectedColor), GetDrawable(Resource.Drawable.my_outline, unselectedColor)));
			glyphDrawables.Add("TabItem_More", Tuple.Create(GetDrawable(Resource.Drawable.more, selectedColor), GetDrawable(Resource.Drawable.more_outline, unselectedColor)));
			// ... services:
			glyphDrawables.Add("Service_Newsletters", Tuple.Create(GetDrawable(Resource.Drawable.newsletters, selectedColor), GetDrawable(Resource.Drawable.newsletters_outline, unselectedColor)));
			glyphDrawables.Add("Service_News", Tuple.Create(GetDrawable(Resource.Drawable.news, selectedColor), GetDrawable(Resource.Drawable.news_outline, unselectedColor)));
			glyphDrawables.Add("Service_Learning", Tuple.Create(GetDrawable(Resource.Drawable.learning, selectedColor), GetDrawable(Resource.Drawable.learning_outline, unselectedColor)));
			glyphDrawables.Add("Service_People", Tuple.Create(GetDrawable(Resource.Drawable.people, selectedColor), GetDrawable(Resource.Drawable.people_outline, unselectedColor)));
			glyphDrawables.Add("Service_Events", Tuple.Create(GetDrawable(Resource.Drawable.events, selectedColor), GetDrawable(Resource.Drawable.events_outline, unselectedColor)));

			// Paints slot 0 as selected without setting selectedTabItem or raising any event.
			UpdateSelectedTabItem(0);
		}

		public void AdjustLayoutAndSize(Guideline constrainedGuideline)
		{
			var typedValue = new TypedValue();
			// The true argument resolves resource references, so typedValue.Float is the fraction
			// stored for the current orientation.
			view.Context.Resources.GetValue(screen.IsLandscape ? Resource.Dimension.BottomTabs_ConstrainedGuidePercent_Land : Resource.Dimension.BottomTabs_ConstrainedGuidePercent_Port, typedValue, true);
			var constrainedGuideParams = (ConstraintLayout.LayoutParams) constrainedGuideline.LayoutParameters;
			constrainedGuideParams.GuidePercent = typedValue.Float;
			// Reassigning LayoutParameters is what makes the guideline pick up the new percent.
			constrainedGuideline.LayoutParameters = constrainedGuideParams;

			for (var i = 0; i < tabItems.Count; i++)
				if (screen.IsLandscape)
				{
					tabItems[i].Orientation = global::Android.Widget.Orientation.Horizontal;
					// For example, a 1920 px wide landscape screen gives 240 px of padding on each
					// side; the same value is reapplied on every iteration.
					var paddingOffset = (int) (screen.WidthPixels / 8.0);
					view.SetPadding(paddingOffset, view.PaddingTop, paddingOffset, view.PaddingBottom);

					// In landscape the glyph keeps its natural width and the title takes the
					// remaining width through weight 1, left-aligned beside it.
					tabItemControls[i].Item1.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
					tabItemControls[i].Item2.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1f);
					tabItemControls[i].Item2.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
				}
				else
				{
					tabItems[i].Orientation = global::Android.Widget.Orientation.Vertical;
					var paddingOffset = (int) (screen.WidthPixels / 14.0);
					view.SetPadding(paddingOffset, view.PaddingTop, paddingOffset, view.PaddingBottom);

					// In portrait the glyph and title are stacked and share the height by weights
					// 0.51 and 0.35.
					tabItemControls[i].Item1.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 0.51f);
					tabItemControls[i].Item2.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 0.35f);
					tabItemControls[i].Item2.Gravity = GravityFlags.Center;
				}
		}

		/// <summary>
		/// Whichever thread raised the change, repainting runs on the UI thread; the cast requires
		/// the view's context to be an Activity.
		/// </summary>
		private void TabItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) { ((global::Android.App.Activity) view.Context).RunOnUiThread(UpdateTabItems); }

		public void Show() { view.Visibility = ViewStates.Visible; }

		/// <summary>
		/// Invisible keeps the bar's space in the layout, unlike Gone.
		/// </summary>
		public void Hide() { view.Visibility = ViewStates.Invisible; }

		/// <summary>
		/// Selection is matched by Glyph rather than by index, so the highlight follows the
		/// selected item if items move. With nothing selected, every slot shows its outline.
		/// </summary>
		private void UpdateTabItems()
		{
			var tabItems = tabItemProvider?.TabItems;
			for (var index = 0; index < tabItems.Count; index++)
			{
				var glyph = tabItems[index].Glyph;
				var tab = tabItemControls[index];
				var drawables = glyphDrawables[glyph];
				var isSelected = selectedTabItem?.Glyph == glyph;

				tab.Item1.SetImageDrawable(isSelected ? drawables.Item1 : drawables.Item2);

				var text = tab.Item2;
				text.Text = tabItems[index].Title;
				text.SetTextColor(isSelected ? selectedColor : unselectedColor);
			}
		}

		private Drawable GetDrawable(int resourceId, Color tint)
		{
			var drawable = VectorDrawableCompat.Create(view.Context.Resources, resourceId, view.Context.Theme);
			DrawableCompat.SetTint(drawable, tint);

			return drawable;
		}

		/// <summary>
		/// An item that is not in TabItems gives index -1, which repaints every slot as unselected.
		/// </summary>
		public void UpdateSelectedTabItem(Shared.Core.Infrastructure.Navigation.TabItemDefinition tabItem)
		{
			UpdateSelectedTabItem(tabItemProvider.TabItems.IndexOf(tabItem));
		}

		/// <summary>
		/// Repaints only: it neither changes selectedTabItem nor raises events. It expects TabItems
		/// to hold no more items than the five slots.
		/// </summary>
		public void UpdateSelectedTabItem(int index)
		{
			var tabItems = tabItemProvider.TabItems;
			for (var i = 0; i < tabItems.Count; i++)
			{
				var glyph = tabItems[i].Glyph;
				var tab = tabItemControls[i];
				var drawables = glyphDrawables[glyph];
				var isSelected = index == i;

				tabItemControls[i].Item1.SetImageDrawable(isSelected ? drawables.Item1 : drawables.Item2);

				var text = tab.Item2;
				text.Text = tabItems[i].Title;
				text.SetTextColor(isSelected ? selectedColor : unselectedColor);
			}
		}

		public void SelectTabItem(Shared.Core.Infrastructure.Navigation.TabItemDefinition tabItem)
		{
			SelectTabItem(tabItemProvider.TabItems.IndexOf(tabItem));
		}

		private void SelectTabItem(int index)
		{
			if (!Enabled) return;

			var newSelection = tabItemProvider.TabItems[index];
			var selectedReselected = ReferenceEquals(selectedTabItem, newSelection);
			selectedTabItem = newSelection;
			// The repaint happens before the event, so handlers see the updated bar.
			UpdateSelectedTabItem(index);

			if (selectedReselected) OnNavigationReselected?.Invoke(this, newSelection);
			else OnNavigationSelected?.Invoke(this, newSelection);
		}

		private void TabItem_Click(object sender, EventArgs e)
		{
			// The sender's position in the click-target list is its slot index.
			SelectTabItem(tabItemClickDelegates.IndexOf(sender as View));
		}

		#region IDisposable implementation

		/// <summary>
		/// Clears both events, unhooks and disposes the click targets, disposes the glyph and title
		/// views and every cached drawable, then unsubscribes from the provider's collection.
		/// </summary>
		public void Dispose()
		{
			this.OnNavigationReselected = null;
			this.OnNavigationSelected = null;
			foreach (var genericDelegate in tabItemClickDelegates)
			{
				genericDelegate.Click -= TabItem_Click;
				genericDelegate.Dispose();
			}

			foreach (var controlSet in tabItemControls)
			{
				controlSet.Item1?.Dispose();
				controlSet.Item2?.Dispose();
			}

			foreach (var drawable in glyphDrawables.Values)
			{
				drawable.Item1?.Dispose();
				drawable.Item2?.Dispose();
			}

			if (this.tabItemProvider?.TabItems != null) this.tabItemProvider.TabItems.CollectionChanged -= TabItemsOnCollectionChanged;
		}

		#endregion
	}
}
