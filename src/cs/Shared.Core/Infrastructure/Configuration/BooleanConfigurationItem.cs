/*
 * Wraps one boolean setting; Value can be reassigned only from inside this assembly.
 */
namespace Shared.Core.Infrastructure.Configuration
{
	public sealed class BooleanConfigurationItem
	{
		public BooleanConfigurationItem (bool configurationItemValue)
		{
			this.Value = configurationItemValue;
		}

		public bool Value {
			get;
			internal set;
		}
	}
}
