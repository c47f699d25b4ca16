// Replacement for the old (2.x) Ical.Net API (not served here): a stand-in with a small iCalendar text reader (VEVENT only), written from its caller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Ical.Net.DataTypes;
using Ical.Net.Interfaces;

namespace Ical.Net.Interfaces
{
    public interface ICalendar
    {
        IList<CalendarEvent> Events { get; }
    }

    public interface IICalendarCollection : IList<ICalendar> { }
}

namespace Ical.Net.DataTypes
{
    public class CalDateTime
    {
        public DateTime Value { get; set; }
        public bool HasTime { get; set; }
        public string TzId { get; set; }

        public DateTime AsSystemLocal {
            get {
                if (Value.Kind == DateTimeKind.Utc) return Value.ToLocalTime();
                if (TzId != null) {
                    try { return TimeZoneInfo.ConvertTime(Value, TimeZoneInfo.FindSystemTimeZoneById(TzId), TimeZoneInfo.Local); } catch (Exception) { }
                }
                return DateTime.SpecifyKind(Value, DateTimeKind.Local);
            }
        }
    }
}

namespace Ical.Net
{
    public class CalendarEvent
    {
        public string Summary { get; set; }
        public string Description { get; set; }
        public CalDateTime Start { get; set; }
        public CalDateTime End { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public class CalendarCollection : List<ICalendar>, IICalendarCollection { }

    public class Calendar : ICalendar
    {
        public IList<CalendarEvent> Events { get; } = new List<CalendarEvent>();

        public static IICalendarCollection LoadFromFile(string path)
        {
            using (var s = File.OpenRead(path)) return LoadFromStream(s);
        }

        public static IICalendarCollection LoadFromStream(Stream stream)
        {
            var lines = new List<string>();
            using (var r = new StreamReader(stream, Encoding.UTF8)) {
                string l;
                while ((l = r.ReadLine()) != null) {
                    if ((l.StartsWith(" ") || l.StartsWith("\t")) && lines.Count > 0) lines[lines.Count - 1] += l.Substring(1);
                    else if (l.Length > 0) lines.Add(l);
                }
            }
            var res = new CalendarCollection();
            Calendar cal = null;
            CalendarEvent ev = null;
            string duration = null;
            foreach (var line in lines) {
                int colon = -1;
                bool quoted = false;
                for (int i = 0; i < line.Length && colon < 0; i++) {
                    if (line[i] == '"') quoted = !quoted;
                    else if (line[i] == ':' && !quoted) colon = i;
                }
                if (colon < 0) throw new FormatException("Invalid iCalendar line: " + line);
                var head = line.Substring(0, colon).Split(';');
                string name = head[0].ToUpperInvariant(), value = line.Substring(colon + 1);
                if (name == "BEGIN" && value.ToUpperInvariant() == "VCALENDAR") res.Add(cal = new Calendar());
                else if (name == "BEGIN" && value.ToUpperInvariant() == "VEVENT" && cal != null) { ev = new CalendarEvent(); duration = null; }
                else if (name == "END" && value.ToUpperInvariant() == "VEVENT" && ev != null) {
                    if (ev.Start == null) throw new FormatException("VEVENT without DTSTART");
                    if (ev.End != null) ev.Duration = ev.End.AsSystemLocal - ev.Start.AsSystemLocal;
                    else if (duration != null) ev.Duration = parseDuration(duration);
                    else ev.Duration = ev.Start.HasTime ? TimeSpan.Zero : TimeSpan.FromDays(1);
                    cal.Events.Add(ev);
                    ev = null;
                } else if (ev != null) {
                    if (name == "SUMMARY") ev.Summary = unescape(value);
                    else if (name == "DESCRIPTION") ev.Description = unescape(value);
                    else if (name == "DTSTART") ev.Start = parseDate(head, value);
                    else if (name == "DTEND") ev.End = parseDate(head, value);
                    else if (name == "DURATION") duration = value;
                }
            }
            return res;
        }

        private static string unescape(string s)
        {
            return Regex.Replace(s, @"\\([\\;,nN])", m => m.Groups[1].Value.ToLowerInvariant() == "n" ? "\n" : m.Groups[1].Value);
        }

        private static CalDateTime parseDate(string[] head, string value)
        {
            string tz = null;
            for (int i = 1; i < head.Length; i++)
                if (head[i].StartsWith("TZID=", StringComparison.OrdinalIgnoreCase)) tz = head[i].Substring(5).Trim('"');
            value = value.Trim();
            bool utc = value.EndsWith("Z");
            bool hasTime = value.Contains("T");
            var d = DateTime.ParseExact(value.TrimEnd('Z'), hasTime ? "yyyyMMdd'T'HHmmss" : "yyyyMMdd", CultureInfo.InvariantCulture);
            return new CalDateTime { Value = DateTime.SpecifyKind(d, utc ? DateTimeKind.Utc : DateTimeKind.Unspecified), HasTime = hasTime, TzId = utc ? null : tz };
        }

        private static TimeSpan parseDuration(string s)
        {
            var m = Regex.Match(s.Trim(), @"^([+-])?P(?:(\d+)W)?(?:(\d+)D)?(?:T(?:(\d+)H)?(?:(\d+)M)?(?:(\d+)S)?)?$");
            if (!m.Success) throw new FormatException("Invalid DURATION: " + s);
            Func<int, int> g = i => m.Groups[i].Success ? int.Parse(m.Groups[i].Value) : 0;
            var t = new TimeSpan(g(2) * 7 + g(3), g(4), g(5), g(6));
            return m.Groups[1].Value == "-" ? t.Negate() : t;
        }
    }
}
