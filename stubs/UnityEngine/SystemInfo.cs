// Stand-in for the Unity engine: the device and hardware information (from this machine where .NET knows it).
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Device and hardware information. Values come from this machine where .NET has them; the graphics values
    /// are those of a device without a graphics card ("Null Device").
    /// </summary>
    public sealed class SystemInfo
    {
        private static string _deviceUniqueIdentifier;

        /// <summary>A stable id of this machine and user: 40 hex digits (a SHA-1 of their names), as Unity gives on a desktop.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceUniqueIdentifier == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    _deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return _deviceUniqueIdentifier;
            }
        }

        /// <summary>The machine's name.</summary>
        public static string deviceName { get { return Environment.MachineName; } }

        /// <summary>The device model: the .NET runtime's description of this machine's platform.</summary>
        public static string deviceModel { get { return RuntimeInformation.RuntimeIdentifier; } }

        /// <summary>Kind of device: a handheld, as the game is a phone game.</summary>
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }

        /// <summary>The operating system's description.</summary>
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        /// <summary>Number of logical processors.</summary>
        public static int processorCount { get { return Environment.ProcessorCount; } }

        /// <summary>The processor architecture.</summary>
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }

        /// <summary>Memory available to the process, in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        /// <summary>Graphics device id: 0, no graphics device.</summary>
        public static int graphicsDeviceID { get { return 0; } }

        /// <summary>Graphics device name: "Null Device".</summary>
        public static string graphicsDeviceName { get { return "Null Device"; } }

        /// <summary>Graphics device vendor: none.</summary>
        public static string graphicsDeviceVendor { get { return string.Empty; } }

        /// <summary>Graphics memory in megabytes: 0.</summary>
        public static int graphicsMemorySize { get { return 0; } }

        /// <summary>Pixel fill rate: -1, unknown.</summary>
        public static int graphicsPixelFillrate { get { return -1; } }

        /// <summary>Largest texture size: 4096.</summary>
        public static int maxTextureSize { get { return 4096; } }
    }
}
