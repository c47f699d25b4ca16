using TeltaVo.Controller;

namespace TeltaVo.Helper
{
    public static class Logger
    {
        /// <summary>
        /// Writes to the program's debug log.
        /// </summary>
        public static void Verbose(string message)
        {
            MainController.writeDebug("Verbose", message);
        }
    }
}
