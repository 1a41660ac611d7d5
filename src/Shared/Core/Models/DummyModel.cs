/*
 * An empty class with no members, data or behaviour.
 */
namespace Shared.Core.Models
{
	public class DummyModel
	{
	}
}
