/*
 * Navigation item for a user entry, adding a profile picture address and a user id to the base
 * item's fields.
 */
namespace Shared.Core.Infrastructure.Navigation
{
    public class UserNavigationItemDefinition : NavigationItemDefinition
    {
        public string ProfilePictureUrl { get; set; }

        public string UserID { get; set; }
    }
}
