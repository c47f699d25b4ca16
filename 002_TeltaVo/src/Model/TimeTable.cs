using HtmlAgilityPack;
using TeltaVo.View;
using TeltaVo.View.Components.Widgets;
using TeltaVo.View.Components.Widgets.TimeTableWidget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Xml;


namespace TeltaVo.Model
{
    /// <summary>
    /// Provides Xml Based Time Table A single website can have several of those
    /// </summary>
    public class TimeTable
    {
        //Default Tags
        public static ReadOnlyCollection<AdditionalTag> DefaultTags =
            new ReadOnlyCollection<AdditionalTag>(new List<AdditionalTag>{
            new AdditionalTag("live",Tools.getCharImage('L',null)),
            new AdditionalTag("new",Tools.getCharImage('N',null))
        });

        /// <summary>
        /// Represents additional information like live, or new
        /// </summary>
        public class AdditionalTag : IEquatable<AdditionalTag>
        {
            public virtual string Name { get; protected set; }
            public virtual Image Icon { get; protected set; }
            /// <summary>
            /// Black symbol, which needs to be ajusted to background color
            /// </summary>
            public virtual Image DarkIcon { get; protected set; }
            public virtual bool ProvidesIcon { get { return Icon != null; } }

            /// <summary>
            /// Creates non standard tag
            /// </summary>
            public AdditionalTag(string name) : this(name, "")
            {
            }

            /// <summary>
            /// A blank path means no icon. The main constructor then draws one from the name's
            /// first letter.
            /// </summary>
            public AdditionalTag(string name, string iconPath) : this(name, 
                    string.IsNullOrWhiteSpace(iconPath) ? null : Image.FromFile(iconPath))
            {
            }

            /// <summary>
            /// Creates a new tag
            /// </summary>
            /// <param name="name">name of the tag - live, or new have standard icons, they can be replaced by setting an icon</param>
            /// <param name="icon">the icon image - the icon should have size 16 * 16 px </param>
            public AdditionalTag(string name, Image icon, Image darkIcon = null)
            {
                // Name is required because it is the equality and hash key and supplies the
                // fallback icon letter.
                if (string.IsNullOrWhiteSpace(name))
                    throw new ArgumentException("name must not be null or empty !");
                this.Name = name;
                //set icon - if its empty, generate icon from the first letter
                if (icon == null)
                {
                    icon = new Bitmap(16, 16);
                    Graphics g = Graphics.FromImage(icon);
                    g.DrawString(name[0].ToString(), SystemFonts.DefaultFont, Brushes.Black, 3, 3);
                    g.Dispose();
                    this.Icon = icon;
                }
                else
                {
                    this.Icon = icon;
                }
                if (darkIcon != null)
                    this.DarkIcon = darkIcon;
                else
                {
                    // White becomes the preview foreground color first, then black becomes the
                    // background color. Swapping the steps would recolor pixels that were just
                    // changed.
                    this.DarkIcon = Tools.ChangeColor(this.Icon, Color.White, TimeTablePreview.Foregroundcolor);
                    this.DarkIcon = Tools.ChangeColor(this.DarkIcon, Color.Black, TimeTablePreview.Backgroundcolor);
                }
            }

            /// <summary>
            /// Tags are compared by Name only, and icons are ignored. Passing null throws.
            /// </summary>
            public virtual bool Equals(AdditionalTag other)
            {
                return this.Name == other.Name;
            }

            public override int GetHashCode()
            {
                return this.Name.GetHashCode();
            }
        }


        /// <summary>
        /// Represents atomar time table entries
        /// </summary>
        public class TimeTableEntry : IComparable<TimeTableEntry>
        {           
            public DateTime? StartTime { get; set; }
            public TimeSpan? Duration { get; set; }
            public string Title { get; set; }           
            public string InfoText { get; set; }
            /// <summary>
            /// A list of private tags, which will have their separate icons to clarify or notify about additional properties, such as new or live...
            /// </summary>
            public List<string> AddtionalTags = new List<string>();
            
            public string VodUrl{get;set;}

            public string ImgPreviewURL { get; set; }

            /// <summary>
            /// Initializes a new TimeTableEntry
            /// </summary>
            /// <param name="title"></param>
            /// <param name="duration"></param>
            /// <param name="addtionalTags">list of tags</param>
            public TimeTableEntry(string title, DateTime? startTime = null, TimeSpan? duration = null, IEnumerable<string> addtionalTags = null, string infotext = null, String vodUrl = null, string imgPreviewURL = null)
            {
                // Title and info text are stored HTML-decoded, so callers pass raw scraped text.
                this.Title = WebUtility.HtmlDecode(title);
                this.StartTime = startTime;
                this.Duration = duration;

                if (addtionalTags != null)
                    foreach (var tag in addtionalTags)
                    {
                        this.AddtionalTags.Add(tag);
                    }
                this.InfoText = WebUtility.HtmlDecode(infotext);
                this.VodUrl = vodUrl;
                this.ImgPreviewURL = imgPreviewURL;
            }

