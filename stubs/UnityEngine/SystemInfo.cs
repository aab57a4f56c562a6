// Stand-in for the Unity engine: SystemInfo of the desktop player. The device id is a GUID made
// once per data folder and kept there.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }

        public static string deviceModel => RuntimeInformation.OSArchitecture + " PC";

        public static string deviceName => Environment.MachineName;

        public static string operatingSystem => RuntimeInformation.OSDescription;

        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
            : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX
            : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux
            : OperatingSystemFamily.Other;

        /// <summary>Megabytes of memory the process can see.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
