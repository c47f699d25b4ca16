using TeltaVo.Model.Tasks;
using TeltaVo.View.Components.Settings;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Source of events that fires registered triggers through EventCallback.
    /// </summary>
    public interface EventSourcePlugin : Plugin
    {
        /// <summary>
        /// Indication wheter this EventSource is enabled, or not
        /// Eventsources can provide no feedback if they are disabled
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Registers a new trigger with the eventsource
        /// </summary>
        /// <param name="trigger"></param>
        void RegisterTrigger(EventTrigger trigger);

        /// <summary>
        /// Removes an existing trigger from the eventsource
        /// all Trigger will be deleted if no trigger is given
        /// </summary>
        /// <param name="trigger"></param>
        void RemoveTrigger(EventTrigger trigger = null);

        /// <summary>
        /// textual description of this eventsource
        /// </summary>
        string ES_Description { get; }

        /// <summary>
        /// provides a view for editing parameter of a given trigger
        /// </summary>
        /// <returns></returns>
        I_Eventsource_ParamEditor getTriggerEditView();

        /// <summary>
        /// Provides a new instance of default trigger for this eventsource
        /// </summary>
        /// <returns></returns>
        EventTrigger GetDefautlTrigger();

        /// <summary>
        /// Returns a list of all triggers, registered to this eventsource
        /// </summary>
        /// <returns></returns>
        List<EventTrigger> GetTriggers();

        /// <summary>
        /// Called when Event is triggered
        /// </summary>
        TaskWrapper.TriggeringHandler EventCallback { get; set; }
    }
}
