using TeltaVo.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;
using TeltaVo.Model;
using static LansaRio.Common;

namespace TeltaVo.Plugins.LinkProvider
{
    public class OnlineFeed_LinkProvider : LinkListProviderPlugin
    {
        private OnlineFeed_LinkProvider_Settings rSSLP_Settings;

        public string Name => "OnlineFeed_LinkListProvider";

        public string ProtocolName => "atom/rss";

        public PluginSettings Settings { get => rSSLP_Settings; }

        public OnlineFeed_LinkProvider()
        {
            rSSLP_Settings = new OnlineFeed_LinkProvider_Settings();

            
        }

        public void initialize(PluginSettings settings)
        {
            rSSLP_Settings = (OnlineFeed_LinkProvider_Settings)settings;
        }

        /// <summary>
        /// Returns null for a non-absolute URI, a failed fetch, a non-XML body or any parse error.
        /// A maximumLinkCount of 0 or less means no limit.
        /// </summary>
        public List<Link> provideLinkList(string uri, int maximumLinkCount = 0, bool reverse = false)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out Uri uriObj))
            {
                return null;
            }

            string feedStr = getSite(uri, 2000); //if this takes to long we hit a timeout in the view. Since we exupect this to take mere seconds (last time we measured 500-600ms) we choose an aggressive timeout
            if (feedStr == null)
            {
                return null;
            }


            feedStr = feedStr.TrimStart(); //many feeds i encountered start with a empty line which ignores the parser -> we throw out all empty line at the top

            // Feeds without an XML declaration are rejected as well, not only HTML pages.
            if (!feedStr.StartsWith("<?xml")) //many servers return http error mesages with the status code 200, so we first filter the obvious html responses
            {
                return null;
            }

            try
            {
                using (Stream stream = GenerateStreamFromString(feedStr))
                {
                    // A null XmlResolver keeps the reader from fetching external DTDs or entities
                    // named in the feed.
                    SyndicationFeed feed = SyndicationFeed.Load(new XmlTextReader(stream) { XmlResolver = null });
                    // Every item needs a title and at least one link. One item without them
                    // throws, and the whole feed then returns null.
                    List<Link> playlist = feed.Items.Select(item => new Link(item.Title.Text, item.Links.First().Uri.ToString())).ToList();

                    // Reversing comes before truncation: 20 items with reverse and a limit of 5
                    // return items 20 down to 16.
                    if (reverse)
                    {
                        playlist.Reverse();
                    }

                    if (maximumLinkCount > 0 && playlist.Count > maximumLinkCount)
                    {
                        playlist = playlist.GetRange(0, maximumLinkCount);
                    }

                    return playlist;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            
        }
    }
}
