using System.Threading.Tasks;
using StudioMobile.Models;

// Stand-in for the phone's permission prompts (IAppPermissions): every permission is granted.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The app's permission requests.
    /// </summary>
    public sealed class AppPermissionsStandIn : IAppPermissions
    {
        /// <summary>
        /// Grants the permission.
        /// </summary>
        public Task<bool> RequestAccessToPermissionGroup(SwPermissionGroups permissionGroup, string requestReason)
        {
            return Task.FromResult(true);
        }
    }
}
