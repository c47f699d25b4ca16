/*
 * Turns the segment descriptions of an MPEG-DASH MPD manifest (SegmentTimeline, SegmentList and
 * SegmentTemplate XML nodes) into ordered lists of MPDSegment entries, each with a URL, an index,
 * a duration in seconds and a start time in timescale units. readSegmentTimeLine expands timeline
 * entries into timed segments. readSegmentList pairs those timings, or timings inherited from a
 * parent, with its SegmentURL children, and puts any initialization segment first.
 * SegmentTemplate.fromNode builds segments from a timeline or from a fixed duration, with the raw
 * template URL. A later getFinishSegments call then fills the $...$ identifiers in each URL and
 * makes it absolute.
 */
using TeltaVo.Model;
using TeltaVo.Plugins.StreamerProvider;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using LansaRio;
using TeltaVo.Controller.StreamingPipeline;

namespace TeltaVo.Plugins.StreamProvider
{
    public partial class MPD_StreamProvider
    {
        public partial class MPDFile
        {
            public partial class MPDSegment : IStreamSegments
            {
                /// <summary>
                /// Used by the parsers below, which set the properties one by one afterwards.
                /// </summary>
                public MPDSegment()
                {
                }
                public MPDSegment(string url, long index, float duration, bool isLast = false, DateTime? recordingTime = null, bool isInitialSegment = false, long time = 0)
                {
                    this.URL = url;
                    this.index = index;
                    this.Duration = duration;
                    this.RecordingTime = recordingTime;
                    this.IsInitialSegment = isInitialSegment;
                    this.IsLast = isLast;
                    this.Time = time;
                }
                /// <summary>
                /// Segments built by readSegmentTimeLine get no URL here, so this returns whatever
                /// URL is assigned later.
                /// </summary>
                public override string ToString()
                {
                    return URL;
                }

                public static List<MPDSegment> readSegmentTimeLine(XmlNode node, long timescale = 1)
                {
                    if (node.Name != "SegmentTimeline")
                        throw new MPD_Parse_Exception("Given invalid node as SegmentTimeline: " + node.Name);

                    List<MPDSegment> segments = new List<MPDSegment>();
                    int index = 0;
                    // A timescale of 1 counts as not given, so the timescale attribute is then
                    // looked up through getParentAttributeValue; an explicit argument of 1 also
                    // triggers this lookup.
                    if (timescale == 1)
                    {
                        string timescaleValue = getParentAttributeValue(node, "timescale");
                        if (!string.IsNullOrEmpty(timescaleValue))
                            timescale = long.Parse(timescaleValue);
                    }

                    long time = 0;
                    foreach (XmlNode sNode in node.ChildNodes)
                    {
                        if (sNode.Name.ToLower() == "s")
                        {
                            // A t attribute resets the running time; without one, the entry starts
                            // where the previous one ended.
                            if (sNode.Attributes["t"] != null)
                                time = long.Parse(sNode.Attributes["t"].Value);
                            long duration = 0;
                            if (sNode.Attributes["d"] != null)
                                duration = long.Parse(sNode.Attributes["d"].Value);
                            long repeat = 0;
                            if (sNode.Attributes["r"] != null)
                                repeat = long.Parse(sNode.Attributes["r"].Value);

                            MPDSegment seg = new MPDSegment();
                            seg.index = index++;
                            // Duration is converted to seconds, but Time stays in timescale units;
                            // with timescale 1000 and d=2000, Duration is 2.0 and Time advances by
                            // 2000.
                            seg.Duration = (float)((double)duration / (double)timescale);
                            seg.Time = time;
                            time += duration;
                            segments.Add(seg);

                            // r counts extra copies, so an entry yields 1+r segments. For example,
                            // t=0 d=2000 r=2 gives Times 0, 2000 and 4000. A zero or negative r
                            // adds none.
                            for (int i = 0; i < repeat; i++)
                            {
                                MPDSegment repeatedSeg = new MPDSegment();
                                repeatedSeg.index = index++;
                                repeatedSeg.Duration = seg.Duration;
                                repeatedSeg.Time = time;
                                time += duration;
                                segments.Add(repeatedSeg);
                            }
                        }
                    }
                    return segments;
                }

