using System;
using System.Collections.Generic;
using System.Linq;
using TeltaVo.Plugins.StreamerProvider;

namespace TeltaVo.Plugins.StreamProvider
{
    public partial class MPD_StreamProvider
    {
        public MPDFile MpdFile { get; private set; }

        public MPDFile.MPD_File_Path MPDPath { get; private set; }

        SegmentDownloadQueue<MPDFile.MPDSegment> downloadQueue;

        public partial class MPDFile
        {
            /// <summary>
            /// Name of the element FromString adds to the MPD node to keep the url the file came from.
            /// </summary>
            public const string FILE_ORIGIN_URL = "TeltaVoFileOriginURL";

            public enum FileType { staticType, dynamicType }

            public string Title { get; set; }
            public List<Period> Periods { get; set; }
            public FileType MPDType { get; set; }
            public TimeSpan? Duration { get; set; }
            public Dictionary<string, string> AdditionalAttributes { get; set; }
            public TimeSpan MinBufferTime { get; set; }
            public TimeSpan MinimumUpdatePeriod { get; set; }
            /// <summary>
            /// True when no further segments will be added (static file)
            /// </summary>
            public bool isLast { get; set; }

            private DateTime playlistStartDateTime;

            public override bool Equals(object obj)
            {
                MPDFile other = obj as MPDFile;
                return other != null && MPDType == other.MPDType && Duration == other.Duration && Title == other.Title
                    && segmentUrls().SequenceEqual(other.segmentUrls());
            }

            public override int GetHashCode()
            {
                return MPDType.GetHashCode() ^ (Title ?? "").GetHashCode();
            }

            private IEnumerable<string> segmentUrls()
            {
                return Periods.SelectMany(p => p.AdaptionSets).SelectMany(a => a.Representations).SelectMany(r => r.Segments).Select(s => s.URL);
            }

            public partial class MPD_File_Path
            {
                public int PeriodIndex { get; set; }
                public int AdaptionSetIndex { get; set; }
                public int RepresentationIndex { get; set; }
            }

            public partial class Period
            {
                public List<AdaptionSet> AdaptionSets { get; set; }
                public long StartIndex { get; set; }
                public long DurationMS { get; set; }

                public partial class AdaptionSet
                {
                    public List<Representation> Representations { get; set; }
                    public string Id { get; set; }
                    public string MimeType { get; set; }
                    public bool SubsegmentAlignment { get; set; }
                    public string Role { get; set; }

                    public partial class Representation
                    {
                        public string Id { get; set; }
                        public string MimeType { get; set; }
                        public string Codecs { get; set; }
                        public List<MPDSegment> Segments { get; set; }
                        public int? width { get; set; }
                        public int? height { get; set; }
                        public int? Framerate { get; set; }
                        public int? Bandwidth { get; set; }
                        public int AudioSamplingRate { get; set; }
                    }
                }
            }

            public partial class MPDSegment
            {
                public long index { get; set; }
                public byte[] Data { get; set; }
                public string URL { get; set; }
                /// <summary>
                /// Duration in seconds
                /// </summary>
                public float Duration { get; set; }
                public DateTime? RecordingTime { get; set; }
                public bool IsInitialSegment { get; set; }
                public bool IsLast { get; set; }
                /// <summary>
                /// Start time in timescale units ($Time$ of a SegmentTemplate)
                /// </summary>
                public long Time { get; set; }

                public partial class SegmentTemplate
                {
                    public long StartNumber { get; set; } = 1;
                    public List<MPDSegment> Segments { get; set; }
                    public long Timescale { get; set; }
                    public long SegmentDuration { get; set; }
                    public string LinkTemplate { get; set; }
                    public string LinkInitial { get; set; }
                    public long OverallDurationMS { get; set; }
                }
            }
        }
    }
}
