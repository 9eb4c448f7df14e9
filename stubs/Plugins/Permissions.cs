// Stand-in for Plugin.Permissions, the phone's permission system, which no registry here serves:
// it keeps a status per permission, not granted until requested; a request grants it, as a user
// who taps "allow" does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Phone,
        Sms
    }

    public enum PermissionStatus
    {
        Unknown,
        Granted
    }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        private readonly Dictionary<Permission, PermissionStatus> stati = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            stati.TryGetValue(permission, out var stato);
            return Task.FromResult(stato);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var risultati = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                risultati[permission] = stati[permission] = PermissionStatus.Granted;
                Console.WriteLine("Permesso concesso: " + permission);
            }
            return Task.FromResult(risultati);
        }

        public bool OpenAppSettings()
        {
            Console.WriteLine("Impostazioni dell'app aperte");
            return true;
        }
    }
}
