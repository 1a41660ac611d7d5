/*
 * Describes one service: its ids, display text, glyph, image, setup object, and the view-model
 * types used to show it. Every property can be set freely.
 */
using System;

namespace Shared.Core.Models
{
	public class ServiceDefinition
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public string ShortName { get; set; }

		public string Description { get; set; }

		public string Glyph { get; set; }

		public IPluginSetup Setup { get; set; }

		public Type ViewModelType { get; set; }

		public Type[] ChildViewModelTypes { get; set; }


		public string AutomationId { get; set; }

		public string ImageUrl { get; set; }
	}
}
