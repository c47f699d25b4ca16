/*
 * Finds widget plugins through the plugin factory and creates widget objects. A widget is made
 * either by name, through the matching plugin's parameterless constructor, or from a settings
 * object whose PluginClass is constructed and then initialized with those settings. It can also
 * wrap widgets in a WidgetContainer. It rebuilds every widget saved in WidgetSettings.Instance, in
 * list order.
 */
using System;
using System.Collections.Generic;

namespace TeltaVo.View.Components.Widgets {
    public static class WidgetFactory {
        #region Available widgets

        /// <summary>
        /// Asks the plugin factory again on each read; the lookup methods below read it once per
        /// call.
        /// </summary>
        public static List<Controller.Widget> AvailableWidgets {
            get {
                return Controller.PluginFactory.getInstance().getPluginsOfType<Controller.Widget>();
            }
        }

        public static List<string> AvailableWidgets_Names {
            get {
                List<string> names = new List<string>();
                foreach (var widget in AvailableWidgets) {
                    names.Add(widget.Name);
                }
                return names;
            }
        }

        /// <summary>
        /// Returns the registered plugin object itself, not a new one: the first whose Name
        /// matches, or null if none does.
        /// </summary>
        public static Controller.Widget getWidget(string controlName) {
            foreach (var widget in AvailableWidgets) {
                if (widget.Name == controlName) {
                    return widget;
                }
            }
            return null;
        }

        public static Controller.Widget getNewInstanceOfWidget(string controlName) {
            Controller.Widget widget = null;
            foreach (var _widget in AvailableWidgets) {
                if (_widget.Name == controlName) {
                    widget = _widget;
                    break;
                }
            }
            if (widget == null) {
                throw new ArgumentException("No widget available with name '" + controlName + "'");
            }

            // Builds a fresh object of the found plugin's runtime type through its public
            // parameterless constructor.
            return (Controller.Widget)widget.GetType().GetConstructor(new Type[] { }).Invoke(new object[] { });
        }

        public static Controller.Widget getNewInstanceWithCopiedSettings(WidgetSettingsParent settings) {
            // The JSON round trip gives the new widget its own settings object, so its changes do
            // not reach the source settings.
            return getNewInstanceWithSettings(LansaRio.Serialization.JSON_Helper.getJSONCopy<Widgets.WidgetSettingsParent>(settings));
        }

        public static Controller.Widget getNewInstanceWithSettings(WidgetSettingsParent settings) {
            // The widget is initialized with this same settings object, not a copy.
            Controller.Widget result = (Controller.Widget)settings.PluginClass.GetConstructor(new Type[] { }).Invoke(new object[] { });
            result.initialize(settings);
            return result;
        }

        /// <summary>
        /// When settings are given, controlName is used only in the error message.
        /// getUsedWidgetContainers passes null for it.
        /// </summary>
        public static WidgetContainer getWidgetInContainer(string controlName, WidgetSettingsParent settings = null) {
            Controller.Widget widget;
            if (settings == null) {
                widget = getNewInstanceOfWidget(controlName);
            } else {
                widget = getNewInstanceWithSettings(settings);
            }
            try {
                // The cast goes through object so any widget type compiles. A widget that is not a
                // UserControl fails here with its name in the message.
                return new WidgetContainer((System.Windows.Forms.UserControl)(object)widget);
            } catch (InvalidCastException) {
                throw new InvalidCastException("Given widget '" + controlName + "' is not a valid UserControl !");
            }
        }

        public static List<Controller.Widget> getUsedWidgets() {
            var result = new List<Controller.Widget>();

            foreach (var item in WidgetSettings.Instance.ListOfSettings) {
                result.Add(getNewInstanceWithSettings(item));
            }

            return result;
        }

        public static List<WidgetContainer> getUsedWidgetContainers() {
            var result = new List<WidgetContainer>();

            foreach (var item in WidgetSettings.Instance.ListOfSettings) {
                result.Add(getWidgetInContainer(null, item));
            }

            return result;
        }

        #endregion
    }
}
