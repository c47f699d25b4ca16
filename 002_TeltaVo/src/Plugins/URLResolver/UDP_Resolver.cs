using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Plugins.URLResolver
{
    public class UDP_Resolver_Settings : PluginSettings
    {
        public UDP_Resolver_Settings() : base(typeof(UDP_Resolver), true)
        { }
    }

    public class UDP_Resolver : URLResolverPlugin
    {
        public string Name
        {
            get
            {
                return "UDP_Resolver";
            }
        }
        public string ResolvedURL { get; private set; }

        public PluginSettings Settings { get; private set; }

        public UDP_Resolver()
        {
            //set default setttings
            Settings = new UDP_Resolver_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public Playlist resolveURL(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;
            if (!url.ToLower().StartsWith("udp://")) return null;
            Playlist ret = new Playlist();
            string name = "UDP " + url.Substring(6);
            // A single UDP quality entry reuses the original URL as its stream address.
            ret.Add(new PlaylistEntry(name, url, new StreamInformation(url, name, this.Name, new List<QualityEntry> { new QualityEntry(url, "UDP", "UDP", "udp") })));
            return ret;
        }

        public void setAsDefault(QualityEntry qe)
        {

        }

        public void Dispose()
        {

        }

    }
}
