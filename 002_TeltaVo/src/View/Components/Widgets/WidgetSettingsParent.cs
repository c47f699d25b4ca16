/*
 * Base class for widget settings: it adds a stored widget height and width and passes the widget's
 * plugin type on to PluginSettings.
 */
using System;

using TeltaVo.Controller;

namespace TeltaVo.View.Components.Widgets {
    public abstract class WidgetSettingsParent : PluginSettings {
        public int WidgetHeight { get; set; }
        public int WidgetWidth { get; set; }

        public WidgetSettingsParent(Type pluginClass) : base(pluginClass, true) {}
    }
}