                public static List<MPDSegment> readSegmentList(XmlNode node, long startIndex = 0)
                {
                    if (node.Name != "SegmentList")
                        throw new MPD_Parse_Exception("Invalid node given as SegmentList: " + node.Name);

                    long timescale = 1;
                    long duration = 0;
                    // A startNumber attribute overrides the startIndex argument; a missing
                    // duration leaves the segment duration at 0.
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        string key = attr.Name;
                        string value = attr.Value;
                        switch (key.ToLower())
                        {
                            case "duration":
                                duration = long.Parse(value);
                                break;
                            case "timescale":
                                timescale = int.Parse(value);
                                break;
                            case "startnumber":
                                startIndex = XmlConvert.ToInt64(value);
                                break;
                        }
                    }

                    // An inherited initialization segment is taken out so it can go first in the
                    // result. The inherited entries are used for timing only when their first
                    // media segment has no URL, which is what timeline-only entries look like.
                    List<MPDSegment> parentSegments = getParentSegmentList(node);
                    bool useParentSegments = false;
                    MPDSegment initialSegment = null;
                    if (parentSegments == null)
                    {
                        parentSegments = new List<MPDSegment>();
                    }
                    else if (parentSegments.Count > 0)
                    {
                        if (parentSegments[0].IsInitialSegment)
                        {
                            initialSegment = parentSegments[0];
                            parentSegments.Remove(initialSegment);
                        }
                        MPDSegment firstSegment = null;
                        for (int i = 0; i < parentSegments.Count; i++)
                        {
                            if (!parentSegments[i].IsInitialSegment)
                            {
                                firstSegment = parentSegments[i];
                                break;
                            }
                        }
                        if (firstSegment != null)
                            useParentSegments = firstSegment.URL == null;
                    }

                    // A timeline gives the durations; its SegmentURL children give the URLs.
                    if (node["SegmentTimeline"] != null && node["SegmentURL"] == null)
                        return readSegmentTimeLine(node["SegmentTimeline"]);
                    // A timeline here replaces any inherited timing.
                    if (node["SegmentTimeline"] != null)
                    {
                        parentSegments = readSegmentTimeLine(node["SegmentTimeline"]);
                        useParentSegments = true;
                    }

                    // For example, duration=4000 and timescale=1000 give 4.0 seconds for every
                    // SegmentURL segment.
                    float segmentDuration = (float)((double)duration / (double)timescale);
                    string baseUrl = getCompleteBaseUrl(node);
                    long index = startIndex;
                    List<MPDSegment> segments = new List<MPDSegment>();
                    // An Initialization child replaces any inherited initialization segment.
                    // SegmentURL children are numbered from startIndex: with startNumber=5, three
                    // URLs get indexes 5, 6 and 7. Other children return null and are skipped.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        MPDSegment seg = getSegmentFromNode(childNode, baseUrl, segmentDuration);
                        if (seg == null)
                            continue;

                        if (seg.IsInitialSegment)
                        {
                            initialSegment = seg;
                        }
                        else
                        {
                            seg.index = index++;
                            segments.Add(seg);
                        }
                    }

                    List<MPDSegment> result = new List<MPDSegment>();
                    if (initialSegment != null)
                        result.Add(initialSegment);

                    // Timing entries and URL segments are paired by position, so there must be at
                    // least as many SegmentURL children as timing entries. URLs beyond the last
                    // timing entry are not included.
                    if (useParentSegments)
                    {
                        for (int i = 0; i < parentSegments.Count; i++)
                        {
                            // The timed entry keeps its own Duration and Time and takes only its
                            // index and URL from the SegmentURL list.
                            parentSegments[i].index = segments[i].index;
                            parentSegments[i].URL = segments[i].URL;
                            result.Add(parentSegments[i]);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < segments.Count; i++)
                            result.Add(segments[i]);
                    }
                    return result;
                }

