/*
 * Builds a placement behaviour and hands it the supplied Random instance.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface IPlacementBehaviourFactory
    {
        IPlacementBehaviour CreateBehaviour(System.Random random);
    }
}
