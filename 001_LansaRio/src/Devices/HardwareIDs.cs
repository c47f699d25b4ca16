using System.IO;
using Microsoft.Win32;

namespace LansaRio.Devices {
    public static class HardwareIDs {

        /// <summary>
        /// An id of this computer that stays the same across restarts: the machine-id on Linux, the MachineGuid on Windows.
        /// </summary>
        public static string UniqueComputerId() {
            if (Common.RunningOnLinux)
                return File.ReadAllText(File.Exists("/etc/machine-id") ? "/etc/machine-id" : "/var/lib/dbus/machine-id").Trim();
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                return (string)key.GetValue("MachineGuid");
        }
    }
}
