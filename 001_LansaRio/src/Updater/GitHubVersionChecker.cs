using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace LansaRio.Updater {
    public static class GitHubVersionChecker {

        /// <summary>
        /// Version in the tag of the latest release of the GitHub repository ("owner/name"), e.g. "v0.35.1" gives 0.35.1.
        /// </summary>
        public static Version getLatestVersion(string repository) {
            string json = Common.getSite("https://api.github.com/repos/" + repository + "/releases/latest", 5000, Updater.UpdaterUserAgent);
            if (json == null)
                throw new Exception("No connection to GitHub.");
            string tag = (string)JObject.Parse(json)["tag_name"];
            return Version.Parse(Regex.Match(tag, @"\d+(\.\d+)+").Value);
        }
    }
}
