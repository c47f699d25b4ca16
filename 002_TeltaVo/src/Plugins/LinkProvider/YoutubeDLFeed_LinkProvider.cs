/*
 * Provides link lists for any URL youtube-dl can read by delegating to the Youtube_DL resolver
 * instance from the plugin factory, then applying order and count locally. A null from that plugin
 * is passed straight through; any other result is reversed when asked and capped afterwards.
 */
using LansaRio;
using Newtonsoft.Json;
using TeltaVo.Controller;
using TeltaVo.Plugins.URLResolver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.LinkProvider
{
    public class YoutubeDL_LinkProvider_Settings: PluginSettings
    {
        public YoutubeDL_LinkProvider_Settings() : base(typeof(YoutubeDLFeed_LinkProvider), true)
        {

        }

    }

    public class YoutubeDLFeed_LinkProvider : LinkListProviderPlugin
    {
        public static string PluginName = "YoutubeDLFeed_LinkListProvider";
        YoutubeDL_LinkProvider_Settings ytdlSSLP_Settings;
        public string Name
        {
            get
            {
                return PluginName;
            }
        }

        public string ProtocolName
        {
            get
            {
                return "Generic (youtube-dl)";
            }
        }

        public PluginSettings Settings
        {
            get
            {
                return ytdlSSLP_Settings;
            }
        }

        public YoutubeDLFeed_LinkProvider()
        {
            ytdlSSLP_Settings = new YoutubeDL_LinkProvider_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            ytdlSSLP_Settings = (YoutubeDL_LinkProvider_Settings)settings;
        }

        public List<Model.Link> provideLinkList(string uri, int maximumLinkCount, bool reverse = false)
        {
            // getPluginInstance's result is cast to Youtube_DL, and the whole list is fetched
            // before any cap is applied.
            List<Model.Link> links = ((Youtube_DL)PluginFactory.getInstance().getPluginInstance(typeof(Youtube_DL))).getLinkList(uri);

            if (links == null)
            {
                return null;
            }
            
            if (reverse)
            {
                links.Reverse();
            }
            // Capping after reversal keeps the first maximumLinkCount items of the final order; a
            // value of zero or less keeps everything.
            if(maximumLinkCount > 0 && links.Count > maximumLinkCount)
            {
                links = links.GetRange(0, maximumLinkCount);
            }
            return links;
        }

        public void Dispose()
        {

        }
    }
}
