/*
 * Builds a timetable from a Google Calendar agenda web page. getNewTimeTable reads the calendar
 * address and day count from Settings, and getWellformedURL (with getIds and getDateString) turns
 * them into an htmlembed agenda URL. That page is downloaded and its HTML is turned into TimeTable
 * entries by parseGcalendar. The result is stored in TemporarySettings under "cachedTable", which
 * CachedTimeTable also reads, so initialize must supply that dictionary before either is used.
 * Failures while building the URL, downloading or parsing come back as a TimeTable built from a
 * message string rather than as exceptions.
 */
using LansaRio;
using HtmlAgilityPack;
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.TimeTableProvider {
    public class GoogleCalender_TimeTableProvider : TimeTableProvider {

        public const string CalendarURLSettingName = "Calendar URL";
        public const string DaysInTheFuture = "Days in the future to check";
        public Dictionary<string, object> TemporarySettings { get; set; }
        /// <summary>
        /// Reads and writes the caller's temporary dictionary, so the cached table lives as long as
        /// that dictionary does; initialize guarantees the "cachedTable" key exists.
        /// </summary>
        private TimeTable cachedTimeTable { get => (TimeTable)TemporarySettings["cachedTable"];
            set => TemporarySettings["cachedTable"] = value; }

        public Dictionary<string, string> Settings { get; set; }
        public string TimeTableProviderName {
            get {
                return "GoogleCalendar_TimeTableProvider";
            }
        }

        public string StreamURL => "";

        public TimeTable CachedTimeTable {
            get {
                return cachedTimeTable;
            }
        }

        /// <summary>
        /// Defaults: an empty address, which getNewTimeTable answers with "invalid calendar
        /// address", and 15 days ahead.
        /// </summary>
        public GoogleCalender_TimeTableProvider() {
            Settings = new Dictionary<string, string>() {
        {CalendarURLSettingName, "" },
        {DaysInTheFuture,"15" },
            };
        }

        /// <summary>
        /// Missing keys are seeded first so the later dictionary lookups cannot fail on an absent
        /// key. The given settings replace the defaults wholesale.
        /// </summary>
        public void initialize(Dictionary<string, string> settings, Dictionary<string, object> temporarySettings) {
            if (!temporarySettings.ContainsKey("cachedTime")) {
                temporarySettings["cachedTime"] = default(DateTime);
            }
            if (!temporarySettings.ContainsKey("cachedTable")) {
                temporarySettings["cachedTable"] = null;
            }
            this.TemporarySettings = temporarySettings;
            this.Settings = settings;
        }

        public TimeTable getNewTimeTable() {
            string googleAdress = Settings[CalendarURLSettingName].ToString();
            string daysInTheFuture = Settings[DaysInTheFuture].ToString();
            string googleCalendar;
            try {
                // The day count goes by ref because getDateString resets a non-numeric value to
                // "15"; the corrected value is written back to Settings on the next step.
                googleAdress = GoogleCalender_TimeTableProvider.getWellformedURL(googleAdress, ref daysInTheFuture, DateTime.Now);
            } catch (UriFormatException e) {
                MainController.writeDebug(this, "Error while getting wellformed URL from '" + googleAdress + "'. Error was: " + e.Message);
                return new TimeTable("invalid calendar address");
            }
            Settings[DaysInTheFuture] = daysInTheFuture;
            if (string.IsNullOrWhiteSpace(googleAdress)) {
                return new TimeTable("invalid calendar address");
            }

            // A null result from the download is treated as a failed download.
            googleCalendar = Common.getSite(googleAdress, 3000, null, false);
            if (googleCalendar == null) {
                return new TimeTable("could not download calendar");
            }
            try {
                // parseGcalendar throws when expected elements such as the page title are absent;
                // any such error becomes a "could not parse calendar" table, and the cache keeps
                // its old value.
                cachedTimeTable = parseGcalendar(googleCalendar);
            } catch (Exception e) {
                MainController.writeDebug(this, "Error while receiving calendar from '" + googleAdress + "'. Error was: " + e.Message);
                return new TimeTable("could not parse calendar");
            }
            return CachedTimeTable;
        }

        public static string getWellformedURL(string url, ref string daysInTheFuture, DateTime now) {
            //a shared calendar link or embed address is translated this way:
            //get the ids
            //build a wellformed url
            //https://calendar.google.com/calendar/htmlembed?src=" + id + "@group.calendar.google.com&dates=<from>/<to>&hl=en&ctz=utc&mode=AGENDA

            url = url.Replace("%40", "@");//for some reason + getSite() does not recognize a '@'
            // Input of exactly 26 characters is taken as a bare calendar id and skips all URL
            // checks.
            if (url.Length == 26) {//its the private id
                return "https://calendar.google.com/calendar/htmlembed?src=" + url + "@group.calendar.google.com" +
                    "&mode=AGENDA&" + getDateString(ref daysInTheFuture, now) +
                    "&hl=en&ctz=utc";
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out System.Uri uri)) {
                throw new UriFormatException("Given url '" + url + "' is not a valid url");
            }

            // Only a substring test: any host whose name contains "google" passes.
            if (!uri.Host.Contains("google")) {
                throw new UriFormatException("Given url '" + url + "' is pointing at a google calendar");
            }

            List<string> ids = getIds(uri.Query);
            if (ids == null || ids.Count <= 0) {
                throw new UriFormatException("Missing calendar ids in given url '" + url + "'");
            }
            // Each id gets its own "src=" parameter and trailing "&", so several calendars are
            // merged into one page and the dates parameter can follow directly.
            string idString = "";
            foreach (string id in ids) {
                idString += "src=" + id + "@group.calendar.google.com" + "&";
            }
            return "https://calendar.google.com/calendar/htmlembed?" + idString + getDateString(ref daysInTheFuture, now) +
                    "&hl=en&ctz=utc&mode=AGENDA";
        }

        /// <summary>
        /// "cid=" is rewritten to "src=" so both parameter names are found; for every "src="
        /// position, the text that Common.getTextBeween returns between "src=" and "@" in the rest
        /// of the query is added as an id.
        /// </summary>
        public static List<string> getIds(string query) {
            List<string> ids = new List<string>();
            query = query.Replace("cid=", "src=");
            IEnumerable<int> indices = Common.allIndicesOf(query, "src=");
            foreach (int index in indices) {
                string crop = query.Substring(index);
                ids.Add(Common.getTextBeween(crop, "src=", "@"));
            }
            return ids;
        }
        /// <summary>
        /// A non-numeric day count falls back to 15 and is reported back through the ref parameter.
        /// Example: "7" with now on day D gives "dates=" plus D and D+7, each as yyyyMMdd.
        /// </summary>
        public static string getDateString(ref string futureDays, DateTime now) {
            int daysInTheFuture = 15;
            if (!int.TryParse(futureDays, out daysInTheFuture)) {
                futureDays = "15";
                daysInTheFuture = 15;
            }
            DateTime before = now;
            DateTime afterwards = before.AddDays(daysInTheFuture);
            return "dates=" + before.ToString("yyyyMMdd") + "/" + afterwards.ToString("yyyyMMdd");
        }

        /// <summary>
        /// The page title becomes the calendar name. Each element whose class contains
        /// "date-section" is one day, and its first div child holds the date text. Each element
        /// with class exactly "event" yields one entry: the time comes from its first child classed
        /// "event-time", the title from its last descendant classed "event-summary". Events lacking
        /// either are skipped. The parsed time of day is added to the day's date and converted to
        /// local time.
        /// </summary>
        public static TimeTable parseGcalendar(string content, bool setDuration = false) {
            //read as xhtml document
            HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(content);
            HtmlNode root = document.DocumentNode;
            string calendarName = root.Descendants().Where(n => n.GetAttributeValue("class", "").Equals("htmlembed-page-title")).First().InnerText;

            //get list of event dates
            List<HtmlNode> datesList = root.Descendants()
                .Where(n => n.GetAttributeValue("class", "").Contains("date-section")).ToList();

            List<TimeTable.TimeTableEntry> calendarEvents = new List<TimeTable.TimeTableEntry>();
            foreach (HtmlNode currentDateSection in datesList) {
                string currentDateString = currentDateSection.ChildNodes["div"].InnerText;
                //get list of events for the given day
                List<HtmlNode> eventsOfTheDay = currentDateSection.Descendants()
                    .Where(n => n.GetAttributeValue("class", "").Equals("event")).ToList();

                List<TimeTable.TimeTableEntry> eventsOfTheDayList = new List<TimeTable.TimeTableEntry>();
                //for every event
                foreach (HtmlNode currentEvent in eventsOfTheDay) {
                    //get the time of the day
                    string googleTimeText = currentEvent.ChildNodes.Where(n => n.GetAttributeValue("class", "").Equals("event-time")).First().InnerText;
                    if (string.IsNullOrWhiteSpace(googleTimeText)) {
                        continue;
                    }
                    //get title
                    string eventTitleText = currentEvent.Descendants().Where(n => n.GetAttributeValue("class", "").Equals("event-summary")).Last().InnerText;
                    if (string.IsNullOrWhiteSpace(eventTitleText)) {
                        continue;
                    }
                    //all google times are in UTC, and presented as DateTimeOffset
                    DateTimeOffset googleTime = DateTimeOffset.Parse(googleTimeText);
                    DateTime dateTime = DateTime.Parse(currentDateString) + googleTime.TimeOfDay;
                    DateTime localTime = dateTime.ToLocalTime();
                    // Within one day section, if this event's local time is earlier than the
                    // previous entry's, the previous entry's start is moved back one day. Example:
                    // a previous entry at 23:00 followed by one at 01:00 moves the 23:00 entry to
                    // the day before.
                    if (eventsOfTheDayList.Count > 0) {//expand the previously added event in case this event mentions a earlier time
                        if (eventsOfTheDayList.Last().StartTime.Value > localTime) {
                            eventsOfTheDayList.Last().StartTime = eventsOfTheDayList.Last().StartTime.Value.AddDays(-1);
                        }
                    }
                    eventsOfTheDayList.Add(new TimeTable.TimeTableEntry(eventTitleText, localTime));
                }
                calendarEvents.AddRange(eventsOfTheDayList);
            }
            var timeTable = new TimeTable(calendarName, calendarEvents);
            // Each entry's Duration becomes the gap to the next entry in page order, across day
            // boundaries too; the last entry gets none.
            if (setDuration) {
                //duration isnt relevant and sometimes even not responded
                for (int i = 0; i < calendarEvents.Count - 1; i++) {
                    var curr = calendarEvents[i];
                    var next = calendarEvents[i + 1];
                    curr.Duration = next.StartTime - curr.StartTime;
                }
            }
            return timeTable;
        }
    }


}
