/*
 * Ties a named event trigger to a macro and an enabled flag, and serializes them to JSON by
 * delegating to EventTrigger.GetJSON and Macro.GetJSON. getTaskWrapper reverses this, checking
 * each required key before building the parts.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using System;
using System.Threading.Tasks;

namespace TeltaVo.Model.Tasks
{
    public class TaskWrapper
    {

        public delegate void TriggeringHandler(EventSourcePlugin sender, EventTrigger trigger);

        public string Name { get; set; }
        public EventTrigger Trigger { get; set; }
        public Macro AttachedMacro { get; set; }
        public bool IsEnabled { get; set; }


        //for JSON
        private TaskWrapper()
        {   
        }


        public TaskWrapper(String name, EventTrigger trigger, Macro attachedMacro, bool isEnabled = true) : this()
        {
            this.Name = name;
            this.Trigger = trigger;
            this.AttachedMacro = attachedMacro;
            this.IsEnabled = isEnabled;
        }

        
               

        public JObject getJSON()
        {
            JObject jo = new JObject();
            jo.Add("name", this.Name);
            // Trigger and AttachedMacro must be set, because their GetJSON is called directly.
            jo.Add("trigger", this.Trigger.GetJSON());
            jo.Add("macro", this.AttachedMacro.GetJSON());
            //small optimization, since by standard a wrapper is enabled
            if(!IsEnabled)
                jo.Add("isEnabled", false);

            return jo;

        }

        /// <summary>
        /// Bildet einen EventTask aus einem Json Objekt ab
        /// </summary>
        /// <param name="jo">Das Json Objekt, welches den Event Task repräsentiert</param>
        /// <returns>Den durch das Json Objekt repräsentierten Eventtask</returns>
        public static TaskWrapper getTaskWrapper(JObject jo)
        {
            // The name key must exist, and trigger and macro must be JSON objects; the "as
            // JObject" cast turns a missing key and a non-object value alike into null, which
            // raises an ArgumentException.
            object o;
            //Namen einlesen
            o = jo["name"];
            if (o == null)
                throw new ArgumentException("parameter 'name' is missing");
            string name = o.ToString();

            //EventTrigger
            o = jo["trigger"] as JObject;
            if (o == null)
                throw new ArgumentException("parameter 'trigger' is missing");
            EventTrigger trigger = EventTrigger.FromJSON((JObject)o);

            //Macro
            o = jo["macro"] as JObject;
            if (o == null)
                throw new ArgumentException("parameter 'macro' is missing");
            // Macro.FromJSON takes text, so the macro object is serialized again without
            // indentation.
            Macro macro = Macro.FromJSON(((JObject)o).ToString(Newtonsoft.Json.Formatting.None));

            //Task aktiv?
            bool isActive = true;
            // isEnabled is written only when false, so a missing key means the task is enabled,
            // and the value defaults to true here.
            JToken jt = jo["isEnabled"];
            if (jt != null)
            {
                isActive = jt.ToObject<bool>();
            }

            return new TaskWrapper(name, trigger, macro, isActive);

        }

    }
}