            public override string ToString()
            {
                return Title + " " + (StartTime.HasValue? StartTime.Value.ToString() : "");
            }

            /// <summary>
            /// Calculates percentage, how far the entry went
            /// </summary>
            /// <returns></returns>
            public int percentageOver()
            {
                return percentageOver(DateTime.Now);
            }
            /// <summary>
            /// This returns 0 before the start, after the end and without timing data. Otherwise
            /// the elapsed share is truncated, e.g. 45 of 90 minutes gives 50.
            /// </summary>
            public int percentageOver(DateTime curTime)
            {
                if (!Duration.HasValue || !StartTime.HasValue)
                    //no info therefore none progressed
                    return 0;

                if (StartTime.Value > curTime)
                    return 0;

                //overtime, still 0 percentage
                if ((StartTime + Duration) <= curTime)
                    return 0;

                double full = Duration.Value.TotalMinutes;
                return (int)((curTime - StartTime.Value).TotalMinutes / full * 100);
            }

            /// <summary>
            /// returns true, if currentTime is after entry ending; false if the Duration or StartTime isn't set
            /// </summary>
            /// <returns></returns>
            public bool isOver()
            {
                return isOver(DateTime.Now);
            }
            /// <summary>
            /// returns true, if currentTime is after entry ending; false if the Duration or StartTime isn't set
            /// </summary>
            public bool isOver(DateTime curTime)
            {
                if (!Duration.HasValue || !StartTime.HasValue)
                    return false;
                // The end time itself doesn't count as over yet, but percentageOver already
                // returns 0 at that moment.
                return ((StartTime + Duration) < curTime);
            }


            /// <summary>
            /// An entry without a start time compares equal to everything, so sorting a list that
            /// has such entries is not a reliable total order.
            /// </summary>
            public int CompareTo(TimeTableEntry other)
            {
                if (!other.StartTime.HasValue || !this.StartTime.HasValue)
                    return 0;
                return this.StartTime.Value.CompareTo(other.StartTime.Value);
            }
        }


        public string Name { get; private set; }       
        public Dictionary<string, AdditionalTag> AvailableTags { get; private set; }
        public List<TimeTableEntry> Entries { get; set; }

        public TimeTable(string name)
        {
            this.Name = name;
            Entries = new List<TimeTableEntry>();
            AvailableTags = new Dictionary<string, AdditionalTag>();
            //init with standard tags
            foreach (var tag in DefaultTags)
            {
                // Each table gets the shared default tag instances under their names.
                AvailableTags.Add(tag.Name, tag);
            }
        }

        public TimeTable(string name, IEnumerable<TimeTableEntry> entries) : this(name)
        {
            foreach (var entry in entries)
                this.Entries.Add(entry);
        }

        public TimeTable(string name, IEnumerable<TimeTableEntry> entries, Dictionary<string, AdditionalTag> additionalTags) : this(name, entries)
        {            
            foreach (var tag in additionalTags)
            {
                // Dictionary.Add throws if a given tag reuses a key such as "live" or "new".
                AvailableTags.Add(tag.Key, tag.Value);
            }
        }
               

        /// <summary>
        /// Finds the index of the entry, that was over at a time.
        /// If it is -1, then the stream hasn't started yet
        /// </summary>
        /// <returns></returns>
        public int getEntryIndexAt()
        {
            return getEntryIndexAt(DateTime.Now);
        }
        /// <summary>
        /// This assumes Entries are sorted by StartTime. It returns the last entry that started at
        /// or before dt, e.g. starts 10:00, 11:00, 12:00 and dt 11:30 give 1.
        /// </summary>
        public int getEntryIndexAt(DateTime dt)
        {
            if (Entries == null || Entries.Count == 0)
                return -1;

            // A null StartTime compares false here, so a first entry without a time doesn't return
            // -1.
            if (Entries.First().StartTime > dt)
                return -1;

            var previous = Entries.First();
            for (int i = 1; i < Entries.Count; i++)
            {
                var x = Entries[i];
                // This is a reference check that skips the same entry object listed twice in a
                // row.
                if (previous == x)
                    continue;

                if (x.StartTime > dt)
                {
                    if (previous.StartTime <= dt)
                        return i - 1;
                }

                previous = x;
                
            }
            // If dt is past every start, the last entry is treated as current, even when it has
            // already ended.
            return Entries.Count - 1;
            
        }
        public override string ToString()
        {
            return "Timetable: " + Name;
        }
    }
}
