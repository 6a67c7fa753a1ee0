/*
 * Declares one permission group that asks for Bluetooth scan and connect together at runtime,
 * through the Xamarin.Essentials permission request flow.
 */
using System.Collections.Generic;
using Android;
using Xamarin.Essentials;

namespace Brilenor.Ems.Mobile.Droid
{
    internal class BluetoothConnectPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new List<(string androidPermission, bool isRuntime)>
        {
            (Manifest.Permission.BluetoothScan, true),
            (Manifest.Permission.BluetoothConnect, true)
        }.ToArray();
    }
}
