using TeltaVo.Model;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.TimeTableProvider
{
    /// <summary>
    /// Base for the timetableprovider plugin
    /// </summary>
    public interface TimeTableProvider
    {
        /// <summary>
        /// Name that identifies this provider.
        /// </summary>
        string TimeTableProviderName { get; }

        /// <summary>
        /// intialization 
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="temporarySettings"></param>
        void initialize(Dictionary<string, string> settings, Dictionary<string, object> temporarySettings);

        /// <summary>
        /// provides a new updated timetable from the given remote location
        /// </summary>
        /// <returns></returns>
        TimeTable getNewTimeTable();

        /// <summary>
        /// returns the timetable provided on the last call of "getNewTimeTable"
        /// </summary>
        TimeTable CachedTimeTable { get; }
        /// <summary>
        /// needed to know which url the timetable is fetching from
        /// <para>if this stream is not supported, cachedtimetable should be null and the method "getNewTimeTable" should return null</para>
        /// </summary>
        string StreamURL { get; }

        /// <summary>
        /// Settings that are stored and kept between runs.
        /// </summary>
        Dictionary<string, string> Settings { get; set; }
        /// <summary>
        /// Runtime objects that are not stored.
        /// </summary>
        Dictionary<string, object> TemporarySettings { get; set; }
    }
}
