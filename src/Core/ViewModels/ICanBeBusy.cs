/*
 * Marks a type that exposes a busy context.
 */
namespace Shared.Core.ViewModels 
{
    public interface ICanBeBusy
    {
        IBusyContext BusyContext { get; }
    }
}
