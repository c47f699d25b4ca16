/*
 * Describes one resolved stream: its sorted quality entries, the selected entry, the URLs taken
 * from that entry, and a fixed-length flag. The index, name and approximate-name selectors all go
 * through setSelectedQuality, which checks membership and raises QualityEntryChanged.
 * get_SimpleJSON_Object writes a preview object, and the JObject constructor reads its keys back.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Model
{
    public class StreamInformation
    {
        public List<String> AvailableQualityNames { get { return AvailableQualities.Select(e => e.ToString()).ToList(); } }
        public List<QualityEntry> AvailableQualities { get; private set; }
        public String DefaultQualityName { get { return DefaultQuality.ToString(); } }
        public QualityEntry DefaultQuality { get; private set; }
        public QualityEntry BestQuality { get { return AvailableQualities.Last(); } }
        /// <summary>
        /// Returns the first entry in sort order that has both audio and video, or null if every
        /// entry is audio-only or video-only; for [audio, video, 360p], i steps to 2 and 360p is
        /// returned.
        /// </summary>
        public QualityEntry WorstQuality 
        {
            get
            { 
                int i = 1; 
                QualityEntry worstQuality = AvailableQualities.First();

                while (worstQuality.AudioOnly || worstQuality.VideoOnly)
                {                   
                    if (i == AvailableQualities.Count)
                        return null;
                    else
                        worstQuality = AvailableQualities[i++];
                }

                return worstQuality; 
            }
        }
        public int TotalLength { get { return totalLengh; } set { totalLengh = value; } }
        /// <summary>
        /// Zero means not fixed length; the constructors store -1 for protocols that Stream_Factory
        /// marks as mostly fixed length, which makes this true without any real length being set.
        /// </summary>
        public bool IsFixedLength { get { return TotalLength != 0; } }
        public string SourceURL { get; private set; }
        public virtual string ResolvedURL { get { return SelectedQuality.Stream_url; } }
        public virtual string ResolvedURL_Audio { get { return SelectedQuality.Stream_url_Audio; } }
        public string ResolverName { get; private set; }
        public virtual QualityEntry SelectedQuality { get; private set; }
        public string SelectedQualityName { get { return SelectedQuality.ToString(); } }
        public string StreamName { get; private set; }
        public StreamInformation(string sourceURL, string streamName, string resolverName, List<QualityEntry> qualityEntries, QualityEntry defaultQuality = null)
        {
            if (qualityEntries == null || qualityEntries.Count() <= 0)
                throw new Exception("Can't create Streaminformation without quality entries!");

            SourceURL = sourceURL;
            StreamName = streamName;
            ResolverName = resolverName;
            AvailableQualities = qualityEntries;
            // AvailableQualities is the same list object as qualityEntries, so the caller's list
            // is sorted in place, and index 0 below is the first entry after sorting.
            AvailableQualities.Sort();
            DefaultQuality = qualityEntries[0];
            if (defaultQuality == null)
                setSelectedQuality(DefaultQuality);
            else
                setSelectedQuality(defaultQuality);

            TotalLength = Controller.StreamingPipeline.Stream_Factory.MostlyFixedLength(DefaultQuality.Protocol) ? -1 : 0;
                   
        }

        /// <summary>
        /// Restores a stream from the keys written by get_SimpleJSON_Object; ResolverName and
        /// DefaultQuality stay unset, and the selected entry is assigned directly, without the
        /// membership check or the event.
        /// </summary>
        public StreamInformation(JObject jobj)
        {
            var jarr_availableQualities = jobj["AvailableQualities"] as JArray;
            AvailableQualities = jarr_availableQualities.Select((token) => { return new QualityEntry(token as JObject); }).ToList();            
            SourceURL = jobj["SourceURL"].ToString();
            StreamName = jobj["StreamName"].ToString();
            SelectedQuality = new QualityEntry(jobj["SelectedQuality"] as JObject);
            TotalLength = Controller.StreamingPipeline.Stream_Factory.MostlyFixedLength(SelectedQuality.Protocol) ? -1 : 0;
        }

        /// <summary>
        /// First tries entries whose lowercased name contains defaultQualityName and takes the last
        /// of them in sort order. If none match and the name parses as an integer such as "720", it
        /// takes the last entry in sort order with Height at most 720 that has both audio and
        /// video. Otherwise it returns the last element of qualities as passed.
        /// </summary>
        public static QualityEntry getDefaultQuality(List<QualityEntry> qualities, string defaultQualityName)
        {
            List<QualityEntry> found = qualities.Where(q => q.ToString().ToLower().Contains(defaultQualityName)).ToList();
            if (found.Count > 0)
            {
                found.Sort();
                return found.Last();
            }
                       
            int height = -1;
            if (int.TryParse(defaultQualityName, out height))
            {                
                found = qualities.Where(q => q.Height <= height && !q.AudioOnly && !q.VideoOnly).ToList();
                if (found.Count == 0)
                    return qualities.Last();
                found.Sort();
                return found.Last();
            }
            return qualities.Last();
        }

        public event Action<QualityEntry> QualityEntryChanged;

        public void setSelectedQuality(QualityEntry quality)
        {
            // Membership is checked with the list's Contains; on success the event fires on every
            // call, even when the same entry is selected again.
            if (!AvailableQualities.Contains(quality))
                throw new QualityNotAvailableException("", false);
            else
            {
                SelectedQuality = quality;

                if (QualityEntryChanged != null)
                    QualityEntryChanged(quality);

            }
        }

        public void setSelectedQualityByIndex(int qualityIndex)
        {
            if (qualityIndex < 0 || qualityIndex > AvailableQualities.Count - 1)
            {

                throw new QualityNotAvailableException("Invalid index (" + qualityIndex + ") for quality entry was given.", false);

            }
            setSelectedQuality(AvailableQualities[qualityIndex]);
        }

        public void setSelectedQualityByName(string qualityName)
        {
            // Matching is exact on ToString and the loop does not stop, so each match is selected
            // in turn and fires the event; an unknown name leaves the selection unchanged and
            // throws nothing.
            foreach (QualityEntry entry in AvailableQualities)
            {
                if (entry.ToString() == qualityName)
                    setSelectedQuality(entry);
            }
        }

        public void setSelectedQualityByApproxName(string qualityName)
        {
            if (String.IsNullOrWhiteSpace(qualityName))
                return;
            // The "best" and "worst" branches do not return, so the substring loop below still
            // runs and selects the last entry whose lowercased name contains qualityName. A null
            // WorstQuality makes setSelectedQuality throw.
            if (qualityName == "best")
            {
                setSelectedQuality(BestQuality);
            }
            if (qualityName == "worst")
            {
                setSelectedQuality(WorstQuality);
            }
            foreach (QualityEntry entry in AvailableQualities)
            {
                if (entry.ToString().ToLower().Contains(qualityName.ToLower()))
                    setSelectedQuality(entry);
            }
            
        }

        public void setResolvername(string resolverName)
        {
            ResolverName = resolverName;
        }

        /// <summary>
        /// Returns a small json object with all ressources, which have already been resolved    
        /// This can be used to offer a quick preview of a certain streaming source
        /// <param name="filterQualities">Only give the most relevant qualities, that is remove redundant video qualities</param>
        /// </summary>
        public JObject get_SimpleJSON_Object(bool filterQualities = true)
        {
            JObject o = new JObject { 
                { "StreamName", StreamName }, 
                { "SourceURL", SourceURL } 
            };
            var qualities = AvailableQualities;
            // Filtering only affects the listed qualities; SelectedQuality is written even if the
            // filter leaves it out.
            if (filterQualities)
                qualities = QualityEntry.FilterQualityEntries_Default(qualities);

            o["AvailableQualities"] = new JArray(qualities.Select(qe => qe.getSimpleJSON()).ToArray());
            o["TotalLength"] = TotalLength;
            o["IsFixedLength"] = IsFixedLength;
            o["SelectedQuality"] = SelectedQuality.getSimpleJSON();
            return o;
        }

        private int totalLengh;

    }
}
