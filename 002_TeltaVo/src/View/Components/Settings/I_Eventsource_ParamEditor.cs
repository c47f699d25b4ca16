using TeltaVo.Model.Tasks;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.Settings
{
    /// <summary>
    /// Control that edits the parameters of an event trigger.
    /// </summary>
    public interface I_Eventsource_ParamEditor : IContainerControl
    {
        bool UseDarkmode { get; set; }
        /// <summary>
        /// Raised with the edited trigger whenever Result changes.
        /// </summary>
        event EventHandler<EventTrigger> ResultChanged;
        EventTrigger Result { get; set; }

        String EventSourceName { get; set; }

        /// <summary>
        /// Called when the editor is attached to its host; Removed is called when it is detached.
        /// </summary>
        void Added();
        void Removed();
    }
}
