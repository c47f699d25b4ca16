/*
 * Downloads the chat log of a twitch recording and saves it in one or more formats. execute hands
 * the work to a thread pool task. There, handleDownload validates Url, turns a channel link into
 * its latest broadcast, extracts the video id, expands the destination template and checks the
 * format and license rules, then raises ParametersAreOk. downloadChat then fetches the comments
 * and writes one file per requested format, counting the files written and noting errors. Outcomes
 * are reported through inform, which raises Finished when asked to and either shows a user message
 * or writes to the debug log.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Tools;
using TeltaVo.Model;
using TeltaVo.Plugins.URLResolver;
using TeltaVo.View.Components.DataGridViewCells;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Download {
    public class DownloadChat : ICommand, InformsWhenFinished, JSON_Parsable, LongLasting, Cancelable {

        /// <summary>
        /// Key names of the JSON parameters, shared by JSON_Init when reading a command and
        /// getContract when describing it, so both stay in step.
        /// </summary>
        private const string PARAMETER_URL = "Url";
        private const string PARAMETER_DESTINATIONPATH = "DestinationPath";
        private const string PARAMETER_INCLUDE_ACTIONS = "IncludeActions";
        private const string PARAMETER_FORMATS = "Formats";
        private const string PARAMETER_CUSTOM_FORMAT = "CustomFormat";
        private const string PARAMETER_INFORMUSER = "InformUser";

        public String Name { get { return "DownloadChat"; } }

        public String Url { get; set; }
        public String DestinationPath { get; set; }
        public Boolean IncludeActions { get; set; }
        public String Formats { get; set; }

        public String CustomFormat { get; set; }

        public Boolean InformUser { get; set; }


        public event EventHandler<object> Finished;
        public event Action ParametersAreOk;

        public bool Canceled { get { return false; } }

        public enum MessageFormat { text, json, custom }

        public DownloadChat() {

        }

        /// <summary>
        /// When finished is true, Finished is raised first: with null on success, or with a new
        /// Exception carrying the text on error. Independently of that, the text becomes a Message
        /// when InformUser is set, otherwise it only goes to the debug log. Errors get a lifetime
        /// of 45 instead of 30. An "Open folder" option is attached only when openPath is given;
        /// choosing it enqueues an OpenFolder command.
        /// </summary>
        private void inform(string text, bool isError = false, string openPath = null, bool finished = false) {
            if (finished) {
                if (isError) {
                    if (Finished != null)
                        Finished(this, new Exception(text));
                } else {
                    if (Finished != null)
                        Finished(this, null);
                }
            }

            if (InformUser) {
                List<MessageOption> moptions = null;

                if (openPath != null) {
                    var mopen = new MessageOption("Open folder", () => {
                        var com = new IO.OpenFolder(openPath, null);
                        MainController.getInstance().commandQueue.enqueueCommand(com);
                    }, "Open folder", MessageOption.OptionType.Default);

                    moptions = new List<MessageOption>() {  mopen  };
                }

                int? lifetime = 30;
                if (isError)
                    lifetime = 45;
                var m = new Model.Message("Chat download", text, isError ? Model.Message.MessageType.Error : Model.Message.MessageType.Info, null, lifetime, moptions);
                MainController.getInstance().informUser(m);
            } else {
                MainController.writeDebug(this, text);
            }
        }

        /// <summary>
        /// Returns at once; the caller learns the result only through ParametersAreOk and Finished,
        /// which are raised on the thread pool thread.
        /// </summary>
        public void execute() {
            Task.Run(() => {
                handleDownload();
            });
        }

        /// <summary>
        /// Each failed check reports with finished set to true and returns, so Finished carries the
        /// error and downloadChat is not reached.
        /// </summary>
        private void handleDownload(bool tryRun = false) {

            #region validate parameters
            if (String.IsNullOrWhiteSpace(this.Url)) {
                inform("Url must not be empty", true, null, true);
                return;
            }

            Uri uri;
            if (!Uri.TryCreate(this.Url, UriKind.Absolute, out uri)) {
                inform("Invalid Url given: " + Url, true, null, true);
                return;
            }

            if (!uri.Host.ToLower().Contains("twitch.tv")) {
                inform("Only twitch supported for now. Url: " + Url, true, null, true);
                return;
            }

            if (uri.Segments.Count() <= 1) {
                inform("Url must be either video or channel link. Url: " + Url, true, null, true);
                return;
            }

            // Any first path segment other than "videos/" is treated as a channel name. Url and
            // uri are then replaced by the channel's latest broadcast, so later messages and the
            // template expansion use the resolved video link.
            if (uri.Segments[1].ToLower() != "videos/") {
                //channel link => resolve latest recording
                try {
                    this.Url = Twitch_Enhanced.GetLastBroadcast(this.Url);
                    Uri.TryCreate(this.Url, UriKind.RelativeOrAbsolute, out uri);
                } catch (Exception e) {
                    inform("Failed to get latest recording for Channel. Url: " + Url + " Reason: " + e.Message, true, null, true);
                    return;
                }
            }


            // Takes the segment after "videos/" and drops a trailing slash. For example
            // "/videos/123456/" yields "123456".
            var videoId = uri.Segments[2].Replace("/", "");

            // A folder path gets a default file name template appended, e.g. "C:\logs\" becomes
            // "C:\logs\Chatlog {datetime} - {info}". A null DestinationPath yields just the
            // template, because concatenating null with a string gives the string.
            if (DestinationPath == null || DestinationPath.EndsWith("/") || DestinationPath.EndsWith("\\"))
                DestinationPath += "Chatlog {datetime} - {info}";

            string finalFilename = null;

            try {
                // Wildcards are expanded against the video Url. The result is a base name without
                // extension; each format appends its own suffix later.
                finalFilename = StreamInfoFactory.ExpandTemplateString(DestinationPath, this.Url);
            } catch (Exception e) {
                inform("Failed to get chat from Url: " + Url + " Reason: " + e.Message, true, null, true);
                return;
            }

            // Format checks are substring tests, so "text,json" counts as using json and needs a
            // full license. A blank Formats value skips both checks.
            if (!String.IsNullOrWhiteSpace(this.Formats)) {
                if (this.Formats.ToLower().Contains("custom") || this.Formats.ToLower().Contains("json")) {
                    if (!MainController.licenseManagment.HasFullLicense) {
                        var msg = "Custom and json format is only available with a full license";
                        inform(msg, true, null, true);
                        return;
                    }
                }

                if (this.Formats.ToLower().Contains("custom") && String.IsNullOrWhiteSpace(this.CustomFormat)) {
                    var msg = "Mssing CustomFormat. It must be provided when using custom format.";
                    inform(msg, true, null, true);
                    return;
                }
            }
            #endregion

            // Raised only after every validation above has passed, and before any network request
            // for the comments.
            if (ParametersAreOk != null)
                ParametersAreOk();

            downloadChat(videoId, finalFilename);
        }

        /// <summary>
        /// Runs on the task started by execute. An exception while fetching comments ends the run
        /// with an error report; failures while writing files are collected so the remaining
        /// formats are still tried.
        /// </summary>
        private void downloadChat(String videoId, String finalFilename) {
            inform("Start downloading chat log of " + Url);
            List<Model.ChatMessage> messages;

            try {
                messages = Twitch_Enhanced.GetCommentsOfVideo(videoId);

                // Actions such as subs and raids are removed in place unless IncludeActions is
                // set.
                if (!IncludeActions) {
                    messages.RemoveAll(c => c.IsAction);
                }
            } catch (Exception e) {
                inform("Failed to get chat from Url: " + Url + " Reason: " + e.Message, true, null, true);
                return;
            }


            // count is the number of files actually written. hadErrors records any write or
            // template failure. Together they decide the final message and whether it is an error.
            var hadErrors = false;
            var count = 0;
            // Each format is matched by substring and handled independently. For example
            // "json,text" writes both "<base>.json" and "<base>.txt".
            var formats = Formats.ToLower();
            if (formats.Contains("json")) {
                var jarr = new JArray();
                foreach (var m in messages) {
                    jarr.Add(m.GetJson());
                }


                string jsonFilename = finalFilename + ".json";
                try {
                    File.WriteAllText(jsonFilename, jarr.ToString(Formatting.Indented));
                    count++;
                } catch (Exception e) {
                    var errMsg = "Failed to write chat as json from Url: " + Url + " to '" + jsonFilename + "' Reason: " + e.Message;
                    inform(errMsg, true);
                    hadErrors = true;
                }
            }

            if (formats.Contains("text")) {
                var sb = new StringBuilder(messages.Count + 100);
                foreach (var m in messages) {
                    sb.AppendLine(m.ToString());
                }

                string txtFilename = finalFilename + ".txt";
                try {
                    File.WriteAllText(txtFilename, sb.ToString());
                    count++;
                } catch (Exception e) {
                    var errMsg = "Failed to write chat as text from Url: " + Url + " to '" + txtFilename + "' Reason: " + e.Message;
                    inform(errMsg, true);
                    hadErrors = true;
                }
            }

            // Custom output goes to "<base>_custom.txt". Each message is rendered through
            // GetCustomFormat with the CustomFormat template. A blank template is counted as an
            // error for this format only.
            if (formats.Contains("custom")) {
                string customLogFilename = finalFilename + "_custom.txt";

                if (String.IsNullOrWhiteSpace(CustomFormat)) {
                    var errMsg = "Missing CustomFormat, failed to write custom chat log from " + Url + " to '" + customLogFilename + "'";
                    inform(errMsg, true);
                    hadErrors = true;
                } else {
                    var sb = new StringBuilder(messages.Count + 100);
                    foreach (var m in messages) {
                        sb.AppendLine(m.GetCustomFormat(CustomFormat));
                    }

                    try {
                        File.WriteAllText(customLogFilename, sb.ToString());
                        count++;
                    } catch (Exception e) {
                        var errMsg = "Failed to write chat as text from Url: " + Url + " to '" + customLogFilename + "' Reason: " + e.Message;
                        inform(errMsg, true);
                        hadErrors = true;
                    }
                }
            }

            //inform user
            string openPath = null;
            // Parts are joined with "<br>". For example, one failed write and two successful ones
            // give "At least one error occured while saving chat logs.<br>Finished saving chat for
            // <Url><br>Chat has been saved in 2 files."
            var startMsg = "";
            if (hadErrors)
                startMsg += "At least one error occured while saving chat logs.";

            if (count > 0) {
                startMsg += "<br>Finished saving chat for " + Url;
                if(count == 1) {
                    startMsg += "<br> Chat has been saved.";
                } else
                    startMsg += "<br>Chat has been saved in " + count +" files.";
            } else {
                startMsg += "<br>No chat has been saved for " + Url;
            }
            // The folder is offered only when at least one file exists, which makes inform attach
            // the "Open folder" option.
            if (count > 0)
                openPath = Path.GetDirectoryName(finalFilename);

            // The run counts as failed if any write failed or nothing was saved. finished is true,
            // so Finished is raised here with the outcome.
            inform(startMsg, hadErrors || count == 0, openPath, true);
        }

        /// <summary>
        /// Fills the properties from a JSON command. The defaults given here are IncludeActions
        /// false, Formats "text", CustomFormat "" and InformUser true. DestinationPath gets no
        /// default, so a missing value leads to the default file name template in handleDownload.
        /// </summary>
        public void JSON_Init(Newtonsoft.Json.Linq.JObject parameter) {
            var jobj = parameter as IDictionary<String, JToken>;

            this.Url = CommandFactory_JSON.getPropertyValue<string>(jobj, PARAMETER_URL, null, true);
            this.DestinationPath = CommandFactory_JSON.getPropertyValue<string>(jobj, PARAMETER_DESTINATIONPATH);

            this.IncludeActions = CommandFactory_JSON.getPropertyValue<Boolean>(jobj, PARAMETER_INCLUDE_ACTIONS, false);
            this.Formats = CommandFactory_JSON.getPropertyValue<string>(jobj, PARAMETER_FORMATS, "text");
            this.CustomFormat = CommandFactory_JSON.getPropertyValue<string>(jobj, PARAMETER_CUSTOM_FORMAT, "");
            this.InformUser = CommandFactory_JSON.getPropertyValue<Boolean>(jobj, PARAMETER_INFORMUSER, true);
        }

        /// <summary>
        /// Describes the same keys as JSON_Init for the JSON command interface. DestinationPath is
        /// edited with a file-or-directory selection cell.
        /// </summary>
        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract(Name, "Downloads the chat log of a twitch video", new JSONCommand_Contract.Property[] {
                new JSONCommand_Contract.Property(PARAMETER_URL, "string", "The Url of the recorded live stream or a twitch channel url. If channel url the last recorded livestream of the channel will be used.", required: true),
                new JSONCommand_Contract.Property(PARAMETER_DESTINATIONPATH, "string", "The destination folder/filename where the resolved streams should be saved to. Add \\ or / at the end for folders. If a filename is given and a file with that exact path already exists the old file will be overwritten. Wildcards can be used; details at: https://www.product.example/support#wildcards", required: false, customCell: typeof(FileOrDirectorySelectionCell)),
                new JSONCommand_Contract.Property(PARAMETER_INCLUDE_ACTIONS, "bool", "If true, chat actions like subs and raids are included in the chat log. Default false"),
                new JSONCommand_Contract.Property(PARAMETER_FORMATS, "string", "All formats to save the log in. Can be multiple formats separated by comma. Possible formats are text, custom and json. Full license is necessary for custom and json. Default is text." ),
                new JSONCommand_Contract.Property(PARAMETER_CUSTOM_FORMAT, "string", "If custom format is used this is the template for each message. Following wildcards can be used: {content}, {author_id}, {author_name}, {author_displayname}, {color}, {offset}, {badges} as well as the same datetime wildcards DestinationPath provides ( {date}, {time}, etc. )"),
                new JSONCommand_Contract.Property(PARAMETER_INFORMUSER, "bool", "If true the user gets a message when the download is complete or an error occured. Default is true."),
            });
        }

        public void Cancel() {
        }
    }
}
