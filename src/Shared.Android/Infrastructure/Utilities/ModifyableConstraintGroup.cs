/*
 * Collects the views referenced by a constraint-layout group, so that one alpha value can be
 * applied to all of them at once.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;

namespace Shared.Android.Infrastructure.Utilities
{
    /// <summary>
    /// A Class that wrapps a groups such that we can animate a complete group of views
    /// </summary>
    public class ModifyableConstraintGroup
    {
        private readonly int[] relatedIds;
        private readonly IList<View> views;

        public ModifyableConstraintGroup(Group group)
        {
            this.relatedIds = group.GetReferencedIds();
            this.views = new List<View>(relatedIds.Length);
        }

        public void AddViews(params View[] views)
        {
            // A view count that differs from the group's number of referenced ids only breaks into
            // an attached debugger; the views are still added.
            if (views.Length != relatedIds.Length)
            {
                Debugger.Break();
            }

            // Views are appended rather than matched to ids, so a second call adds to the first
            // set.
            foreach (var view in views)
            {
                this.views.Add(view);
            }
        }

        public void AnimateAlpha(float value)
        {
            foreach (var view in views)
            {
                view.Alpha = value;
            }
        }
    }
}
