/*
 * Collects what is known about a stream, such as preview image, title, description, duration, icon
 * and channel, and renders it as an HTML fragment. Merge lets a second status fill in the gaps.
 * Duration -1 means unknown and 0 means live, while Progress -1 means the playback position has
 * not been looked up. getHtmlDescription asks the player manager for that position and keeps the
 * result in Progress.
 */
using LansaRio;
using TeltaVo.Controller;
using System;
using System.Globalization;
using System.Net;

namespace TeltaVo.Model
{
    public class StreamStatus
    {
        /// <summary>
        /// stores cached html description to circumvent multiple calls of the getter method
        /// </summary>
        string _htmlDescription;

        public string PreviewImageURL { get; set; }
        public string IconUrl { get; set; }
        public string Title { get; set; }
        public string ChannelName { get; set; }
        public string Description { get; set; }
        public int Duration { get; set; }
        public DateTime CreationTime { get; private set; }
        public float Progress { get; set; }

        /// <summary>
        /// if stream has been checked but returned no results -> Offline
        /// </summary>
        public bool IsOffline
        {
            get
            {
                // Offline is inferred only from a null Description; an empty description still
                // counts as online.
                return Description == null;
            }
        }

        /// <summary>
        /// stream was checked and has received all the necessary informations
        /// </summary>
        public bool IsComplete
        {
            get
            {
                // Duration must be at least 0, so the constructor default of -1 leaves a status
                // incomplete.
                return !string.IsNullOrWhiteSpace(PreviewImageURL) &&
                        !string.IsNullOrWhiteSpace(Title) &&
                        !string.IsNullOrWhiteSpace(Description) &&
                        Duration >= 0;
            }
        }

        /// <summary>
        /// The URL argument is not stored; Progress starts at -1, so the first getHtmlDescription
        /// call looks it up.
        /// </summary>
        public StreamStatus(string URL, string previewImageURL, string title, string description, int duration = -1, string iconUrl = null, string channelName = null)
        {
            PreviewImageURL = previewImageURL;
            Title = title;
            Description = description;
            Duration = duration;
            IconUrl = iconUrl;
            ChannelName = channelName;

            CreationTime = DateTime.Now;
            Progress = -1;
        }

        /// <summary>
        /// adds all not already acquired properties from another StreamStatus, otherStreamStatus if overwrite is true then existing properties will
        /// be overwriten by the other
        /// </summary>
        /// <param name="otherStreamInfo"></param>
        public void Merge(StreamStatus otherStreamInfo, bool overwrite = false)
        {
            // Title and PreviewImageURL are filled only when null, Description when null or empty,
            // and Duration when negative. With overwrite, all four are copied even when the
            // other's values are null. IconUrl and ChannelName are never merged.
            if (Title == null || overwrite) Title = otherStreamInfo.Title;
            if (String.IsNullOrEmpty(Description) || overwrite) Description = otherStreamInfo.Description;
            if (PreviewImageURL == null || overwrite) PreviewImageURL = otherStreamInfo.PreviewImageURL;
            if (Duration < 0 || overwrite) Duration = otherStreamInfo.Duration;
        }

        /// <summary>
        /// return a html formatted description and status of the stream
        /// </summary>
        /// <returns></returns>
        public string getHtmlDescription(string url)
        {
            // A description set through setHtmlDescription takes precedence; the text built below
            // is not stored, so it is rebuilt on every call.
            if (_htmlDescription != null)
            {
                return _htmlDescription;
            }


            StreamStatus siStatus = this;
            string descriptionToShow = "";
            if (siStatus.IconUrl != null)
            {
                string streamerInfo = $@"
                        <table style=""width:100%;height:52px;"">
                            <tr>
                                <td rowspan=""2"" style=""width:52px;"">
                                    <img style=""width:50px;height:50px;padding:1px;"" src=""{WebUtility.HtmlEncode(siStatus.IconUrl)}""></img>
                                </td>
                                <td>
                                    <b style=""font-size: large;"">{WebUtility.HtmlEncode(siStatus.ChannelName ?? siStatus.Title)}</b>
                                </td>
                            </tr>
                            <tr>
                                <td>
                                    <b>{WebUtility.HtmlEncode(siStatus.Title)}</b>
                                </td>
                            </tr>
                        </table><br>";
                // Only CRLF line breaks are removed from the verbatim template.
                descriptionToShow += streamerInfo.Replace("\r\n", "");

            }
            else
            {
                descriptionToShow += "<b style=\"font-size: large;\">" + WebUtility.HtmlEncode(siStatus.Title) + "</b><br>";
            }
            if (!String.IsNullOrWhiteSpace(siStatus.PreviewImageURL))
            {
                string runtimeText = null;
                // Example: Duration 0 shows Live. Duration 600 with the player at 150 seconds
                // shows the time text and sets Progress to 0.25, written as progress="0.25" in
                // invariant culture. Once Progress is non-negative, later calls skip the lookup.
                if (siStatus.Duration == 0)
                {
                    runtimeText = "Live";
                }
                if (siStatus.Duration > 0 && Progress < 0)
                {
                    runtimeText = Common.secondsToTimeString(siStatus.Duration);
                    int? seconds = MainController.getInstance().playerManager.GetPlaybackPosition(url);
                    if (seconds.HasValue)
                    {
                        Progress = ((float)seconds / (float)Duration);
                    }

                }
                string progressAttribute = "";
                if (Progress > 0)
                {
                    progressAttribute = " progress=\"" + Progress.ToString(CultureInfo.InvariantCulture) + "\" ";
                }

                // With a negative Duration no text attribute is written.
                descriptionToShow += "<img style=\"width:320px;height:180px;padding:1px;\" " + (siStatus.Duration < 0 ? "" : "text=\"" + runtimeText + "\"") + progressAttribute + " src=\"" + WebUtility.HtmlEncode(siStatus.PreviewImageURL) + "\"></img><br>";
            }
            // The channel name appears here only without an icon, because the icon table already
            // shows it.
            if (IconUrl == null && !String.IsNullOrWhiteSpace(ChannelName))
            {
                descriptionToShow += "<b>" + WebUtility.HtmlEncode(ChannelName) + "</b>";
            }
            descriptionToShow += "<br>";
            // Description is appended without HTML encoding, unlike the other values, so any
            // markup in it is rendered; the encoded URL closes the fragment.
            descriptionToShow += siStatus.Description + "<br><br>";
            descriptionToShow += WebUtility.HtmlEncode(url);
            return descriptionToShow;
        }

        /// <summary>
        /// manually assigns a formatted description to the status
        /// </summary>
        /// <param name="description"></param>
        public void setHtmlDescription(string description)
        {
            this._htmlDescription = description;
        }
    }
}
