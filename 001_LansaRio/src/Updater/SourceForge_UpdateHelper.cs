namespace LansaRio.Updater {
    public static class SourceForge_UpdateHelper {

        /// <summary>
        /// Download link of the latest release file of the SourceForge project.
        /// </summary>
        public static string getURL2LastRelease(string project) {
            return "https://sourceforge.net/projects/" + project + "/files/latest/download";
        }
    }
}
