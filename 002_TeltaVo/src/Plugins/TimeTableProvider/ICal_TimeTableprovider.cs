/*
 * Builds a timetable from an iCalendar source, either a local file URI or a resource downloaded
 * from the network. getNewTimeTable reads the address and day count from Settings, getCalendar
 * loads and returns the first calendar found, and timeTableFromCalendar keeps the events that
 * start before now plus that many days. The table is named from the "Calendar name" setting and
 * cached in TemporarySettings under "cachedTable", which CachedTimeTable reads. Errors are
 * returned as a TimeTable carrying the error message.
 */
using Ical.Net;
using Ical.Net.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static TeltaVo.Model.TimeTable;
using LansaRio;

namespace TeltaVo.Plugins.TimeTableProvider {
    public class ICal_TimeTableprovider : TimeTableProvider {
        public Dictionary<string, object> TemporarySettings { get; set; }
        private Model.TimeTable cachedTimeTable { get => (Model.TimeTable)TemporarySettings["cachedTable"]; 
            set => TemporarySettings["cachedTable"] = value; }
        public Dictionary<string, string> Settings { get; set; }
        public string StreamURL => "";
        public string TimeTableProviderName => PluginName;
        public Model.TimeTable CachedTimeTable {
            get {
                return cachedTimeTable;
            }
        }

        public const string CalendarName = "Calendar name";
        public const string CalendarURLSettingName = "URL to ical or ics file";
        public const string DaysInTheFuture = "Days in the future to read";
        public const string PluginName = "ICal_TimeTableProvider";

        public ICal_TimeTableprovider() {
            Settings = new Dictionary<string, string>() {
                {CalendarName,"new calendar" },
        {CalendarURLSettingName,"" },
        {DaysInTheFuture,"15" },
            };
        }

        /// <summary>
        /// Only the cache key is seeded. A null settings dictionary keeps the constructor defaults.
        /// </summary>
        public void initialize(Dictionary<string, string> settings, Dictionary<string, object> temporarySettings) {
            if (!temporarySettings.ContainsKey("cachedTable")) {
                temporarySettings["cachedTable"] = null;
            }
            TemporarySettings = temporarySettings;
            if (settings != null) {
                this.Settings = settings;
            }
        }

        public Model.TimeTable getNewTimeTable() {
            string calenderPath = Settings[CalendarURLSettingName].ToString();
            int numberOfDays;
            // A non-numeric day count is reported as an error table instead of falling back to a
            // default.
            if (!Int32.TryParse(Settings[DaysInTheFuture].ToString(), out numberOfDays)) {
                return new Model.TimeTable("invalid value for DaysInThe future: 'Days in the future to read'");
            }
            // The cutoff is an exact moment including the time of day, and there is no lower
            // bound, so events in the past are kept.
            DateTime DateOfTheDay = DateTime.Now.AddDays(numberOfDays);
            ICalendar calendar = null;
            try {
                calendar = getCalendar(calenderPath);
            } catch (Exception e) {
                // Every exception thrown by getCalendar, including its ArgumentException and
                // FileNotFoundException messages, ends up as the table's text.
                return new Model.TimeTable(e.Message);
            }
            cachedTimeTable = timeTableFromCalendar(calendar, DateOfTheDay);
            return cachedTimeTable;
        }

        private Model.TimeTable timeTableFromCalendar(ICalendar calendar, DateTime lastDayWith_Date) {
            List<TimeTableEntry> events = new List<TimeTableEntry>();
            foreach (var currentEvent in calendar.Events) {
                // Start times are converted to the system's local time before the cutoff
                // comparison.
                DateTime date = currentEvent.Start.AsSystemLocal;
                if (date < lastDayWith_Date) {
                    events.Add(new TimeTableEntry(currentEvent.Summary, date, currentEvent.Duration, infotext: currentEvent.Description));
                }
            }
            return new Model.TimeTable(Settings[CalendarName], events);
        }

        /// <summary>
        /// A blank or malformed address throws ArgumentException. A "file" URI must name an
        /// existing file; any other scheme is downloaded. Loader errors are rewrapped with the path
        /// or URI in the message.
        /// </summary>
        private ICalendar getCalendar(string address) {
            if (string.IsNullOrWhiteSpace(address)) {
                throw new ArgumentException("invalid calendar address");
            }

            Uri uri;
            //check uri
            try {
                uri = new Uri(address);
            } catch (UriFormatException) {
                throw new ArgumentException("invalid calendar address");
            }

            IICalendarCollection calendars = null;
            if (uri.Scheme == "file") {//local file
                if (!File.Exists(uri.LocalPath)) {
                    throw new FileNotFoundException("missing calendar file");
                }
                try {
                    calendars = Calendar.LoadFromFile(uri.LocalPath);
                } catch (Exception) {
                    throw new FileNotFoundException("invalid calendar file: " + uri.LocalPath);
                }

            } else {//online resource
                // A null result means the download failed.
                var content = Common.getSite(uri.ToString(), 2000, null, false);
                if (content == null) {
                    throw new ArgumentException("invalid calendar address");
                }

                try {
                  
                    using (Stream stream = Common.GenerateStreamFromString(content)) {
                        calendars = Calendar.LoadFromStream(stream);
                    }

                } catch (Exception) {
                    throw new ArgumentException("invalid calendar file: " + uri);
                }
            }

            // When a source holds several calendars, only the first one is used.
            if(calendars.Count < 1) {
                throw new ArgumentException("no calendar in: " + uri);
            }
            
            return calendars.First();
        }
    }
}
