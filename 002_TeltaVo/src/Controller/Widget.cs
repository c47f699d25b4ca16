namespace TeltaVo.Controller
{
    public interface Widget : Plugin
    {
        /// <summary>
        /// returns true, or false if the darkmode should be activated or not
        /// load and save this in plugin setting storage
        /// </summary>
        bool UseDarkmode { get; set; }

        /// <summary>
        /// Preferred height and width of this widget, this will be multiplied with the current dpi setting
        /// </summary>
        int Width { get; set; }
        /// <summary>
        /// Like Width, this is multiplied by the DPI setting when shown.
        /// </summary>
        int Height { get; set; }

        /// <summary>
        /// Describes what this widget does
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Preview image for this widget shown on the start screen
        /// can be null, then the description shown instead
        /// </summary>
        System.Drawing.Image PreviewImage { get; }
        /// <summary>
        /// Runs the widget's first-time configuration.
        /// </summary>
        void showInitialSetup();
    }
}
