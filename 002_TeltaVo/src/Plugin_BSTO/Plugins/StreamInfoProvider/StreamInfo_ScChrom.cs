/*
 * Gets stream status for a URL from the ScChrom_Resolver cache. On a cache miss it asks the
 * running resolver instance to resolve the URL, if that instance's settings report it available,
 * and then reads the cache a second time.
 */
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Plugins.URLResolver;

namespace Plugin_BSTO.Plugins.StreamInfoProvider
{
    public class StreamInfo_ScChrom : StreamInfoPlugin
    {
        const int MAX_RETRIES = 3;

        public const string PLUGINNAME = "StreamInfo_ScChrom";
        public string Name
        {
            get { return PLUGINNAME; }
        }

        public PluginSettings Settings { get; private set; }


        public StreamInfo_ScChrom()
            : base()
        {
            // Settings holds an EmptyPluginSettings for this type until initialize replaces it.
            Settings = new EmptyPluginSettings(typeof(StreamInfo_ScChrom));
        }


        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }


        public StreamStatus GetStreamInfo(string url)
        {
            StreamStatus status = ScChrom_Resolver.GetStreamStatusFromCache(url);
            if (status != null)
                return status;

            var instance = ScChrom_Resolver.GetRunningInstance();

            if (instance.CRSettings.isAvailable())
            {
                // The resolve result is checked only for null. The status actually returned comes
                // from the second cache lookup, so a non-null result with no cached entry still
                // ends in null.
                var result = instance.resolveURL(url);

                if (result != null)
                {
                    status = ScChrom_Resolver.GetStreamStatusFromCache(url);

                    if (status != null)
                        return status;
                }
            }

            return null;
        }

        public void Dispose()
        {
        }
    }
}
