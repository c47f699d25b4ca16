using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.TimeTableProvider
{
    /// <summary>
    /// Finds the timetable providers of this assembly and creates them by name.
    /// </summary>
    public static class TTPFactory
    {
        private static Dictionary<string, Type> availableTTPs;

        public static Dictionary<string, Type> AvailableTTPs
        {
            get
            {
                if (availableTTPs == null)
                    availableTTPs = typeof(TTPFactory).Assembly.GetTypes()
                        .Where(t => t.IsClass && !t.IsAbstract && typeof(TimeTableProvider).IsAssignableFrom(t))
                        .ToDictionary(t => ((TimeTableProvider)Activator.CreateInstance(t)).TimeTableProviderName, t => t);
                return availableTTPs;
            }
        }

        public static TimeTableProvider getNewTTP(string name)
        {
            Type t;
            if (name == null || !AvailableTTPs.TryGetValue(name, out t)) return null;
            return (TimeTableProvider)Activator.CreateInstance(t);
        }
    }
}
