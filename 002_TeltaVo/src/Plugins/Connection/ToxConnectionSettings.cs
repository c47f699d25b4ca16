/*
 * Holds the settings for the Tox connection plugin: the user's name, secret key, own contact id, a
 * dictionary of friends and network switches, all given defaults by the constructor.
 * initWithParameters can then overwrite the name and secret key from a key/value map.
 * checkSettings decides whether setup is complete by looking only for the native library, and the
 * last two methods supply the options screen and the installation step screen.
 */
using SharpTox.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace TeltaVo.Plugins.Connection
{
    [Serializable]
    public class ToxConnectionSettings : ConnectionPluginSettings
    {
        public const string DownloadPageURL_64 = "https://build.tox.chat/view/libtoxcore/job/libtoxcore_build_windows_x86-64_shared_release/lastSuccessfulBuild/artifact/";
        public const string DownloadPageURL_32 = "https://build.tox.chat/view/libtoxcore/job/libtoxcore_build_windows_x86_shared_release/lastSuccessfulBuild/artifact/";

        public const string DownloadURL_64 = "https://build.tox.chat/view/libtoxcore/job/libtoxcore_build_windows_x86-64_shared_release/lastSuccessfulBuild/artifact/libtoxcore_build_windows_x86-64_shared_release.zip";
        public const string DownloadURL_32 = "https://build.tox.chat/view/libtoxcore/job/libtoxcore_build_windows_x86_shared_release/lastSuccessfulBuild/artifact/libtoxcore_build_windows_x86_shared_release.zip";


        public const int CONNECTING_TIMEOUT = 60000;
        public const int DISCONNECTING_TIMEOUT = 30000;

        /// <summary>
        /// File name that checkSettings looks for in the application's startup folder when not
        /// running on Linux.
        /// </summary>
        public const string ToxDLLFileName = "libtox.dll";


        public string Username { get; set; }
        public string SecretKey { get; set; }
        public string OwnContactId { get; set; }

        public Dictionary<string, string> FriendIDs { get; set; }
        public bool HideOfflineFriends { get; set; }
        public bool UseUDP { get; set; }
        public bool EnableIPv6 { get; set; }
        public bool TryReconnect { get; set; }
        /// <summary>
        /// "host port dhtkey" of a node to bootstrap with instead of the built-in list.
        /// </summary>
        public string BootstrapNode { get; set; }



        /// <summary>
        /// Defaults turn on UDP, IPv6 and reconnecting. SecretKey and OwnContactId start as null,
        /// and BootstrapNode is not set here, so it also stays null.
        /// </summary>
        public ToxConnectionSettings()
            : base(typeof(ToxConnection))
        {
            Username = "New user";
            SecretKey = null;
            OwnContactId = null;

            FriendIDs = new Dictionary<string, string>();
            HideOfflineFriends = false;
            UseUDP = true;
            EnableIPv6 = true;
            TryReconnect = true;
        }

        /// <summary>
        /// Returns the first 64 characters of OwnContactId, or null when no id is stored. The id
        /// must hold at least 64 characters, because Substring throws otherwise. For a 76-character
        /// id, the trailing 12 characters are dropped.
        /// </summary>
        public string getPublicId()
        {
            if (OwnContactId == null)
            {
                return null;
            }
            return OwnContactId.Substring(0, 64);
        }

        /// <summary>
        /// Copies only the SecretKey and Username entries and leaves every other setting untouched.
        /// Missing keys keep their current values, and a null map changes nothing.
        /// </summary>
        public override void initWithParameters(Dictionary<string, string> parameter)
        {
            if (parameter == null)
            {
                return;
            }
            if (parameter.ContainsKey("SecretKey"))
            {
                SecretKey = parameter["SecretKey"];
            }
            if (parameter.ContainsKey("Username"))
            {
                Username = parameter["Username"];
            }
        }

        public override bool checkSettings()
        {
            // On Windows settings count as valid only when the native library file sits in the
            // application's startup folder; Linux uses the system's libtoxcore. The saved fields
            // are not inspected here.
            return LansaRio.Common.RunningOnLinux || File.Exists(Path.Combine(TeltaVo.Controller.MainController.StartupPath, ToxDLLFileName));
        }

        public override TeltaVo.View.Components.SettingsGUI getOptionsGUI()
        {
            return new ToxConnection_Settings_GUI();
        }

        public override TeltaVo.View.SetupWizard.IStep_GUI getCheckSettingsGUI()
        {
            return new ToxConnection_Installation_Step();
        }
    }
}
