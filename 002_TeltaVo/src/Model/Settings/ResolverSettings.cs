/*
 * Holds resolver options and converts them to and from a flat JSON object; fromJSON starts from
 * the constructor defaults, so an absent CommandFor429Error key keeps the empty string.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Settings
{
    public class ResolverSettings
    {
        public int ParallelResolingTasks { get; set; }
        public string CommandFor429Error { get; set; }
        public ResolverSettings()
        {
            ParallelResolingTasks = 3;
            CommandFor429Error = "";
        }


        public string toJSON()
        {
            return new JObject
            {
                { "ParallelResolingTasks", ParallelResolingTasks },
                { "CommandFor429Error", CommandFor429Error }
            }.ToString();
            
        }

        public static ResolverSettings fromJSON(string json)
        {
            JObject jobj = JObject.Parse(json);
            ResolverSettings s = new ResolverSettings();
            // ParallelResolingTasks must be present: a missing key gives a null token here, and
            // parsing throws instead of falling back to 3.
            s.ParallelResolingTasks = jobj["ParallelResolingTasks"].ToObject<int>();
            if (jobj["CommandFor429Error"] != null)
                s.CommandFor429Error = jobj["CommandFor429Error"].ToObject<string>();

            return s;
        }
    }
}
