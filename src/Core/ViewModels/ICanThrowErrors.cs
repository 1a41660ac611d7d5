/*
 * Marks a type that exposes an error context for its errors.
 */
namespace Shared.Core.ViewModels 
{
    public interface ICanThrowErrors
    {
        IErrorContext ErrorContext { get; }
    }
}
