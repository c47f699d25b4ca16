using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Plugins.URLResolver
{
    public class TCP_Resolver_Settings : PluginSettings
    {
        public TCP_Resolver_Settings() : base(typeof(TCP_Resolver), true)
        { }
    }

    public class TCP_Resolver : URLResolverPlugin
    {
        public string Name
        {
            get
            {
                return "TCP_Resolver";
            }
        }
        public string ResolvedURL { get; private set; }

        public PluginSettings Settings { get; private set; }

        public TCP_Resolver()
        {
            //set default setttings
            Settings = new TCP_Resolver_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public Playlist resolveURL(string url)
        {
            if(string.IsNullOrWhiteSpace(url)) return null;
            if (!url.ToLower().StartsWith("tcp://")) return null;
            Playlist ret = new Playlist();
            string name = "TCP " + url.Substring(6);
            // The entry has one TCP quality whose URL is the input unchanged.
            ret.Add(new PlaylistEntry(name, url, new StreamInformation(url, name, this.Name, new List<QualityEntry> { new QualityEntry(url, "TCP", "TCP", "tcp") })));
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
