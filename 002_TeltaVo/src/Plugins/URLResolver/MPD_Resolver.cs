/*
 * Turns a DASH MPD manifest into a Playlist with one entry per Period. resolveURL fetches the
 * manifest text with Common.getSite and hands it to resolveString, which parses it with
 * MPDFile.FromString. getQualityEntries then builds one QualityEntry per Representation, labelled
 * as audio or video. The combined audio/video formats that
 * Youtube_DL.createCombinedAudioVideoFormats derives from those entries are appended to them.
 * Every entry stores the parsed MPDFile and its segment path in AdditionalValues under the key
 * constants below. Apart from the instance resolveURL, all resolving methods are static, so they
 * can be called without a resolver instance and with force set.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Model;
using static TeltaVo.Plugins.StreamProvider.MPD_StreamProvider;
using TeltaVo.View.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.URLResolver
{
	public class MPD_Resolver : URLResolverPlugin
	{
		public const string PLUGINNAME = "MPD_Resolver";
		public const string MPD_PATH = "MPD_PATH";
		/// <summary>
		/// These keys are chosen per representation in getQualityEntries: the *_AUDIO pair for
		/// audio entries and the *_VIDEO pair for video entries.
		/// </summary>
		public const string MPD_PATH_AUDIO = "MPD_PATH_AUDIO";
		public const string MPD_PATH_VIDEO = "MPD_PATH_VIDEO";
		public const string MPD_FILE = "MPD_FILE";
		public const string MPD_FILE_AUDIO = "MPD_FILE_AUDIO";
		public const string MPD_FILE_VIDEO = "MPD_FILE_VIDEO";

		public const string PROTOCOLL_NAME = "mpd";
		public PluginSettings Settings { get; private set; }
		public string ResolvedURL { get; private set; }

		public string Name => PLUGINNAME;

		public MPD_Resolver()
		{
			Settings = new MPD_Resolver_Settings();
		}

		public Playlist resolveURL(string url)
		{
			// ResolvedURL is recorded before any check, so it holds the URL even when null is
			// returned.
			ResolvedURL = url;
			return resolveURL(url, false);
		}


		public static Playlist resolveURL(string url, bool force, string originalUrl = null)
		{
			if (!url.ToLower().Contains(".mpd") && !force)
			{
				return null;
			}
			string siteNoHeaders = Common.getSite(url, 10000, null, false);
			if(siteNoHeaders == null)
			{
				return null;
			}
			return resolveString(siteNoHeaders, url, originalUrl);
		}

		public static Playlist resolveString(string mpdContent, string url, string originalUrl = null)
		{
			MPDFile mpdFile = null;
			try
			{
				// An MPD_Parse_Exception means the content is not a usable manifest and yields
				// null; any other exception reaches the caller.
				mpdFile = MPDFile.FromString(mpdContent, url);
			}
			catch (MPDFile.MPD_Parse_Exception)
			{
				return null;
			}
			// The playlist title may be null, while each entry falls back to the URL when the
			// manifest has no title.
			Playlist playlist = new Playlist(mpdFile.Title);
			foreach (var period in mpdFile.Periods)
			{
				string title = mpdFile.Title ?? url;
				var qualityEntries = getQualityEntries(mpdFile, period, url, originalUrl);
				// The combined formats are built from this period's separate entries, added to
				// them, and the first one (or null if there are none) is passed to
				// StreamInformation.
				List<QualityEntry> combinedEntries = new List<QualityEntry>(Youtube_DL.createCombinedAudioVideoFormats(qualityEntries));
				if (combinedEntries != null)
				{
					qualityEntries.AddRange(combinedEntries);
				}
				StreamInformation streamInformation = new StreamInformation(url, title, PLUGINNAME, qualityEntries, combinedEntries.FirstOrDefault())
				{
					TotalLength = ((mpdFile.MPDType == MPDFile.FileType.staticType) ? (mpdFile.Duration.HasValue ? ((int)mpdFile.Duration.Value.TotalSeconds) : (-1)) : 0)
				};
				playlist.Add(new PlaylistEntry(title, url, streamInformation));
			}
			return playlist;
		}

		private static List<QualityEntry> getQualityEntries(MPDFile file, MPDFile.Period period, string url, string originalUrl = null)
		{
			_ = period.AdaptionSets.Count;
			List<QualityEntry> result = new List<QualityEntry>();
			bool hasVideo = false;
			bool hasAudio = false;
			// The first pass only finds out whether the period contains both audio and video MIME
			// types, because the labels and the branch choice below depend on this.
			foreach (MPDFile.Period.AdaptionSet adaptionSet in period.AdaptionSets)
			{
				foreach (MPDFile.Period.AdaptionSet.Representation representation in adaptionSet.Representations)
				{
					hasAudio = hasAudio || mimeIsAudio(representation.MimeType);
					hasVideo = hasVideo || mimeIsVideo(representation.MimeType);
				}
			}
			bool hasAudioAndVideo = hasVideo && hasAudio;
			foreach (MPDFile.Period.AdaptionSet adaptionSet in period.AdaptionSets)
			{
				foreach (MPDFile.Period.AdaptionSet.Representation representation in adaptionSet.Representations)
				{
					MPDFile.MPD_File_Path mpdFilePath = MPDFile.MPD_File_Path.fromFileAndList(file, representation.Segments);
					bool isAudio = mimeIsAudio(representation.MimeType);
					bool isVideo = mimeIsVideo(representation.MimeType);
					string extensionFromMimeType = getExtensionFromMimeType(representation.MimeType);
					string codecs = representation.Codecs;
					string fileKey = null;
					string pathKey = null;
					QualityEntry qualityEntry;
					// A representation is treated as video if its MIME type is video, or if it is
					// neither audio nor video and the period is not mixed. In a mixed period, an
					// unrecognised MIME type goes to the audio branch.
					if (isVideo || (!isAudio && !hasAudioAndVideo))
					{
						// Example for a mixed period with height 1080 and framerate 60: "video
						// only - 1080p  @ 60fps " (the double space comes from the concatenation).
						// The framerate is shown only above 30.
						string videoName = "video";
						if (hasAudioAndVideo)
						{
							videoName += " only";
						}
						if (representation.height.HasValue)
						{
							videoName = videoName + " - " + representation.height + "p ";
						}
						if ((representation.Framerate.HasValue && representation.Framerate.Value > 30.0))
						{
							videoName = videoName + " @ " + representation.Framerate + "fps ";
						}
						// A static manifest whose representation has exactly one segment is
						// exposed as a plain "http" entry pointing at that segment. Otherwise the
						// entry points at the manifest URL with protocol "mpd".
						if (representation.Segments.Count == 1 && file.MPDType == MPDFile.FileType.staticType)
						{
							qualityEntry = new QualityEntry(representation.Segments[0].URL, videoName, representation.Id, "http", extensionFromMimeType, codecs, null, false, hasAudioAndVideo, representation.width.HasValue ? representation.width.Value : 0, representation.height.HasValue ? representation.height.Value : 0, 0, representation.Bandwidth.HasValue ? representation.Bandwidth.Value : 0, representation.Framerate.HasValue ? representation.Framerate.Value : 0, null, null, null, false);
						}
						else
						{
							qualityEntry = new QualityEntry(url, videoName, representation.Id, PROTOCOLL_NAME, extensionFromMimeType, codecs, null, false, hasAudioAndVideo, representation.width.HasValue ? representation.width.Value : 0, representation.height.HasValue ? representation.height.Value : 0, 0, representation.Bandwidth.HasValue ? representation.Bandwidth.Value : 0, representation.Framerate.HasValue ? representation.Framerate.Value : 0, null, null, null, false);
						}
						pathKey = MPD_PATH_VIDEO;
						fileKey = MPD_FILE_VIDEO;
					}
					else
					{
						string audioName = "audio";
						if (hasAudioAndVideo)
						{
							audioName += " only";
						}
						if (representation.Bandwidth.HasValue)
						{
							// The bandwidth is divided by 1000 for the label, so 128000 gives
							// "audio only 128kb/s".
							audioName = audioName + " " + representation.Bandwidth.Value / 1000 + "kb/s";
						}
						if (representation.Segments.Count == 1 && file.MPDType == MPDFile.FileType.staticType)
						{
							qualityEntry = new QualityEntry(representation.Segments[0].URL, audioName, representation.Id, "http", extensionFromMimeType, null, codecs, true, false, 0, 0, representation.Bandwidth.HasValue ? representation.Bandwidth.Value / 1000 : 0, representation.Bandwidth.HasValue ? representation.Bandwidth.Value / 1000 : 0, representation.Framerate.HasValue ? representation.Framerate.Value : 0, null, null, null, false);
						}
						else
						{
							qualityEntry = new QualityEntry(url, audioName, representation.Id, PROTOCOLL_NAME, extensionFromMimeType, null, codecs, true, false, 0, 0, representation.Bandwidth.HasValue ? representation.Bandwidth.Value / 1000 : 0, representation.Bandwidth.HasValue ? representation.Bandwidth.Value / 1000 : 0, representation.Framerate.HasValue ? representation.Framerate.Value : 0, null, null, null, false);
						}
						pathKey = MPD_PATH_AUDIO;
						fileKey = MPD_FILE_AUDIO;
					}
					// Besides the segment path and parsed file, each entry stores the original URL
					// (or this URL if none was given) and a reference to itself.
					qualityEntry.AdditionalValues = new Dictionary<string, object>
					{
						{
							pathKey,
							mpdFilePath
						},
						{
							fileKey,
							file
						},
						{
							"OriginalUrl",
							originalUrl != null ? originalUrl : url
						},
						{
							"original_quality_entry",
							qualityEntry
						}
					};
					result.Add(qualityEntry);
				}
			}
			return result;
		}

		public static bool mimeIsAudio(string mimetype)
		{
			if (string.IsNullOrWhiteSpace(mimetype))
			{
				return false;
			}
			// Both MIME helpers return false for null or whitespace and compare the prefix
			// case-insensitively.
			return mimetype.ToLower().StartsWith("audio");
		}

		public static bool mimeIsVideo(string mimetype)
		{
			if (string.IsNullOrWhiteSpace(mimetype))
			{
				return false;
			}
			return mimetype.ToLower().StartsWith("video");
		}

		/// <summary>
		/// Maps the MIME subtype to a file ending: "video/MP2T" gives "ts", and "video/mp4" gives
		/// "mp4". Anything after the subtype is kept, so "video/mp4;codecs=x" gives "mp4;codecs=x".
		/// A type without a slash gives "unknown", and unmapped subtypes keep their original case.
		/// </summary>
		public static string getExtensionFromMimeType(string mimetype)
		{
			string extension = "";
			if (string.IsNullOrEmpty(mimetype) || !mimetype.Contains("/"))
			{
				return "unknown";
			}
			extension = mimetype.Split("/".ToCharArray())[1];
			if (extension.ToLower() == "mp2t")
			{
				extension = "ts";
			}
			if (extension.ToLower() == "3gpp")
			{
				extension = "3gp";
			}
			if (extension.ToLower() == "quicktime")
			{
				extension = "mov";
			}
			if (extension.ToLower() == "x-msvideo")
			{
				extension = "avi";
			}
			if (extension.ToLower() == "x-ms-wmv")
			{
				extension = "wmv";
			}
			return extension;
		}

		public void setAsDefault(QualityEntry qe)
		{
		}

		public void initialize(PluginSettings settings)
		{
			// Replaces the MPD_Resolver_Settings instance that the constructor created.
			Settings = settings;
		}

		public void Dispose()
		{
		}
	}
}
