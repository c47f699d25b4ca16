/*
 * Identifies one representation inside a parsed MPDFile by three zero-based indices: the period,
 * the adaptation set within it, and the representation within that. A path is found by scanning
 * the file's tree with a predicate, or it is parsed from the comma-separated text that ToString
 * produces. This lets a path be stored as a string and restored later. Equals and GetHashCode use
 * the same three indices, so paths work as dictionary keys.
 */
using TeltaVo.Model;
using TeltaVo.Plugins.StreamerProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using LansaRio;
using TeltaVo.Controller.StreamingPipeline;

namespace TeltaVo.Plugins.StreamProvider
{
    public partial class MPD_StreamProvider
    {
        public partial class MPDFile
        {
            public partial class MPD_File_Path
            {
                public MPD_File_Path(int periodIndex, int adaptionSetIndex, int representationIndex)
                {
                    this.PeriodIndex = periodIndex;
                    this.AdaptionSetIndex = adaptionSetIndex;
                    this.RepresentationIndex = representationIndex;
                }

                /// <summary>
                /// Matches by reference, because List equality here is identity. Only the
                /// representation whose Segments is this exact list instance is found, not one
                /// whose list has equal contents.
                /// </summary>
                public static MPD_File_Path fromFileAndList(MPDFile file, List<MPDSegment> segmentList)
                {
                    return MPD_File_Path.fromPredicate(file, rep => rep.Segments == segmentList);
                }
                /// <summary>
                /// Searches periods, then adaptation sets, then representations, each in list
                /// order, and returns the first match. For example, (1,0,2) is found before
                /// (1,1,0). Returns null when nothing matches or the file has no periods.
                /// </summary>
                public static MPD_File_Path fromPredicate(MPDFile file, Predicate<Period.AdaptionSet.Representation> predicate)
                {
                    for (int i = 0; i < file.Periods.Count; i++)
                    {
                        Period p = file.Periods[i];
                        for (int j = 0; j < p.AdaptionSets.Count; j++)
                        {
                            Period.AdaptionSet adaptionSet = p.AdaptionSets[j];
                            for (int k = 0; k < adaptionSet.Representations.Count; k++)
                            {
                                Period.AdaptionSet.Representation rep = adaptionSet.Representations[k];
                                if (predicate(rep))
                                    return new MPD_File_Path(i, j, k);
                            }
                        }
                    }
                    return null;
                }
                /// <summary>
                /// Parses text shaped like ToString output: "0,1,2" gives period 0, adaptation set
                /// 1 and representation 2. Items after the third are ignored. Any failure, such as
                /// null text, fewer than three items or a non-number, surfaces as
                /// MPD_Parse_Exception.
                /// </summary>
                public static MPD_File_Path fromString(string text)
                {
                    try
                    {
                        var items = text.Split(",".ToArray());
                        int periodIndex = int.Parse(items[0]);
                        int adaptionSetindex = int.Parse(items[1]);
                        int representationindex = int.Parse(items[2]);
                        return new MPD_File_Path(periodIndex, adaptionSetindex, representationindex);
                    }
                    catch (Exception)
                    {
                        throw new MPD_Parse_Exception("given text '" + text + "'is not a valid path");
                    }


                }

                public override bool Equals(object obj)
                {
                    if (obj is MPD_File_Path)
                    {
                        MPD_File_Path compare = obj as MPD_File_Path;
                        return this.RepresentationIndex == compare.RepresentationIndex
                             && this.PeriodIndex == compare.PeriodIndex
                             && this.AdaptionSetIndex == compare.AdaptionSetIndex;
                    }
                    return false;
                }
                public override string ToString()
                {
                    return PeriodIndex + "," + AdaptionSetIndex + "," + RepresentationIndex;
                }
                public override int GetHashCode()
                {
                    // Example: (0,1,2) hashes to 1*17+0+2 = 19. Paths that are equal under Equals
                    // get the same hash, because both methods read only these three fields.
                    return AdaptionSetIndex.GetHashCode() * 17 + PeriodIndex.GetHashCode() + RepresentationIndex.GetHashCode();
                }
            }
        }
    }
}
