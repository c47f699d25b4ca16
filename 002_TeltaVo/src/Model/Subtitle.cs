namespace TeltaVo.Model
{
    /// <summary>
    /// Stores information about a subtitle
    /// </summary>
    public class Subtitle
    {
        /// <summary>
        /// URL to the stream this subtitle belongs to
        /// </summary>
        public string StreamUrl { get; private set; }

        /// <summary>
        /// Language title to be displayed in GUI
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// ISO Code of language
        /// </summary>
        public string Language { get; private set; }

        /// <summary>
        /// content of subtitle prefferably in WebVTT format
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// returns true if content is not null
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                // An empty string counts as loaded.
                return Content != null;
            }
        }

        /// <summary>
        /// some custom defined value used by player to determine which subtitle to be loaded
        /// </summary>
        public string Parameter { get; private set; }

        /// <summary>
        /// Only Content can change after construction, so a subtitle can be created first and
        /// loaded later.
        /// </summary>
        public Subtitle(string streamUrl, string title, string language, string content = null, string parameter = null)
        {
            this.StreamUrl = streamUrl;
            this.Title = title;
            this.Language = language;
            this.Content = content;
            this.Parameter = parameter;
        }
    }
}
