/*
 * Sources a video load can come from, with fixed values 0 to 3.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public enum VideoLoadSource
    {
        Default = 0,
        Autoplay = 1,
        UserToast = 2,
        EndSlate = 3
    }
}
