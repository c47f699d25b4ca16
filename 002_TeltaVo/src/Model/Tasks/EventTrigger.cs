/*
 * Pairs an event source name with string parameters and maps them to a JSON object with the short
 * keys "esn" and "params"; FromJSON reads the same keys back, so GetJSON output round-trips.
 */
using static LansaRio.Common;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model.Tasks
{
    public class EventTrigger
    {
        public String EventSourceName { get; set; }
        public Dictionary<String, String> TriggerParams { get; set; }


        public EventTrigger(String eventSourceName, Dictionary<String, String> parameter)
        {
            this.EventSourceName = eventSourceName;
            this.TriggerParams = parameter;
        }

        public JObject GetJSON()
        {
            return new JObject
            {
                {"esn", EventSourceName },
                {"params", JObject.FromObject(TriggerParams)}
            };
        }

        public static EventTrigger FromJSON(JObject jobj)
        {
            String esn = jobj["esn"].ToString();
            // Each property of "params" becomes one dictionary entry, and every value must convert
            // to a string.
            var dic = jobj["params"].ToObject<Dictionary<String, String>>();

            return new EventTrigger(esn, dic);

        }
               
    }
}
