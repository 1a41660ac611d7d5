/*
 * A LinearLayout that can append a child through AddViewInLayout with preventRequestLayout set to
 * true, so adding the child does not itself request a layout pass.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Shared.Android.Controls
{
	[Register("android.controls.DynamicLinearLayout")]
	public class DynamicLinearLayout : LinearLayout
	{
		public DynamicLinearLayout(Context context) : base(context)
		{
		}

		public DynamicLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public DynamicLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public DynamicLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected DynamicLinearLayout(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Index -1 appends at the end, and the child keeps the layout parameters it already
		/// carries.
		/// </summary>
		public void AppendViewWithoutRequestLayout(View view) { AddViewInLayout(view, -1, view.LayoutParameters, true); }
	}
}