                /// <summary>
                /// Builds one segment from an Initialization or SegmentURL child. The attribute is
                /// appended to baseUrl and then resolved through getAbsoluteUri against the node.
                /// </summary>
                public static MPDSegment getSegmentFromNode(XmlNode n, string baseUrl, float segmentDurationSeconds)
                {
                    string url = baseUrl;
                    MPDSegment seg = new MPDSegment();
                    if (n.Name.ToLower() == "initialization")
                    {
                        url += n.Attributes["sourceURL"].Value;
                        url = getAbsoluteUri(url, n);
                        seg.Duration = 0;
                        // Index -1 and duration 0 mark the initialization segment, which is not
                        // part of the numbered media sequence.
                        seg.index = -1;
                        seg.IsInitialSegment = true;
                        seg.URL = url;
                        return seg;
                    }
                    if (n.Name.ToLower() == "segmenturl")
                    {
                        XmlAttribute mediaAttr = n.Attributes["media"];
                        if (mediaAttr == null)
                            throw new MPD_Parse_Exception("missing url in segmenturl node: " + n.InnerXml);
                        url += mediaAttr.Value;
                        seg.Duration = segmentDurationSeconds;
                        seg.URL = getAbsoluteUri(url, n);
                        return seg;
                    }
                    // Any other child, such as SegmentTimeline or whitespace text, yields no
                    // segment.
                    return null;
                }

                public partial class SegmentTemplate
                {
                    /// <summary>
                    /// Fills the DASH template identifiers. For example,
                    /// "seg_$RepresentationID$_$Number$.m4s" with id "v1" and number 7 becomes
                    /// "seg_v1_7.m4s". With a null bandwidth, $Bandwidth$ stays in the text.
                    /// </summary>
                    public static string getSegmentURL(long segmentNumber, long segmentTime, string representationId, string bandwidth, string url = "")
                    {
                        if (bandwidth != null)
                            url = url.Replace("$Bandwidth$", bandwidth);
                        url = url.Replace("$RepresentationID$", representationId);
                        url = url.Replace("$Time$", segmentTime.ToString());
                        url = url.Replace("$Number$", segmentNumber.ToString());

                        // The padded form is not touched by the plain $Number$ replacement above.
                        // "$Number%05d$" with number 7 becomes "00007". If the width text is not
                        // an integer, the placeholder is left as is.
                        if (url.Contains("$Number%0"))
                        {
                            string digitAmout = LansaRio.Common.getTextBeween(url, "$Number%0", "d$");
                            string digitAmoutPattern = "$Number%0" + digitAmout + "d$";
                            int digits = 0;
                            if (int.TryParse(digitAmout, out digits))
                            {
                                string numbersText = segmentNumber.ToString("D" + digits);
                                url = url.Replace(digitAmoutPattern, numbersText);
                            }
                        }
                        return url;
                    }

                    /// <summary>
                    /// Rewrites the URL of every segment in place and returns the same list. Each
                    /// URL is baseUrl plus the stored template, filled with the running number and
                    /// the segment's Time, then made absolute against node. Media segments get
                    /// indexes from 0 and numbers from StartNumber.
                    /// </summary>
                    public List<MPDSegment> getFinishSegments(String representationId, string baseUrl, XmlNode node)
                    {
                        string bandWith = node.Attributes["bandwidth"] == null ? null : node.Attributes["bandwidth"].Value;
                        long startIndex = 0;
                        long segmentNumber = this.StartNumber;

                        foreach (MPDSegment seg in this.Segments)
                        {
                            seg.URL = SegmentTemplate.getSegmentURL(segmentNumber, seg.Time, representationId, bandWith, baseUrl + seg.URL);
                            seg.URL = MPDFile.getAbsoluteUri(seg.URL, node);
                            // The initialization segment gets its URL filled with the current
                            // number but uses up no number or index.
                            if (seg.IsInitialSegment)
                                continue;

                            seg.index = startIndex++;

                            segmentNumber++;
                        }
                        return this.Segments;
                    }
                    /// <summary>
                    /// A timescale of 1 makes readSegmentTimeLine look up the parent's timescale
                    /// attribute.
                    /// </summary>
                    public SegmentTemplate()
                    {
                        this.Timescale = 1;
                    }

