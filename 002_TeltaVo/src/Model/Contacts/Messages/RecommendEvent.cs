/*
 * Carries an event recommendation between contacts: a URL, an event name, a start time in UTC and
 * a comment. When it is received, it shows the event to the user with options that schedule a task
 * for it. The sender builds it with the four-value constructor. The receiver gets it through the
 * header constructor. execute then looks up the sender's friendly name in the connection manager,
 * checks the license and posts a Message through MainController.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo;
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Plugins.Connection;
using TeltaVo.Plugins.EventSources;
using System;
using System.Collections.Generic;
using System.Net;

namespace TeltaVo.Model.Contacts.Messages
{
    public class RecommendEvent : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        public String URL { get; set; }
        public String Eventname { get; set; }
        public DateTime StartTime { get; set; }
        public String Comment { get; set; }

        public RecommendEvent(String url, String eventname, DateTime time, String comment)
            : base(null)
        {
            this.Comment = comment;
            this.URL = url;
            this.Eventname = eventname;
            // Start times are stored in UTC so that sender and receiver agree on the instant. A
            // Local or Unspecified value is converted as local time, e.g. 20:00 local at UTC+2
            // becomes 18:00 UTC.
            if (time.Kind != DateTimeKind.Utc)
                time = time.ToUniversalTime();
            this.StartTime = time;
        }

        public RecommendEvent(JObject header, byte[] blob = null)
            : base(header)
        { }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            var connectionsAndContacts = contactManager.getConnectionsAndContacts();
            // The contact is looked up only in the list for the connection the message arrived on.
            // A missing connection or an unknown SenderId falls back to a placeholder name.
            var senderContact = connectionsAndContacts.ContainsKey(sender) ? connectionsAndContacts[sender].Find(con => con.Id == SenderId) : null;
            var senderName = senderContact != null ? senderContact.FriendlyName : "Unknown contact";
            // Without a full license the user is only told that a recommendation arrived, and no
            // task options are offered.
            if (!MainController.licenseManagment.HasFullLicense)
            {
                var message2 = new Message("An event was recommended to you by " + senderName,
                "<div style=\"color:red;\">" + "Get a full license to receive recommendations" + "<br></div>",
                Message.MessageType.Info,
                showTime: 35);
                MainController.getInstance().informUser(message2);
                return;
            }
            var options = new List<MessageOption>{
                    new MessageOption("start player", () =>
                    {
                        AddTask.DoIt(DateTimeChecker.GetDefaultTaskwrapper(this.StartTime, this.URL, this.Eventname, new Macro("ResolveAndPlay", new Dictionary<string, string> { { "URL", this.URL } })));
                    }, "start player"),
                    new MessageOption("remind me", () =>
                    {
                        AddTask.DoIt(DateTimeChecker.GetDefaultTaskwrapper(this.StartTime, this.URL, this.Eventname,null));
                    }, "remind me"),
                    new MessageOption("remind me before", () =>
                    {
                        // Schedules the same task one minute earlier, e.g. a start of 20:00 gives
                        // a reminder at 19:59.
                        AddTask.DoIt(DateTimeChecker.GetDefaultTaskwrapper(this.StartTime-TimeSpan.FromMinutes(1), this.URL, this.Eventname,null));
                    }, "remind me before"),
                };
            // Each value is HTML-encoded because the body is rendered as markup. The stored UTC
            // start time is converted back to local time for display.
            var newString = "<div><b>" + WebUtility.HtmlEncode(this.Eventname) + "</b><br>on " + WebUtility.HtmlEncode(this.StartTime.ToLocalTime().ToString()) + "<br>at " + WebUtility.HtmlEncode(this.URL);
            if (!String.IsNullOrWhiteSpace(this.Comment))
                newString += "<br><br>" + WebUtility.HtmlEncode(this.Comment);
            newString += "<br><br>You can add following tasks for the event:<br></div>";
            var message = new Message("Following event was recommended by " + senderName,
                newString,
                Message.MessageType.Info,
                showTime: 35,
                options: options);
            MainController.getInstance().informUser(message);
        }

        public void setSender(Contact contact)
        {
            this.SenderId = contact.Id;
        }
    }
}
