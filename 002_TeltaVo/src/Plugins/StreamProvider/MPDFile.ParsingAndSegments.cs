/*
 * Parses MPD manifest XML into an MPDFile and answers segment queries about one representation
 * chosen by an MPD_File_Path. FromString reads the MPD root attributes, adds an origin-URL element
 * to the document, and then builds each Period. The static helpers climb the XML tree from a node
 * to inherit attributes, base URLs, segment lists and templates from enclosing elements. After
 * parsing, the query methods resolve a path to a representation's segment list. FixIndices
 * renumbers those segment objects in place, so later queries see the new indices.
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
        public partial class MPDFile : IEquatable<Object>
        {

            /// <summary>
            /// Returns the mediaPresentationDuration of the node or of its nearest ancestor that
            /// has one, parsed as an xs:duration. For example, "PT1M30S" gives 90 seconds. Returns
            /// null if no enclosing element carries the attribute.
            /// </summary>
            public static TimeSpan? getOverallDuration(XmlNode node)
            {
                XmlNode n = node;
                do
                {
                    if (n.Attributes != null && n.Attributes["mediaPresentationDuration"] != null)
                    {
                        return XmlConvert.ToTimeSpan(n.Attributes["mediaPresentationDuration"].Value);
                    }
                    n = n.ParentNode;
                } while (n != null);
                return null;
            }
            /// <summary>
            /// Converts a duration in timescale units to seconds, taking each value from the node
            /// or its nearest ancestor. For example, duration 90000 at timescale 45000 gives 2.0. A
            /// missing timescale counts as 1, and a missing or unparsable duration leaves 0.
            /// </summary>
            public static double getSegmentDuration(XmlNode node)
            {
                uint timescale = 1;
                uint duration = 0;
                var timescaleValue = getParentAttributeValue(node, "timescale");
                if (timescaleValue != null)
                    timescale = uint.Parse(timescaleValue);

                var durationValue = getParentAttributeValue(node, "duration");
                if (durationValue != null)
                    uint.TryParse(durationValue, out duration);


                return (double)duration / (double)timescale;
            }
            /// <summary>
            /// Keeps overwriting the result while climbing, so the outermost origin-URL element
            /// wins. FromString appends that element under MPD, which makes it reachable from any
            /// node in the document. Returns an empty string when no such element exists.
            /// </summary>
            public static string getFileURL(XmlNode node)
            {
                XmlNode n = node;
                string url = "";
                do
                {
                    if (n[FILE_ORIGIN_URL] != null)
                    {
                        url = n[FILE_ORIGIN_URL].InnerText;
                    }
                    n = n.ParentNode;
                } while (n != null);
                return url;
            }
            public static string getCompleteBaseUrl(XmlNode node)
            {
                XmlNode n = node;
                string url = "";
                do
                {
                    if (n["BaseURL"] != null)
                    {
                        url = n["BaseURL"].InnerText + url;
                    }
                    n = n.ParentNode;
                } while (n != null);
                return url;
            }
            public static List<MPDSegment> getParentSegmentList(XmlNode node)
            {
                XmlNode n = node.ParentNode;
                while ((n = n.ParentNode) != null)
                {
                    if (n["SegmentList"] != null)
                        return MPDSegment.readSegmentList(n["SegmentList"]);
                }
                return null;
            }
            public static string getAbsoluteUri(string uri, XmlNode node)
            {
                if (uri.StartsWith("http") || uri.StartsWith("www"))
                {
                    return uri;
                }

                string fileOriginUrl = getFileURL(node);
                string absoluteUrl = fileOriginUrl.Substring(0, fileOriginUrl.LastIndexOf('/') + 1);

                // A leading "./" or "/" is dropped so the uri is appended to the origin directory.
                // A single leading "../" moves that directory up one level.
                if (uri.StartsWith("./")) uri = uri.Remove(0, 2);

                if (uri.StartsWith("../"))
                {
                    uri = uri.Remove(0, 3);
                    if (absoluteUrl.EndsWith("/")) absoluteUrl = absoluteUrl.Substring(0, absoluteUrl.Length - 1);
                    absoluteUrl = absoluteUrl.Substring(0, absoluteUrl.LastIndexOf("/"));
                }
                if (uri.StartsWith("/")) uri = uri.Remove(0, 1);
                // With an empty origin URL, absoluteUrl is empty at this point, and the result
                // becomes "/" followed by uri.
                if (!absoluteUrl.EndsWith("/")) absoluteUrl += "/";

                return absoluteUrl + uri;
            }
            /// <summary>
            /// Starts at the parent rather than the node and returns the template of the nearest
            /// enclosing element. An AdaptationSet template therefore takes precedence over a
            /// Period one. Returns null if no ancestor has a template.
            /// </summary>
            public static MPDSegment.SegmentTemplate getParentSegmentTemplate(XmlNode node)
            {
                XmlNode n = node;
                while ((n = n.ParentNode) != null)
                {
                    if (n["SegmentTemplate"] != null)
                        return MPDSegment.SegmentTemplate.fromNode(n["SegmentTemplate"]);
                }
                return null;
            }
            /// <summary>
            /// Attribute inheritance: the node's own attribute wins, otherwise the nearest
            /// ancestor's value is used. Names are matched case-sensitively, unlike the ToLower
            /// switches used in the parsers.
            /// </summary>
            public static string getParentAttributeValue(XmlNode node, string name)
            {
                XmlNode n = node;
                do
                {
                    if (n.Attributes != null && n.Attributes[name] != null)
                        return n.Attributes[name].Value;
                    n = n.ParentNode;
                } while (n != null);
                return null;
            }

            public DateTime PlaylistStartDateTime { get { return this.playlistStartDateTime; } private set { this.playlistStartDateTime = value; } }



            public MPDFile()
            {
                this.Periods = new List<Period>();
                this.AdditionalAttributes = new Dictionary<string, string>();
            }
            /// <summary>
            /// Parses manifest text. LoadXml throws XmlException on malformed input, and a root
            /// element not named exactly MPD raises MPD_Parse_Exception. fileoriginUrl is the
            /// address the manifest came from and is used to resolve relative segment URLs.
            /// </summary>
            public static MPDFile FromString(string content, string fileoriginUrl = "")
            {
                MPDFile file = new MPDFile();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(content);
                XmlElement mpdNode = doc["MPD"];
                if (mpdNode == null)
                    throw new MPD_Parse_Exception("No mpd node in given content");

                // Stored as an element inside the document so that static helpers given only an
                // XmlNode can find it by climbing to the root. It must be added before periods are
                // parsed, because segment URL resolution happens during Period.FromNode.
                XmlElement fileOriginUrlNode = doc.CreateElement(FILE_ORIGIN_URL);
                fileOriginUrlNode.InnerText = fileoriginUrl;
                doc["MPD"].AppendChild(fileOriginUrlNode);

                foreach (XmlAttribute attr in mpdNode.Attributes)
                {
                    string key = attr.Name;
                    string value = attr.Value;

                    // Attribute names are matched case-insensitively. Any unrecognised attribute
                    // is kept in AdditionalAttributes under its original spelling.
                    switch (key.ToLower())
                    {
                        case "minbuffertime":
                            file.MinBufferTime = XmlConvert.ToTimeSpan(value);
                            break;
                        case "type":
                            switch (value.ToLower())
                            {
                                case "static":
                                    file.MPDType = MPDFile.FileType.staticType;
                                    // A static presentation is marked as the last version.
                                    // LiveWithoutIndices reads this flag and returns false for
                                    // such a file.
                                    file.isLast = true;
                                    break;
                                case "dynamic":
                                    file.MPDType = MPDFile.FileType.dynamicType;
                                    break;
                                default:
                                    throw new MPD_Parse_Exception("The MPD type '" + value + "' is unknown.");
                            }
                            break;
                        case "duration":
                        case "mediapresentationduration":
                            // Both spellings set Duration; if both appear, the later attribute
                            // wins.
                            file.Duration = XmlConvert.ToTimeSpan(value);
                            break;

                        case "minimumupdateperiod":
                            file.MinimumUpdatePeriod = XmlConvert.ToTimeSpan(value);
                            break;
                        default:
                            file.AdditionalAttributes.Add(key, value);
                            break;
                    }
                }
                if (mpdNode["ProgramInformation"] != null && mpdNode["ProgramInformation"]["Title"] != null)
                    file.Title = mpdNode["ProgramInformation"]["Title"].InnerText;

                List<Period> periods = new List<Period>();
                // Attributes were read first, so Duration is known here and becomes each period's
                // default length in milliseconds. For example, PT2M gives 120000. Without it,
                // periods default to 0 unless they carry their own duration attribute.
                foreach (XmlNode node in mpdNode.ChildNodes)
                {
                    if (node.Name.ToLower() == "period")
                    {
                        long dur = file.Duration.HasValue ? (long)file.Duration.Value.TotalMilliseconds : 0;
                        periods.Add(Period.FromNode(node, dur));
                    }
                }

                // A manifest without any Period element is rejected.
                if (periods.Count <= 0)
                    throw new MPD_Parse_Exception("No periods in given mpd file");

                file.Periods = periods;

                return file;
            }


            /// <summary>
            /// Collects the durations of media segments only, in list order. Initial segments are
            /// left out, so the count matches getSegmentCount with includeInitial false.
            /// </summary>
            public List<float> getSegmentDurations(MPD_File_Path path)
            {
                List<float> segList = new List<float>();
                foreach (var seg in getAllSegments(path))
                {
                    if (!seg.IsInitialSegment)
                        segList.Add(seg.Duration);
                }
                return segList;
            }

            /// <summary>
            /// Indices are used directly, so a path from another file, or one that no longer fits,
            /// throws ArgumentOutOfRangeException.
            /// </summary>
            public Period.AdaptionSet.Representation getRepresentation(MPD_File_Path mpdPath)
            {
                return Periods[mpdPath.PeriodIndex].AdaptionSets[mpdPath.AdaptionSetIndex].Representations[mpdPath.RepresentationIndex];
            }

            public List<MPDSegment> getAllSegments(MPD_File_Path mpdPath)
            {
                return this.getRepresentation(mpdPath).Segments;
            }
            /// <summary>
            /// Example: an initial segment plus 10 media segments counts as 10, or 11 with
            /// includeInitial true.
            /// </summary>
            public int getSegmentCount(MPD_File_Path mpdPath, bool includeInitial = false)
            {
                var segs = getRepresentation(mpdPath).Segments;
                int count = segs.Count;
                if (!includeInitial)
                {
                    foreach (var seg in segs)
                    {
                        if (seg.IsInitialSegment)
                            count--;

                    }
                }
                return count;
            }
            /// <summary>
            /// Collects segments from the end until their durations exceed seconds, keeping the
            /// segment that crosses the limit. Example: with durations init,2,2,2,2 and seconds 5,
            /// it takes the last three (5-6 = -1) and then puts the initial segment in front,
            /// giving four. With seconds 4, reaching exactly 0 does not stop the loop, so three
            /// media segments are still taken.
            /// </summary>
            public List<MPDSegment> getSegmentsOfLastXSeconds(double seconds, MPD_File_Path mpdPath)
            {
                List<MPDSegment> returnSegs = new List<MPDSegment>();
                List<MPDSegment> segments = this.getAllSegments(mpdPath);

                for (int i = segments.Count - 1; i > -1; i--)
                {
                    MPDSegment seg = segments[i];
                    seconds -= seg.Duration;
                    returnSegs.Add(seg);
                    if (seconds < 0)
                        break;
                }
                returnSegs.Reverse();

                // The list's initial segment is put first whenever the backward walk stopped
                // before reaching it. An empty segment list yields an empty result.
                if (returnSegs.Count > 0 && !returnSegs.First().IsInitialSegment && segments.First().IsInitialSegment)
                    returnSegs.Insert(0, segments.First());

                return returnSegs;
            }
            /// <summary>
            /// Returns true only for a non-static file with at least two segments whose first media
            /// segment has index 0. For example, [init, segment with index 0, ...] returns true. A
            /// leading initial segment is skipped by checking the second entry instead.
            /// </summary>
            public bool LiveWithoutIndices(MPD_File_Path mpdPath)
            {
                if (isLast)
                    return false;

                var segments = getAllSegments(mpdPath);
                if (segments.Count <= 1)
                    return false;

                var seg = segments[0];
                if (seg.IsInitialSegment)
                    seg = segments[1];

                return seg.index == 0;


            }
            /// <summary>
            /// Renumbers the representation's segments in place, consecutively from startIndex, and
            /// never renumbers segments with a negative index. When startIndexUrl is given,
            /// segments are skipped until one whose URL equals it. That segment and every later one
            /// with a non-negative index are then numbered. If no URL matches, nothing changes.
            /// </summary>
            public void FixIndices(MPD_File_Path mpdPath, long startIndex, string startIndexUrl = null)
            {
                List<MPDSegment> segments = this.getAllSegments(mpdPath);
                int firstSegmentAfterStartindex = 0;
                // Holds the one-based position of the current segment, counted before any skip.
                // firstSegmentAfterStartindex therefore records the position of the first
                // renumbered segment.
                int firstSegmentI = 0;
                foreach (MPDSegment seg in segments)
                {
                    firstSegmentI++;
                    if (seg.index < 0)
                        continue;

                    if (startIndexUrl != null)
                    {
                        if (startIndexUrl != seg.URL)
                            continue;

                        // Cleared after the match so every following segment is numbered without
                        // comparing URLs.
                        startIndexUrl = null;
                    }
                    if (firstSegmentAfterStartindex <= 0)
                        firstSegmentAfterStartindex = firstSegmentI;
                    seg.index = startIndex++;
                }

                if (firstSegmentAfterStartindex > 0)
                {
                    var seg = segments[firstSegmentAfterStartindex - 1];
                    if (!seg.IsInitialSegment)
                        segments[firstSegmentAfterStartindex - 1].index = segments[firstSegmentAfterStartindex - 1].index - 1;
                }

            }

        }
    }
}
