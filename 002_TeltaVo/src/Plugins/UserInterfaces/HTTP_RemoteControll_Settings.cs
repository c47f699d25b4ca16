/*
 * Serializable settings for the HTTP remote control plugin, with defaults set in the constructor:
 * port 44444, the URL row shown, favourites started directly, night mode off and downloads going
 * to the desktop folder. DefaultPort is where the plugin starts looking for a free port, and a
 * null CustomHTMLRoot makes it serve the RemoteHTTP folder next to the application.
 */
using System;
using System.Windows.Forms;
using LansaRio.Net;
using TeltaVo;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using static TeltaVo.Model.Tasks.EventTrigger;
using TeltaVo.View;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Plugins.UserInterfaces
{
    [Serializable]
    public class HTTP_RemoteControll_Settings : PluginSettings
    {
        public int DefaultPort { get; set; }
        public String CustomHTMLRoot { get; set; }
        public Boolean ShowURLRow { get; set; }

        public Boolean DirectlyStartFavourites { get; set; }
        public Boolean NightMode { get; set; }

        public string DefaultDownloadFolder { get; set; }



        public HTTP_RemoteControll_Settings() : base(typeof(HTTP_RemoteControll), false)
        {
            DefaultPort = 44444;
            ShowURLRow = true;
            DirectlyStartFavourites = true;
            DefaultDownloadFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            NightMode = false;
        }

        /// <summary>
        /// Each call returns a new settings page.
        /// </summary>
        public override View.Components.SettingsGUI getOptionsGUI()
        {
            return new HTTP_RemoteControll_Settings_GUI();
        }
    }
}
