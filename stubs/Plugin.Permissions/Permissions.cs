// Stand-in for Plugin.Permissions: off a device nothing asks the user, so each permission has the
// status the host gives it (granted unless the host says otherwise); a request answers that status.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        public Dictionary<Type, PermissionStatus> Status { get; } = new Dictionary<Type, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(Status.TryGetValue(typeof(T), out var status) ? status : PermissionStatus.Granted);

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => CheckPermissionStatusAsync<T>();
    }

    public abstract class BasePermission { }
    public class PhotosPermission : BasePermission { }
    public class StoragePermission : BasePermission { }
    public class CameraPermission : BasePermission { }
}

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : Plugin.Permissions.BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : Plugin.Permissions.BasePermission, new();
    }
}
