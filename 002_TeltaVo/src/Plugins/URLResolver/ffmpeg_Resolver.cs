/*
 * Turns capture requests into playlists of ffmpeg argument strings. "desktop" and "window" are
 * keywords, and any other URL must start with "ffmpeg:". Each entry wraps its argument strings as
 * QualityEntry records inside a StreamInformation. On Linux it uses x11grab on the DISPLAY
 * variable, and elsewhere gdigrab. Window names come from an open-window lookup on Linux or from
 * process main window titles otherwise, and stream names are taken from the text after "-i ".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TeltaVo.Controller;
using TeltaVo.Model;
using System.Linq;

namespace TeltaVo.Plugins.URLResolver {
	public class FFMPEG_Resolver : URLResolverPlugin {
		public String ResolvedURL {
			get;
			private set;
		}

		public String SourceURL {
			get {
				return ResolvedURL;
			}
		}

		public String Name {
			get {
				return "FFMPEG_Resolver";
			}
		}
	
		public PluginSettings Settings {
			get;
			private set;
		}

		/// <summary>
		/// The getter is a direct cast, so it throws if initialize stored a settings object of
		/// another type.
		/// </summary>
		public FFMPEG_ResolverSettings FFMPEGSettings {
			get {
				return (FFMPEG_ResolverSettings)Settings;
			}
			set {
				Settings = value;
			}
		}

		public FFMPEG_Resolver() {
			FFMPEGSettings = new FFMPEG_ResolverSettings();

		}

		public void initialize(PluginSettings settings) {
			Settings = settings;
		}

		public void Dispose() {
		
		}

		public void setAsDefault(TeltaVo.Model.QualityEntry qe) {}

		/// <summary>
		/// Blank or unrecognised URLs give null. The "ffmpeg:" prefix check ignores case, but
		/// "desktop" and "window" must match exactly.
		/// </summary>
		public Playlist resolveURL(string url) {
			if (String.IsNullOrWhiteSpace(url)) {
				return null;
			}


			Playlist ret = new Playlist();

			if (url == "desktop") {
				ret.Add(getDesktopEntry());
				
				return ret;
			} else if (url == "window") {
				return getWindowPlaylists();
			} else if (!url.ToLower().StartsWith("ffmpeg:")) {
				return null;
			}

			ret.Add(getEntry(url));

			return ret;
		}

		public Playlist getWindowPlaylists() {
			Playlist ret = new Playlist();
			List<QualityEntry> qualities = new List<QualityEntry>();

			if (LansaRio.Common.RunningOnLinux) {
				// gdigrab is Windows only: x11grab takes the window by its X id on the display.
				foreach (var win in LansaRio.GUI.WindowHelper.OpenWindowGetter.GetOpenWindows()) {
					qualities.Add(new QualityEntry("ffmpeg: -f x11grab -window_id " + win.Key + " -i " + Environment.GetEnvironmentVariable("DISPLAY") + " -c:v libx264 -preset ultrafast", "", win.Value, "ffmpeg", "mkv"));
				}
			} else {
				foreach (string win in getWindows()) {
					qualities.Add(new QualityEntry("ffmpeg: -f gdigrab -i title=\"" + escapeQuotedArgument(win) + "\" -c:v libx264 -preset ultrafast", "", win, "ffmpeg", "mkv"));
				}
			}
			// When no windows are found, the caller gets null rather than an empty playlist.
			if (qualities.Count == 0) {
				return null;
			}


			StreamInformation si = new StreamInformation("window", "window recording", this.Name, qualities);
			ret.Add(new PlaylistEntry("window recording", "window", si));
			return ret;
		}

		/// <summary>
		/// Escapes a title for use inside double quotes on a Windows command line. Backslashes
		/// before a quote are doubled plus one, and trailing ones are doubled so they cannot escape
		/// the closing quote. For example, a\"b becomes a\\\"b.
		/// </summary>
		private static string escapeQuotedArgument(string s) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int backslashes = 0;
			foreach (char c in s) {
				if (c == '\\') {
					backslashes++;
					continue;
				}
				if (c == '\"') {
					sb.Append('\\', backslashes * 2 + 1);
				} else {
					sb.Append('\\', backslashes);
				}
				backslashes = 0;
				sb.Append(c);
			}
			sb.Append('\\', backslashes * 2);
			return sb.ToString();
		}

		public PlaylistEntry getDesktopEntry() {
			return getEntry(LansaRio.Common.RunningOnLinux ? "ffmpeg: -f x11grab -i " + Environment.GetEnvironmentVariable("DISPLAY") + " -c:v libx264 -preset ultrafast" : "ffmpeg: -f gdigrab -i desktop -c:v libx264 -preset ultrafast");
		}

		public List<string> getWindows() {
			List<string> ret = new List<string>();

			foreach (var win in System.Diagnostics.Process.GetProcesses()) {
				if (!string.IsNullOrEmpty(win.MainWindowTitle)) {
					ret.Add(win.MainWindowTitle);
				}
			}

			return ret;
		}

		/// <summary>
		/// The primary url is the first quality, and additionalURLs follow in order. The name and
		/// key come from the primary url only.
		/// </summary>
		public PlaylistEntry getEntry(string url, params string[] additionalURLs) {
			List<QualityEntry> qualities = new List<QualityEntry>() { new QualityEntry(url, "", "ffmpeg", "ffmpeg", "mkv") };

			if (additionalURLs != null ) {
				foreach(string u in additionalURLs) {
					qualities.Add(new QualityEntry(u, "", "ffmpeg", "ffmpeg", "mkv"));
				}
			}


			StreamInformation si = new StreamInformation(url, getStreamName(url), this.Name, qualities);

			return new PlaylistEntry(getStreamName(url), url, si);
		}

		public string getStreamName(string url) {
			if(!url.Contains("-i ")) {
				return "FFMpeg stream";
			}

			// For "ffmpeg: -f gdigrab -i desktop -c:v libx264" this piece is "desktop -c:v
			// libx264", so "desktop" is returned below.
			string inputSource = url.Split(new string[] { "-i " }, StringSplitOptions.RemoveEmptyEntries)[1].Trim();

			// Quoted inputs with at least two quotes go to getTextBetween. Otherwise the first
			// space-separated word is used.
			if (inputSource.StartsWith("\"") || inputSource.StartsWith("title=\"")) {
				if (inputSource.Count(x => x == '\"' ) > 1) {
					return LansaRio.Common.getTextBetween(inputSource, "\"");
				} 
			} 

			return inputSource.Split(new char[] { ' ' }).First();
		}
	}
}
