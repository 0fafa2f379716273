/*
 * Permission groups the app can request; a request takes a reason string and completes with a
 * bool.
 */
using System.Threading.Tasks;

namespace StudioMobile.Models
{
    public enum SwPermissionGroups
    {
        Storage = 0,
        Calendar,
        Camera,
        Contacts,
        Location,
        Microphone,
        Phone,
        Sensors,
        SMS
    }

    public interface IAppPermissions
    {
        Task<bool> RequestAccessToPermissionGroup(SwPermissionGroups permissionGroup, string requestReason);
    }
}
