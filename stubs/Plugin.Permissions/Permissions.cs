// Stand-in for Plugin.Permissions (Plugin.Permissions, Plugin.Permissions.Abstractions): nobody is
// asked here; every permission is granted unless a test sets another status in Statuses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        private static readonly Lazy<PermissionsImplementation> _current = new Lazy<PermissionsImplementation>(() => new PermissionsImplementation());

        public static PermissionsImplementation Current => _current.Value;

        /// <summary>Status of each permission; one not listed is granted.</summary>
        public IDictionary<Permission, PermissionStatus> Statuses { get; } = new ConcurrentDictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(StatusOf(permission));
        }

        /// <summary>
        /// Unlike the plugin, this never asks the user: each permission just gets the status that
        /// CheckPermissionStatusAsync would report, so a Denied one stays Denied, and a permission
        /// listed twice gives one entry.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));
        }

        private PermissionStatus StatusOf(Permission permission)
        {
            return Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
        }
    }
}
