/*
 * Describes a PhantomJS script through the JSON object written after "//" on its first line.
 * fromFile and fromString only obtain the lines and pass them to fromLines, which does every check
 * and the parsing. Each failure ends in null rather than an exception, and a loaded object keeps
 * the path it came from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TeltaVo.Controller;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// This class holds information about a JavaScript to be run with phantomjs
    /// </summary>
    public class PhantomJS_Script
    {
        public const string PARAMETER_TYPE_STRING = "string";
        public const string PARAMETER_TYPE_INT = "int";
        public const string PARAMETER_TYPE_FLOAT = "float";

        public string Filename { get; set; }
        public string Author { get; set; }
        public string URL_Regex { get; set; }
        public string Description { get; set; }
        public System.Version Version { get; set; }
        public string Update_URL { get; set; }
        /// <summary>
        /// max local storage quota. Setting value to -1 will disable this property
        /// </summary>
        public int Local_Storage_Quota { get; set; }
        public Dictionary<string, string> Parameter { get; set; }

        public PhantomJS_Script()
        {
            // Stays -1 when the JSON header has no Local_Storage_Quota, because ToObject creates
            // the object through this constructor before filling in the keys it finds.
            Local_Storage_Quota = -1;
        }

        /// <summary>
        /// Name of the script without the directory part
        /// </summary>
        /// <returns></returns>
        public string getFilenameOnly() { return Path.GetFileName(Filename); }

        public static PhantomJS_Script fromString(string filepath, string scriptText)
        {
            // Splits only on Environment.NewLine and drops empty lines, so blank lines do not
            // count toward the three-line minimum in fromLines.
            var lines = scriptText.Split(new []{ Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return fromLines(filepath, lines);
        }

        public static PhantomJS_Script fromLines(string filepath, string[] content)
        {
            if (content == null || content.Length < 3) return null;
            
            //the script has to start with a comment
            if (!content.First().StartsWith("//")) return null;

            PhantomJS_Script script = null;
            // Strips the two comment characters; the rest of the line must be a single JSON object
            // whose keys match the property names.
            var firstLine = content.First().Substring(2);

            try
            {
                script = JObject.Parse(firstLine).ToObject<PhantomJS_Script>();
            }
            catch (Exception e)
            {
                MainController.writeDebug("PhantomJS_Script", "Error while parsing meta data '"+firstLine+"' from file '"+filepath+"': "+e.Message);
                return null;
            }

            // Set after parsing, so the real path replaces any Filename key in the JSON header.
            script.Filename = filepath;
            return script;
        }

        public static PhantomJS_Script fromFile(string filepath)
        {
            string[] content = null;
            try
            {
                content = File.ReadAllLines(filepath);
            }
            catch (Exception)
            {
                // A read error, such as a missing file, returns null without the debug log entry
                // that parse errors get.
                return null;
            }

            return fromLines(filepath, content);
        }

        public override string ToString()
        {
            string s = getFilenameOnly();
            // Example: Filename C:\scripts\site.js with Version 1.2 and no Author gives "site.js -
            // (1.2)".
            if (Version != null) s += " - (" + Version + ")";
            if (Author != null) s += " - " + Author;
            return s;
        }
    }
}
