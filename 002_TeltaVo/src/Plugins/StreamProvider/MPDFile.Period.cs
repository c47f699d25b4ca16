/*
 * Builds the period, adaptation-set and representation tree of an MPD from its XML elements. Each
 * level's fromNode reads its own attributes, then descends into child elements matched by
 * case-insensitive name. A period-level SegmentList startNumber is passed down as the first index
 * for representation segment lists. Each representation takes its segments, in order of
 * preference, from its own SegmentList, its own SegmentTemplate, the nearest ancestor's
 * SegmentTemplate, or a single segment covering the whole media at the resolved base URL. Parsing
 * fails when an adaptation set has no representations or a period has no adaptation sets.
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
            public partial class Period
            {
                public partial class AdaptionSet
                {
                    public partial class Representation
                    {
                        /// <summary>
                        /// Attribute names are matched case-insensitively, and unlisted ones are
                        /// ignored. Numeric attributes use int.Parse, so a non-integer value such
                        /// as a fractional bandwidth throws FormatException.
                        /// </summary>
                        public static Representation fromNode(XmlNode node, List<MPDSegment> predefinedSegmentList = null, long startIndex = 0)
                        {
                            Representation rep = new Representation();
                            foreach (XmlAttribute attr in node.Attributes)
                            {
                                string key = attr.Name;
                                string value = attr.Value;
                                switch (key.ToLower())
                                {
                                    case "id":
                                        rep.Id = value;
                                        break;
                                    case "width":
                                        rep.width = int.Parse(value);
                                        break;
                                    case "height":
                                        rep.height = int.Parse(value);
                                        break;
                                    case "bandwidth":
                                        rep.Bandwidth = int.Parse(value);
                                        break;
                                    case "audiosamplingrate":
                                        rep.AudioSamplingRate = int.Parse(value);
                                        break;
                                    case "framerate":
                                        // A fractional rate uses integer division: "30000/1001"
                                        // gives 29 and "25/1" gives 25.
                                        if (value.Contains("/"))
                                        {
                                            string[] rate = value.Split("/".ToArray());
                                            rep.Framerate = int.Parse(rate[0]) / int.Parse(rate[1]);
                                        }
                                        else
                                            rep.Framerate = int.Parse(value);
                                        break;
                                    case "codecs":
                                        rep.Codecs = value;
                                        break;
                                }
                            }
                            // Taken from the representation itself or its nearest ancestor, so an
                            // AdaptationSet mimeType applies when the representation has none. The
                            // value is null if no level sets it.
                            rep.MimeType = getParentAttributeValue(node, "mimeType");
                            if (node["SegmentList"] != null)
                            {
                                // startIndex is the period-level startNumber and gives the first
                                // index for this list.
                                rep.Segments = MPDSegment.readSegmentList(node["SegmentList"], startIndex);
                            }
                            else if (node["SegmentTemplate"] != null)
                            {
                                // The template expands into concrete segments using the
                                // representation id and the BaseURL chain from the root down to
                                // this representation.
                                string baseUrl = getCompleteBaseUrl(node);
                                rep.Segments = MPDSegment.SegmentTemplate.fromNode(node["SegmentTemplate"]).getFinishSegments(rep.Id, baseUrl, node);
                            }
                            else
                            {
                                // Searches from the parent upwards, so the closest enclosing
                                // template is used.
                                MPDSegment.SegmentTemplate parentTemplate = getParentSegmentTemplate(node);
                                if (parentTemplate == null)
                                {
                                    // No segment description exists at any level, so the
                                    // representation is treated as one resource at its BaseURL,
                                    // resolved against the origin URL, forming a single segment.
                                    string baseUrl = getCompleteBaseUrl(node);
                                    baseUrl = getAbsoluteUri(baseUrl, node);
                                    float duration = 0;

                                    // The segment's length is the presentation duration in
                                    // seconds, or 0 when no enclosing element has
                                    // mediaPresentationDuration. For example, PT10M gives 600.
                                    TimeSpan? durationSpan = getOverallDuration(node);

                                    if (durationSpan != null)
                                    {
                                        duration = (float)durationSpan.Value.TotalSeconds;
                                    }
                                    rep.Segments = new List<MPDSegment>() { new MPDSegment(baseUrl, 0, duration, true) };
                                }
                                else
                                {
                                    string baseUrl = getCompleteBaseUrl(node);
                                    rep.Segments = parentTemplate.getFinishSegments(rep.Id, baseUrl, node);
                                }
                            }
                            return rep;
                        }
                        public override string ToString()
                        {
                            return "id: '" + Id + "'";
                        }
                        /// <summary>
                        /// These defaults keep Id, Codecs and Segments non-null when the XML lacks
                        /// the corresponding data.
                        /// </summary>
                        public Representation()
                        {
                            this.Id = "";
                            this.Codecs = "";
                            this.MimeType = "";
                            this.Segments = new List<MPDSegment>();
                        }
                    }
                    /// <summary>
                    /// Reads id, mimeType and subsegmentAlignment case-insensitively. bool.Parse
                    /// accepts only true or false in any casing, so a value of "1" throws
                    /// FormatException.
                    /// </summary>
                    public static AdaptionSet fromNode(XmlNode node, long startIndex = 0)
                    {
                        AdaptionSet a = new AdaptionSet();
                        foreach (XmlAttribute attr in node.Attributes)
                        {
                            string key = attr.Name;
                            string value = attr.Value;
                            switch (key.ToLower())
                            {
                                case "id":
                                    a.Id = value;
                                    break;
                                case "mimetype":

                                    a.MimeType = value;
                                    break;
                                case "subsegmentalignment":
                                    a.SubsegmentAlignment = bool.Parse(value);
                                    break;
                            }
                        }
                        // Only the first Role child is read, and only its value attribute; Role
                        // stays empty otherwise.
                        if (node["Role"] != null)
                        {
                            XmlAttribute valueA = node["Role"].Attributes["value"];
                            if (valueA != null)
                                a.Role = valueA.Value;
                        }

                        // Replaces the list set by the constructor. Children named representation
                        // in any casing are parsed in document order, which fixes their indices
                        // for MPD_File_Path.
                        a.Representations = new List<Representation>();
                        foreach (XmlNode repNode in node.ChildNodes)
                        {
                            if (repNode.Name.ToLower() == "representation")
                            {
                                a.Representations.Add(Representation.fromNode(repNode, null, startIndex));
                            }
                        }
                        // An adaptation set must offer at least one representation.
                        if (a.Representations.Count <= 0)
                            throw new MPD_Parse_Exception("No representations in adaptionset!");
                        return a;
                    }

                    public AdaptionSet()
                    {
                        this.Id = "";
                        this.Role = "";
                        this.MimeType = "";
                        this.Representations = new List<Representation>();
                    }
                }

                /// <summary>
                /// durationMS is the presentation-wide default from the MPD. A duration attribute
                /// on the period overrides it; for example, PT30S gives 30000.
                /// </summary>
                public static Period FromNode(XmlNode node, long durationMS = 0)
                {
                    Period p = new Period();
                    p.StartIndex = 0;
                    p.DurationMS = durationMS;

                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        string key = attr.Name;
                        string value = attr.Value;
                        switch (key.ToLower())
                        {
                            case "duration":
                                p.DurationMS = (long)XmlConvert.ToTimeSpan(value).TotalMilliseconds;
                                break;

                        }
                    }
                    p.AdaptionSets = new List<AdaptionSet>();
                    // Children are visited in document order, so a SegmentList startNumber only
                    // affects adaptation sets that come after it. An unparsable startNumber leaves
                    // the previous value.
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        if (subNode.Name.ToLower() == "segmentlist")
                        {
                            foreach (XmlAttribute attr in subNode.Attributes)
                            {
                                if (attr.Name.ToLower() == "startnumber")
                                {
                                    long startNumber = 0;
                                    if (long.TryParse(attr.Value, out startNumber))
                                        p.StartIndex = startNumber;
                                }
                            }
                        }
                        if (subNode.Name.ToLower() == "adaptationset")
                        {
                            p.AdaptionSets.Add(AdaptionSet.fromNode(subNode, p.StartIndex));
                        }
                    }
                    // This throws a plain Exception rather than MPD_Parse_Exception, so catch
                    // clauses for MPD_Parse_Exception alone do not handle it.
                    if (p.AdaptionSets.Count <= 0)
                        throw new Exception("No ApdationSets are present");
                    return p;
                }

                public Period()
                {
                    this.AdaptionSets = new List<AdaptionSet>();
                }
            }
        }
    }
}