                    /// <summary>
                    /// Reads the template attributes, then builds segments either from a
                    /// SegmentTimeline or from the segment and overall durations. The URLs stay raw
                    /// templates until getFinishSegments fills them.
                    /// </summary>
                    public static SegmentTemplate fromNode(XmlNode node)
                    {
                        SegmentTemplate template = new SegmentTemplate();
                        template.Segments = new List<MPDSegment>();
                        foreach (XmlAttribute attr in node.Attributes)
                        {
                            string key = attr.Name;
                            string value = attr.Value;

                            switch (key.ToLower())
                            {
                                case "timescale":
                                    template.Timescale = int.Parse(value);
                                    break;
                                case "duration":
                                    template.SegmentDuration = long.Parse(value);
                                    break;
                                case "media":
                                    template.LinkTemplate = value;
                                    break;
                                case "startnumber":
                                    template.StartNumber = int.Parse(value);
                                    break;
                                case "initialization":
                                    template.LinkInitial = value;
                                    // Added during the attribute loop, so the initialization
                                    // segment precedes all media segments added below.
                                    template.Segments.Add(new MPDSegment(value, -1, 0, false, null, true));
                                    break;
                            }
                        }
                        if (node["SegmentTimeline"] != null)
                        {
                            var timelineSegments = readSegmentTimeLine(node["SegmentTimeline"], template.Timescale);
                            foreach (var seg in timelineSegments)
                            {
                                // Each timeline segment carries the media template as its URL;
                                // getFinishSegments fills in its number and Time later.
                                seg.URL = template.LinkTemplate;
                            }

                            template.Segments.AddRange(timelineSegments);

                            // Durations are in seconds, so three 2.0 s segments give 6000 ms; the
                            // initialization segment adds 0.
                            template.OverallDurationMS = (int)template.Segments.Sum(seg => seg.Duration * 1000);
                        }
                        else
                        {
                            double segmentSeconds = getSegmentDuration(node);
                            // getSegmentDuration returns seconds, so SegmentDuration is
                            // overwritten in rounded-up milliseconds, replacing any timescale-unit
                            // value read from the duration attribute.
                            template.SegmentDuration = (long)Math.Ceiling(getSegmentDuration(node) * 1000);

                            TimeSpan? durationSpan = getOverallDuration(node);

                            if (durationSpan != null)
                            {
                                template.OverallDurationMS = (long)Math.Ceiling(durationSpan.Value.TotalMilliseconds);
                            }

                            double durationMS = segmentSeconds * 1000;

                            // The count is truncated, so a trailing partial segment is dropped.
                            // For example, 61000 ms of content with 4000 ms segments gives 15
                            // segments. A zero segment duration gives none.
                            long count = durationMS > 0 ? (long)((double)template.OverallDurationMS / durationMS) : 0;
                            for (long i = template.StartNumber; i < count + template.StartNumber; i++)
                            {
                                // Indexes run from StartNumber here; getFinishSegments renumbers
                                // them from 0. Time stays 0, so $Time$ expands to 0 for these
                                // segments.
                                MPDSegment segment = new MPDSegment(template.LinkTemplate, i, (float)durationMS / 1000);
                                template.Segments.Add(segment);
                            }
                        }


                        return template;
                    }
                }
            }
        }
    }
}
