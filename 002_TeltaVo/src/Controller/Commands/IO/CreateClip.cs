namespace TeltaVo.Controller.Commands.IO
{
    using Newtonsoft.Json.Linq;
    using TeltaVo.Controller.Commands;
    using TeltaVo.Controller.Commands.Playlist;
    using TeltaVo.Controller.StreamingPipeline;
    using TeltaVo.Exceptions;
    using TeltaVo.Model;
    using TeltaVo.Plugins.StreamerProvider;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Copies the last buffered segments of a livestream entry into a new playlist entry backed by
    /// a Dummy_Provider.
    /// </summary>
    public class CreateClip : ICommand, JSON_Parsable
    {
        /// <summary>
        /// The segment at which the clip will end, or -1 for currently last segment at time of executing
        /// </summary>
        public long StartIndex { get; set; }

        /// <summary>
        /// Duration in seconds (float), should be at least 5.0
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// Refernece to the Entry together with which this clip should be used
        /// </summary>
        public PlaylistEntry Entry { get; set; }

        /// <summary>
        /// Name of the clip
        /// </summary>
        public string Clipname { get; set; }

        public string Name
        {
            get
            {
                return "CreateClip";
            }
        }

        public bool Canceled { get; private set; }

        /// <summary>
        /// With no clipname given, the name is built from the entry's name and the current time.
        /// </summary>
        public CreateClip(PlaylistEntry entry, float duration, string clipname = null, long startIndex = -1)
            : this()
        {
            this.Entry = entry;
            this.Duration = duration;
            this.StartIndex = startIndex;
            this.Clipname = clipname;
            if (clipname == null)
                this.Clipname = getDefaultName(this.Entry);
        }

        public CreateClip()
        {
            // Default clip length is 30 seconds.
            this.Duration = 30f;
        }

        /// <summary>
        /// Creates a clip from the buffered segments of the entry's livestream and adds it to the playlist.
        /// <exception cref="NullReferenceException">Thrown, if entry is null</exception>
        /// <exception cref="StreamNotAvailableException">Thrown if Entry could't be clipped previously due to wrong or missing stream</exception>
        /// </summary>
        public void execute()
        {
            // Checks run in order: the entry, then its stream job, then that it is a live stream.
            if (Entry == null)
                throw new NullReferenceException("Entry must not be null!");
            else if (Entry.streamJob == null)
                throw new NullReferenceException("Entry " + Entry.FriendlyName + " must have valid streamjob to create a clip");
            else if (Entry.StreamInformation.IsFixedLength)
                throw new StreamNotAvailableException("Only livestreams can be clipped");

            //load segments for video (main buffer)
            List<MediaSegment> vidSegments = getSegments(Entry.streamJob.MainStreamBuffer, StartIndex);

            //load segments for separated audio stream, if entry has one
            List<MediaSegment> audSegments = null;
            // The audio buffer is cut from the same StartIndex so both tracks cover the same
            // segment indices.
            if (Entry.streamJob.UsingSeperateAudioStream)
                audSegments = getSegments(Entry.streamJob.AudioStreamBuffer, StartIndex);

            //create quality, information and playlistentry for the clip
            QualityEntry sqClone = this.Entry.StreamInformation.SelectedQuality;
            // The quality copies the source format fields so the clip is played like the original.
            QualityEntry qe = new QualityEntry("-", sqClone.Note, sqClone.Format_code, "dummy", sqClone.Extension,
                 sqClone.VideoCodec, sqClone.AudioCodec, sqClone.AudioOnly, sqClone.VideoOnly, sqClone.Width,
                 sqClone.Height, sqClone.SoundRate, sqClone.BitRate, sqClone.FPS, sqClone.SeperatedVideoAndAudio ? "-" : null, sqClone.Extension_Audio, sqClone.Protocol_Audio, false);

            StreamInformation si = new StreamInformation("-", this.Clipname, null, new List<QualityEntry>() { qe }, null);
            PlaylistEntry pe = new PlaylistEntry(this.Clipname, "-", si);

            //add the clip to the playlist, so that streamjob can be created
            new AddPlaylistEntries(pe).execute();
            new CreateStreamJob(pe).execute();

            //set local segments of the playlistentries stream jobs
            Dummy_Provider provider = (Dummy_Provider)pe.streamJob.MainStreamBuffer.streamSource;
            provider.setSegments(vidSegments);
            

            if(audSegments != null)
            {
                provider = (Dummy_Provider)pe.streamJob.AudioStreamBuffer.streamSource;
                provider.setSegments(audSegments);
            }
            
        }

        /// <summary>
        /// Retrieves all segments from the given streambuffer
        /// </summary>
        private List<MediaSegment> getSegments(StreamBuffer sb, long startIndex = -1)
        {
            
            // Segments are walked backwards from startIndex, toward the first buffered segment.
            MediaSegment firstSegment = sb.getFirstSegment();
            MediaSegment lastSegment = sb.getLastSegment();
            if(startIndex >= 0)
            {
                // An end index past the last loaded segment cannot be clipped yet.
                if (lastSegment.Index < startIndex)
                    throw new InvalidOperationException("Can't create clip, the specified startindex " + this.StartIndex + " has not been loaded yet.");
            }
            else
                startIndex = lastSegment.Index;

            List<MediaSegment> list = new List<MediaSegment>();
            float sumLength = 0;
            long curSegmentIdx = startIndex;
            

            //only go until duration reached or idx off
            while (sumLength < Duration && curSegmentIdx > firstSegment.Index)
            {
                //will still be locked, since segment is not removable now
                MediaSegment ms = sb.getSegment(curSegmentIdx, false);
                list.Add(ms);
                curSegmentIdx--;
                sumLength += ms.Length;
            }

            // Segments were collected newest first, so they are reversed into playback order.
            list.Reverse();
            return list;
        }

        public static string getDefaultName(TeltaVo.Model.PlaylistEntry entry)
        {
            // DateTime.Now.ToString() follows the current culture, so the name format depends on
            // the system.
            return entry.FriendlyName + " - clip: " + DateTime.Now.ToString();
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> paramDict = parameter;
            int index = Controller.Commands.CommandFactory_JSON.getPropertyValue<int>(paramDict, "index", -1, false);
            // An index that is out of range throws from the Entries indexer.
            if (index > -1)
                Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[index];
            else
            {
                PlayerPlugin pp = MainController.getInstance().playerManager.MainPlayer;
                if (pp == null)
                    throw new Exception("Missing necessary property 'index', also no player is running");

                PlaylistEntry pe = MainController.getInstance().playerManager.getEntryFromPlayer(pp);
                if (pe == null)
                    throw new Exception("Missing necessary property 'index', also no player is running a playlistentry");

                Entry = pe;
            }

            this.Clipname = Controller.Commands.CommandFactory_JSON.getPropertyValue<string>(paramDict, "clipname", getDefaultName(Entry), false);
            this.Duration = Controller.Commands.CommandFactory_JSON.getPropertyValue<float>(paramDict, "duration", 30f, false);
            // endSegment is read as int, though StartIndex is long.
            this.StartIndex = Controller.Commands.CommandFactory_JSON.getPropertyValue<int>(paramDict, "endSegment", -1, false);
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name,
                "Creates a short clip of the given livestream and adds it to the playlist",
                new JSONCommand_Contract.Property("index", "int", "Zerobased index of the playlistentry to clip (must be a livestream and buffering), if not given currently played entry is used", false),
                new JSONCommand_Contract.Property("clipname", "string", "Name of the created clip, if missing it will be created from current datetime and playlistentry name", false),
                new JSONCommand_Contract.Property("duration", "float", "Length in seconds of the clip, default is 30", false),
                new JSONCommand_Contract.Property("endSegment", "int", "The index of the segment with which the clip should end, if not given the currently last segment index is used", false)
            );
        }
    }
}
