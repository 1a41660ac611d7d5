/*
 * A TextView that sets itself to Gone, taking no layout space, when its text is set to empty, and
 * back to Visible when text is set again.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Shared.Android.Controls
{
	[Preserve(AllMembers = true)]
	public class CollapsibleTextView : TextView
	{
		public CollapsibleTextView(Context context) : base(context) { }

		public CollapsibleTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public CollapsibleTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public CollapsibleTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

		/// <summary>
		/// Lets the runtime wrap an instance created on the Java side.
		/// </summary>
		protected CollapsibleTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
			base.OnTextChanged(text, start, lengthBefore, lengthAfter);
			// Assigning Text replaces the whole text, so lengthAfter is the new length; assigning
			// an empty string gives 0 and hides the view.
			this.Visibility = lengthAfter <= 0 ? ViewStates.Gone : ViewStates.Visible;
		}
	}
}
