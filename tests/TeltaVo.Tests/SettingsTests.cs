using System.Reflection;
using TeltaVo.Model;
using TeltaVo.Plugins.UserInterfaces;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class SettingsTests {
        [Fact]
        public void MainSettings_SaveAndLoadBack_WithPluginSettings() {
            var settings = MainSettings.getCurrent();
            var pipe = (NamedPipe_Interface_Settings)settings.getPluginSettingsFor(typeof(NamedPipe_Interface));
            var old = (pipe.DefaultPipename, pipe.IsActivated, settings.DownloadSettings.ProxyHost);
            try {
                pipe.DefaultPipename = "Saved_Pipe";
                pipe.IsActivated = true;
                settings.DownloadSettings.ProxyHost = "proxy.test";
                settings.saveSettings();
                pipe.DefaultPipename = "Changed_Pipe";
                pipe.IsActivated = false;

                // the loading Program.Main reaches through MainSettings.getCurrent()
                var loaded = (MainSettings)typeof(MainSettings).GetMethod("loadSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                var loadedPipe = (NamedPipe_Interface_Settings)loaded.getPluginSettingsFor(typeof(NamedPipe_Interface));
                Assert.Equal(("Saved_Pipe", true), (loadedPipe.DefaultPipename, loadedPipe.IsActivated));
                Assert.Equal("proxy.test", loaded.DownloadSettings.ProxyHost);
            } finally { (pipe.DefaultPipename, pipe.IsActivated, settings.DownloadSettings.ProxyHost) = old; } // the other tests share these settings
        }
    }
}
