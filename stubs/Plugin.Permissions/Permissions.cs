// Stand-in for Plugin.Permissions (not served by any registry here): only the members the app
// calls. Every permission is answered Granted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsStandIn Current { get; } = new PermissionsStandIn();
    }

    public class PermissionsStandIn
    {
        /// <summary>
        /// Every permission reads Granted here without asking the device, unlike
        /// Plugin.Permissions, which reports the status the device actually holds.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));

        public bool OpenAppSettings()
        {
            Console.WriteLine("[Permissions] Open app settings");
            return true;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
