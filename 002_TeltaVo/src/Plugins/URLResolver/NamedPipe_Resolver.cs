using System;
using System.Collections.Generic;
using System.IO;
using TeltaVo.Controller;
using TeltaVo.Model;

namespace TeltaVo.Plugins.URLResolver
{
    public class NamedPipe_Resolver_Settings : PluginSettings
    {
        public NamedPipe_Resolver_Settings() : base(typeof(NamedPipe_Resolver), true)
        {
        }
    }

    /// <summary>
    ///     This URLResolver check if the URL is a NamedPipe URL.
    ///     Normally, NamedPipes will occur as standalone option, without the need of the TeltaVo app.
    ///     Therefore this plugin exists, to enable the user to download from a NamedPipe source via deep-linking.
    /// </summary>
    public class NamedPipe_Resolver : URLResolverPlugin
    {
        public string Name { get { return "Namedpipe_resolver"; } }

        public string ResolvedURL { get; private set; }

        public PluginSettings Settings { get; private set; }

        public NamedPipe_Resolver()
        {
            Settings = new NamedPipe_Resolver_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public Playlist resolveURL(string url)
        {
            // Case-insensitive prefix check. Any other URL returns null so that another resolver
            // can handle it.
            if (!url.ToLower().StartsWith("\\\\.\\pipe\\")) return null;

            var playlist = new Playlist(null);
            // Substring(9) strips the nine-character prefix \\.\pipe\, so \\.\pipe\video.ts gives
            // the title "Namepipe video.ts".
            var title = "Namepipe "+ url.Substring(9);
            // This is the extension without its dot, such as "ts". It is empty when the pipe name
            // has no extension.
            var extension = Path.GetExtension(url).Replace(".", "");
            playlist.Add(new PlaylistEntry(title, url, new StreamInformation(url, title, Name, new List<QualityEntry>()
            {
                new QualityEntry(url, "Namedpipe", "Namedpipe", "pipe", extension)
            })));

            return playlist;
        }

        public void setAsDefault(QualityEntry qe)
        {
        }

        public void Dispose()
        {

        }
    }
}
