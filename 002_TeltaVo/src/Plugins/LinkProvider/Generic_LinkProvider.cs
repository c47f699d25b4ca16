/*
 * Builds a link list from any URL by trying the registered URL resolver plugins, apart from the
 * generic resolver and Youtube_Enhanced, and turning each returned playlist's entries into links.
 * Resolvers that throw or return null are passed over. The result from the last resolver that
 * returns a playlist is kept, and null means none did.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Plugins;
using TeltaVo.Plugins.URLResolver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.LinkProvider
{
    public class Generic_LinkProvider_Settings: PluginSettings
    {
        public Generic_LinkProvider_Settings() : base(typeof(Generic_LinkProvider), true)
        {

        }


    }

    public class Generic_LinkProvider : LinkListProviderPlugin
    {
        public static string PluginName = "Generic_LinkListProvider";
        private Generic_LinkProvider_Settings settings;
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
                return "Generic";
            }
        }

        public PluginSettings Settings
        {
            get
            {
                return settings;
            }
        }

        public Generic_LinkProvider()
        {
            settings = new Generic_LinkProvider_Settings();
        }

        /// <summary>
        /// The cast requires a Generic_LinkProvider_Settings object; any other settings type throws
        /// InvalidCastException.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            this.settings = (Generic_LinkProvider_Settings)settings;
        }

        public List<Link> provideLinkList(string uri, int maximumLinkCount, bool reverse = false)
        {
            List<URLResolverPlugin> urlResolvers = PluginFactory.getInstance().getPluginsOfType<URLResolverPlugin>();
            // The generic resolver type, taken from the factory, and Youtube_Enhanced are dropped
            // before the loop so neither takes part.
            urlResolvers.RemoveAll(res => res.GetType() == PluginFactory.getInstance().GenericURLResolverType || res.GetType() == typeof(Youtube_Enhanced));
            List<Link> ret = null;
            foreach (URLResolverPlugin resolver in urlResolvers)
            {
                try
                {
                    Playlist playlist = resolver.resolveURL(uri);
                    if (playlist == null)
                        continue;
                    ret = playlist.Entries.Select(entry => new Link(entry.FriendlyName, entry.URL)).ToList() ;
                    ret.Reverse();
                    // Zero or a negative maximumLinkCount leaves the list uncapped; for example,
                    // 30 entries with a maximum of 10 keep the first 10.
                    if (maximumLinkCount > 0 && ret.Count > maximumLinkCount)
                    {
                        ret = ret.GetRange(0, maximumLinkCount);
                    }
                }
                catch(Exception)
                {
                    
                }
            }

            return ret;
        }

        public void Dispose()
        {

        }
    }
}
