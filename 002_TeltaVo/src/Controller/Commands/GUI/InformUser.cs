/*
 * Command that shows a notification built from a title, optional HTML content, an optional stream
 * URL and an optional display time; it is also callable as a JSON command. Without a stream URL it
 * sends a plain info message. With one, it fetches the stream's status asynchronously and, in the
 * callback, adds stream details and action buttons before sending. getStreamHtml turns that status
 * into HTML, and GetParameterDict builds the matching string parameters under the keys JSON_Init
 * reads.
 */
using LansaRio.GUI;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.Plugins.EventSources;
using TeltaVo.Controller.Tools;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.GUI
{
    public class InformUser : ICommand,JSON_Parsable
    {
        /// <summary>
        /// Parameter keys shared by JSON_Init, getContract and GetParameterDict, so a key changed
        /// here changes all three.
        /// </summary>
        public const string PARAM_TITLE = "title";
        public const string PARAM_CONTENT = "content";
        public const string PARAM_STREAMURL = "streamUrl";
        public const string PARAM_SHOWTIME = "showtime";

        public static Dictionary<IntPtr, WindowHelper.ShowWindowCommands> OldWindowStates;
        public static FormWindowState? oldMainWindowState;

        public string Name
        {
            get { return CommandName; }
        }
       /// <summary>
       /// Static, so the command name can be read without an instance; Name returns it.
       /// </summary>
       public static string CommandName = "InformUser";

       public string Title { get; set; }
       public string Content { get; set; }
       public string StreamUrl { get; set; }
       /// <summary>
       /// Seconds until the notification closes; values below 1 mean no time is passed to the
       /// message.
       /// </summary>
       public int Showtime { get; set; }

       public InformUser()
        {
        }
        public InformUser(string title,string content=null,string streamUrl=null,int showtime=-1)
            :this()
        {
            Title = title;
            Content = content;
            StreamUrl = streamUrl;
            Showtime = showtime;
        }

        /// <summary>
        /// Optional values are left out when null, and showtime is left out when 0 or less.
        /// Example: ("Live", null, url, 0) gives only the title and streamUrl keys, while showtime
        /// 10 adds "10". The title is added even if null.
        /// </summary>
        public static Dictionary<String, String> GetParameterDict(string title, string content = null, string streamUrl = null, int showtime = -1){
            var parameters = new Dictionary<string, string>();
            parameters.Add(PARAM_TITLE, title);
            if (content != null)
                parameters.Add(PARAM_CONTENT, content);
            if (streamUrl != null)
                parameters.Add(PARAM_STREAMURL, streamUrl);
            if (showtime > 0)
                parameters.Add(PARAM_SHOWTIME, showtime.ToString());

            return parameters;
        }

        public void JSON_Init(JObject parameter)
        {
            var paramDict = (IDictionary<string, JToken>)parameter;
            

            Title = CommandFactory_JSON.getPropertyValue<string>(paramDict, PARAM_TITLE, required: true);
            Content = CommandFactory_JSON.getPropertyValue<string>(paramDict, PARAM_CONTENT);
            StreamUrl = CommandFactory_JSON.getPropertyValue<string>(paramDict, PARAM_STREAMURL);
            // A missing showtime becomes -1, which execute treats as not set.
            Showtime = CommandFactory_JSON.getPropertyValue<int>(paramDict, PARAM_SHOWTIME, defaultValue: -1);
        }


        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name,"Shows a notification to the user.",
                new JSONCommand_Contract.Property(PARAM_TITLE,"string","The title of the notification",required:true),
                new JSONCommand_Contract.Property(PARAM_CONTENT, "string", "The html formatted content of the notification"),
                new JSONCommand_Contract.Property(PARAM_STREAMURL, "string", "If given, streaminfo as well as stream options like play are shown in the notification"),
                new JSONCommand_Contract.Property(PARAM_SHOWTIME, "int", "The time in seconds till the notification closes itself (default is 5)"));
        }

        public void execute()
        {
            int? showtime = Showtime;
            // Example: -1 or 0 become null, so Message gets no show time; 7 stays 7.
            if (showtime < 1)
                showtime = null;

            if (StreamUrl == null)
            {
                Message msg = new Message(Title,Content ?? "",Message.MessageType.Info,showTime:showtime);
                MainController.getInstance().informUser(msg);
            }
            else
            {
                // The message is built and sent inside this callback, once GetHTMLInfo_Async hands
                // over the stream status.
                StreamInfoFactory.GetHTMLInfo_Async(StreamUrl, (StreamStatus result) =>
                {
                    string content = "";
                    // User content comes first, separated from the stream block by two line
                    // breaks; blank content is dropped.
                    if (!String.IsNullOrWhiteSpace(Content))
                        content = Content + "<br><br>";

                    content += getStreamHtml(result);
                    List<MessageOption> options=null;

                    // An offline stream gets only the option that removes its notification task.
                    // An online one also gets play and add-to-playlist, which enqueue
                    // ResolveAndPlay or ResolveURL on the command queue.
                    if(result.IsOffline)
                    {
                        options = new List<MessageOption>{
                            new MessageOption("Don't show again",()=> {
                                 // Removing the task is followed by saving the task manager's
                                 // settings, so the removal is stored.
                                 StreamOnlineChecker.RemoveNotificationTask(StreamUrl); MainController.getInstance().taskManager.saveSettings();},"Don't show again",MessageOption.OptionType.NotRecommended)
                        };
                    }
                    else{
                        options = new List<MessageOption>{
                            new MessageOption("play",()=> MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(StreamUrl)),"Play"),
                            new MessageOption("add to playlist",()=> MainController.getInstance().commandQueue.enqueueCommand(new Resolving.ResolveURL(StreamUrl)),"Add to playlist"),
                            new MessageOption("Don't show again",()=> {
                                 StreamOnlineChecker.RemoveNotificationTask(StreamUrl); MainController.getInstance().taskManager.saveSettings();},"Don't show again",MessageOption.OptionType.NotRecommended)
                        };
                    }
                    Message msg = new Message(Title, content, Message.MessageType.Info, showTime: showtime,options:options);
                    MainController.getInstance().informUser(msg);
                }
                );
            }
        }

        /// <summary>
        /// Builds the stream part of the notification. It starts with a URL heading when the stream
        /// is offline and has no channel name, then adds either an icon table or plain title and
        /// channel lines, and ends with the description.
        /// </summary>
        public string getStreamHtml(StreamStatus si)
        {

            string result = "";
            if (si.IsOffline && String.IsNullOrWhiteSpace(si.ChannelName))
                result += "<b style=\"font-size: large;\">" + HttpUtility.HtmlEncode(StreamUrl) + "</b><br>";
            
            // With an icon, a two-row table shows the icon beside the channel name, or the title
            // if that is null, above the title.
            if (si.IconUrl != null)
            {
                string template = @"
                <table style=""width:100%;height:52px;"">
                    <tr>
                        <td rowspan=""2"" style=""width:52px;"">
                            <img style=""width:50px;height:50px;padding:1px;"" src=""" + HttpUtility.HtmlAttributeEncode(si.IconUrl) + @"""></img>
                        </td>
                        <td>
                            <b style=""font-size: large;"">" + HttpUtility.HtmlEncode(si.ChannelName ?? si.Title) + @"</b>
                        </td>
                    </tr>
                    <tr>
                        <td>
                            <b>" + HttpUtility.HtmlEncode(si.Title) + @"</b>
                        </td>
                    </tr>
                </table><br>";

                // CRLF line breaks of the verbatim template are removed so the HTML comes out as
                // one line.
                result += template.Replace("\r\n", "");
            }
            else
            {
                // Without an icon, the title and the channel name are each shown only when not
                // blank.
                if (!String.IsNullOrWhiteSpace(si.Title))
                    result += "<b style=\"font-size: large;\">" + HttpUtility.HtmlEncode(si.Title) + "</b><br>";
                if (!String.IsNullOrWhiteSpace(si.ChannelName))
                    result += "<b>" + HttpUtility.HtmlEncode(si.ChannelName) + "</b><br>";
            }
                

            result += si.Description;

            return result;
        }
    }
}
