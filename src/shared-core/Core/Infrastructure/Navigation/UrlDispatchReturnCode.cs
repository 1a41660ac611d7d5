/*
 * Lists URL dispatch results; NoDispatcher comes first, so it is the default value.
 */
namespace Shared.Core.Infrastructure.Navigation 
{
    public enum UrlDispatchReturnCode
    {
        NoDispatcher,
        Failed,
        Success
    }
}
