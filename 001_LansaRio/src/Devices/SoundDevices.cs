using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace LansaRio.Devices {
    /// <summary>
    /// Audio output devices: from the Windows MMDevices registry, on Linux from PulseAudio's pactl (empty when pactl is missing).
    /// </summary>
    public static class SoundDevices {

        public class AudioDeviceInfo {
            public string Name { get; }
            public string Descprition { get; }
            public string GUID { get; }
            public bool IsConnected { get; }

            public AudioDeviceInfo(string name, string descprition, string guid, bool isConnected) {
                Name = name; Descprition = descprition; GUID = guid; IsConnected = isConnected;
            }

            public override string ToString() { return Name; }
        }

        public static List<AudioDeviceInfo> AudioDeviceinfos { get { return get_AudioDeviceinfos(false); } }

        public static List<AudioDeviceInfo> get_AudioDeviceinfos(bool onlyConnected) {
            var result = Common.RunningOnLinux ? getPulseSinks() : getWindowsRenderDevices();
            if (onlyConnected) result.RemoveAll(d => !d.IsConnected);
            return result;
        }

        public static AudioDeviceInfo getAudioInfoByNameOrGuid(string nameOrGuid) {
            return get_AudioDeviceinfos(false).Find(d => d.GUID == nameOrGuid || d.Name == nameOrGuid);
        }

        static List<AudioDeviceInfo> getWindowsRenderDevices() {
            var result = new List<AudioDeviceInfo>();
            using (var render = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render")) {
                if (render == null) return result;
                foreach (string guid in render.GetSubKeyNames()) {
                    using (var dev = render.OpenSubKey(guid))
                    using (var props = dev.OpenSubKey("Properties")) {
                        if (props == null) continue;
                        string name = props.GetValue("{a45c254e-df1c-4efd-8020-67d146a850e0},2") as string;
                        string adapter = props.GetValue("{b3f8fa53-0004-438e-9003-51a46e139bfc},6") as string;
                        result.Add(new AudioDeviceInfo(name + " (" + adapter + ")", adapter, guid, Convert.ToInt32(dev.GetValue("DeviceState", 0)) == 1));
                    }
                }
            }
            return result;
        }

        static List<AudioDeviceInfo> getPulseSinks() {
            var result = new List<AudioDeviceInfo>();
            List<string> lines;
            try {
                lines = Common.executeBlocking("env", "LC_ALL=C pactl list sinks", 3000, null, true).Item2;
            } catch (Exception) {
                return result;
            }
            string name = null;
            foreach (string line in lines) {
                string l = line.Trim();
                if (l.StartsWith("Name: ")) name = l.Substring(6);
                else if (l.StartsWith("Description: ") && name != null) {
                    string description = l.Substring(13);
                    result.Add(new AudioDeviceInfo(description, description, name, true));
                    name = null;
                }
            }
            return result;
        }
    }
}
