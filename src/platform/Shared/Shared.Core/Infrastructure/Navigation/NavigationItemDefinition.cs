/*
 * Describes one navigation item by its title, glyph and automation id, together with the ICommand
 * it runs.
 */
using System.Windows.Input;

namespace Shared.Core.Infrastructure.Navigation
{
    public class NavigationItemDefinition
    {
        public string Title { get; set; }
        public string Glyph { get; set; }
        public ICommand Command { get; set; }
        public string AutomationId { get; set; }

    }
}
