// Stand-in for Acr.DeviceInfo: the app and hardware facts, read from the .NET runtime of this machine.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Acr.DeviceInfo
{
    public static class DeviceInfo
    {
        public static AppInfo App { get; } = new AppInfo();
        public static HardwareInfo Hardware { get; } = new HardwareInfo();
    }

    public class AppInfo
    {
        /// <summary>The version of the program that runs (the entry assembly).</summary>
        public string Version
        {
            get { return (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version?.ToString(); }
        }
    }

    public class HardwareInfo
    {
        public string Manufacturer
        {
            get { return Environment.MachineName; }
        }

        public string Model
        {
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public string OS
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public string OperatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }
}
