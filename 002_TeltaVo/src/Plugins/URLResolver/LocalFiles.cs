/*
 * Resolves a local folder or a single local media file into a Playlist, and returns null for
 * anything that looks like a web address, is not a valid absolute local path, or is not a
 * supported media file. A folder is scanned by getPlaylist, and a single file becomes a one-entry
 * playlist. Both paths filter by the SupportedFileFormats endings and build entries through
 * getEntryFromFilename. The settings object created by the constructor is replaced by whatever
 * initialize receives, and ResolvedURL is set only when a playlist is returned.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LansaRio;
using System.IO;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Serializable settings for this resolver; getOptionsGUI returns a new settings control on
    /// every call.
    /// </summary>
    [Serializable]
    public class LocalFilesSettings : PluginSettings
    {
        public bool IncludeSubDirectories { get; set; }
        [Description("The file endings to be recognized as media files.")]
        [TypeConverter(typeof(CollectionConverter))]
        public List<string> SupportedFileFormats = new List<string>() { ".wav", ".mp3", ".mp4", ".avi", ".flv", ".mkv", ".ogg", ".webm" };
        public LocalFilesSettings() : base(typeof(LocalFiles), true)
        {

        }
        public override View.Components.SettingsGUI getOptionsGUI()
        {
            return new LocalFiles_SettingsGUI();
        }
    }

    public class LocalFiles : URLResolverPlugin
    {
        public string ResolvedURL { get; private set; }

        public string SourceURL => ResolvedURL;

        public string Name => "Local files";

        public PluginSettings Settings { get; private set; }
        /// <summary>
        /// Casts the shared Settings, so if initialize is given a PluginSettings of another type,
        /// reading LFSettings throws InvalidCastException.
        /// </summary>
        public LocalFilesSettings LFSettings { get => (LocalFilesSettings)Settings; set => Settings = value; }

        public LocalFiles()
        {
            LFSettings = new LocalFilesSettings();
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public void Dispose()
        {
        }

        public void setAsDefault(QualityEntry qe)
        {
        }

        public Playlist resolveURL(string url)
        {
            // StartsWith here is case-sensitive; the check below repeats the "http" test on the
            // lowercased string so that "HTTP..." is also rejected.
            if (url.StartsWith("www") || url.StartsWith("http"))
                return null;

            try
            {
                if (!Common.IsPathValidLocalAbsolutePath(url) || url.ToLower().StartsWith("http"))
                {
                    return null;
                }

                if (Directory.Exists(url))
                {
                    Playlist pl = getPlaylist(url);
                    if (pl == null)
                    {
                        return null;
                    }
                    ResolvedURL = url;
                    return pl;
                }
                else if (File.Exists(url))
                {
                    bool found = false;
                    // A file is accepted only if its lowercased path ends with one of the
                    // configured endings.
                    foreach (string s in LFSettings.SupportedFileFormats)
                    {
                        if (url.ToLower().EndsWith(s))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        return null;
                    }
                    ResolvedURL = url;
                    // A single-file playlist has no name, unlike folder playlists, which are named
                    // after the folder path.
                    Playlist r = new Playlist(null);
                    r.Add(getEntryFromFilename(url));
                    return r;
                }
            }
            catch (NotSupportedException)
            {
                return null;
            }
            catch (PathTooLongException)
            {
                return null;
            }
            return null;
        }

        public Playlist getPlaylist(string path)
        {
            // Forward slashes are converted to the directory separator before the search. Whether subfolders
            // are searched depends on the IncludeSubDirectories setting.
            string[] files = Directory.GetFiles(path.Replace('/', Path.DirectorySeparatorChar), "*", LFSettings.IncludeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

            // The playlist keeps the path as given, without the slash conversion. An empty folder,
            // or one with no matching files, yields an empty playlist rather than null.
            Playlist p = new Playlist(path);
            foreach (string file in files)
            {
                bool found = false;
                foreach (string s in LFSettings.SupportedFileFormats)
                {
                    if (file.ToLower().EndsWith(s))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    p.Add(getEntryFromFilename(file));
                }
            }
            return p;
        }

        private PlaylistEntry getEntryFromFilename(string file)
        {
            string filename = Path.GetFileName(file);
            // Path.GetExtension keeps the case, so "clip.MKV" gives "MKV".
            string fileEnding = Path.GetExtension(filename).Replace(".", "");
            // The only quality is the file path itself with protocol "local", the dot-less
            // extension and zeros for all numeric values.
            List<QualityEntry> qualityEntries = new List<QualityEntry>() { new QualityEntry(file, "", "local file", "local", fileEnding, null, null, false, false, 0, 0, 0, 0, 0, null, null, null, false) };
            StreamInformation si = new StreamInformation(file, filename, Name, qualityEntries, null);

            return new PlaylistEntry(filename, file, si);
        }
    }
}
