// Stand-in for Xam.Plugin.DeviceInfo (Plugin.DeviceInfo): Id is this machine's id (/etc/machine-id,
// else the machine name).
using System;
using System.IO;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public class DeviceInfoImplementation : IDeviceInfo
    {
        /// <summary>
        /// On Android the plugin gives the device's ANDROID_ID from Settings.Secure instead.
        /// </summary>
        public string Id
        {
            get
            {
                const string arquivo = "/etc/machine-id";
                if (File.Exists(arquivo))
                {
                    var id = File.ReadAllText(arquivo).Trim();
                    if (id.Length > 0)
                        return id;
                }
                return Environment.MachineName;
            }
        }
    }

    public static class CrossDeviceInfo
    {
        private static readonly IDeviceInfo Implementation = new DeviceInfoImplementation();

        public static IDeviceInfo Current
        {
            get { return Implementation; }
        }
    }
}
