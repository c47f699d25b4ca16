using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Favourites;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.Player;
using TeltaVo.View.SetupWizard;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class StartLicenseTests {
        static readonly Type program = typeof(MainController).Assembly.GetType("TeltaVo.Program");
        static object call(string method, params object[] args) => program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        static string inAppData(string name) => Path.Combine(MainController.AppDataPath, name);

        /// <summary>Accepts the EULA, flips "play directly" and clicks Next till the wizard is finished.</summary>
        static Timer walkWizard() {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => {
                var w = Application.OpenForms.OfType<WizardWindow>().FirstOrDefault();
                if (w == null) return;
                var page = w.Controls.Find("p_step", true)[0].Controls[0];
                foreach (var name in new[] { "cb_accept", "cb_playDirectly" })
                    foreach (CheckBox cb in page.Controls.Find(name, true)) cb.Checked = !cb.Checked;
                ((Button)w.Controls.Find("b_next", true)[0]).PerformClick();
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void FirstStart_WizardSavesDefaults_SecondStartLoadsThemWithPluginSettings() {
            var instance = typeof(MainSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            var file = inAppData(MainSettings.SettingsFileName);
            var old = instance.GetValue(null);
            var oldFile = File.Exists(file) ? File.ReadAllText(file) : null;
            var main = MainController.getInstance();
            try {
                File.Delete(file);
                instance.SetValue(null, null);
                var first = (MainSettings)call("loadSettings", main);
                Assert.True(first.FirstRun);
                bool playDirectly = !first.WindowSettings.StartDirectly;

                using (walkWizard()) Assert.True((bool)call("firstRun", first));
                Assert.True(File.Exists(file));
                var mpv = (MPVSettings)first.getPluginSettingsFor(typeof(MPV));
                var savedPath = mpv.ExecutablePath;
                mpv.ExecutablePath = "/nonexistent/mpv";

                // second start
                instance.SetValue(null, null);
                var second = (MainSettings)call("loadSettings", main);
                Assert.False(second.FirstRun);
                Assert.Equal(playDirectly, second.WindowSettings.StartDirectly);
                Assert.Equal(savedPath, ((MPVSettings)second.getPluginSettingsFor(typeof(MPV))).ExecutablePath);
            } finally {
                instance.SetValue(null, old);
                if (oldFile == null) File.Delete(file); else File.WriteAllText(file, oldFile);
            }
        }

        [Fact]
        public void FreeVersion_RefusesThirdFavourite() {
            Assert.False(File.Exists(inAppData("License.sbl")));
            Assert.False(MainController.licenseManagment.HasFullLicense);

            var favourites = MainSettings.getCurrent().Favourites.Favourites;
            var kept = favourites.ToList();
            try {
                favourites.Clear();
                favourites.Add(new Favourite { Name = "a", Address = "http://a.test/" });
                favourites.Add(new Favourite { Name = "b", Address = "http://b.test/" });
                Assert.Throws<MissingFullLicenseException>(() => new AddFavourite(new PlaylistEntry("c", "http://c.test/"), null).execute());
                Assert.Equal(2, favourites.Count);
            } finally {
                favourites.Clear();
                favourites.AddRange(kept);
            }
        }

        [Fact]
        public void LicenceFile_WithUnverifiedSignature_LoadsAsInvalid() {
            var file = inAppData("License.sbl");
            string pubKey;
            using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(2048)) pubKey = rsa.ToXmlString(false);
            var json = new Newtonsoft.Json.Linq.JObject {
                ["id"] = 1, ["ActivationTime"] = "01/01/2020 00:00:00", ["EndingTime"] = "01/01/2021 00:00:00", ["Type"] = "LiveTime_License",
                ["signature"] = new string('0', 512), ["pubKey"] = pubKey, ["licenseKey"] = "AAAAA-AAAAA"
            };
            try {
                File.WriteAllText(file, json.ToString());
                var licence = new LicenseManagment();
                Assert.True(licence.LastLoadedLicenseWasInvalid);
                Assert.False(licence.HasFullLicense);
            } finally { File.Delete(file); }
        }

        [Fact]
        public void ActivateLicenseKey_RefusesUndecodableKey() {
            var licence = new LicenseManagment();
            Assert.False(licence.ActivateLicenseKey("not-a-key"));
            Assert.False(licence.HasFullLicense);
            Assert.False(File.Exists(inAppData("License.sbl")));
        }
    }
}
