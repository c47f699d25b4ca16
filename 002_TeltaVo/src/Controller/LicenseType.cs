namespace TeltaVo.Controller
{
    /// <summary>
    /// Kinds of license the application distinguishes.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// The order of members sets their underlying integer values.
        /// </summary>
        Free_License, Annual_License, LiveTime_License, Developer_License
    };
}
