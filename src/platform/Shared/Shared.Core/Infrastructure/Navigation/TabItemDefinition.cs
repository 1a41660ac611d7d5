/*
 * Describes one tab by title, glyph and automation id, with the view model type it opens and a
 * list of further view model types tied to it.
 */
using System;

namespace Shared.Core.Infrastructure.Navigation
{
    public class TabItemDefinition
    {
        public string Title { get; set; }

        public string Glyph { get; set; }

        public Type ViewModelType { get; set; }

        public Type[] ChildViewModelTypes { get; set; }
        public string AutomationId { get; set; }
    }
}
