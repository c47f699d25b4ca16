namespace TeltaVo.Controller.Commands.GUI
{
    using LansaRio;
    using LansaRio.GUI;
    using Newtonsoft.Json.Linq;
    using TeltaVo.Controller.Commands;
    using TeltaVo.Controller;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Model;
    using Model.Contacts;
    using View.Components.DataGridViewCells;
    using Message = TeltaVo.Model.Message;

    /// <summary>
    /// This command creates a popup that informs the user about the current playback status of a selected contact.
    /// This popup usually lasts for less than 5 seconds after showing up.
    /// </summary>
    public class InformAboutContact : ICommand, JSON_Parsable
    {
        public const string PARAM_CONNECTION = "connectionname";
        public const string PARAM_CONTACTID = "contactid";
        public const string PARAM_SHOWTIME = "showtime";

        public static String CommandName = "InformAboutContact";

        /// <summary>
        /// Not used in this file.
        /// </summary>
        public static Dictionary<IntPtr, WindowHelper.ShowWindowCommands> OldWindowStates;
        public static FormWindowState? oldMainWindowState;

        /// <summary>
        /// Name of this command when called in JSON String.
        /// </summary>
        public string Name
        {
            get
            {
                return CommandName;
            }
        }

        /// <summary>
        /// The name of the connection through which the information should be gathered
        /// </summary>
        public string ConnectionName { get; set; }
        /// <summary>
        /// The ID of the contact that should be informed about
        /// </summary>
        public String ContactId { get; set; }

        /// <summary>
        /// The time that the contact-information stays on screen
        /// </summary>
        public int Showtime { get; set; }

        public InformAboutContact()
            : base()
        {

        }

        public InformAboutContact(String connectionName, String contactId, int showtime = -1)
            : this()
        {
            this.ConnectionName = connectionName;
            this.ContactId = contactId;
            this.Showtime = showtime;
        }

        /// <summary>
        /// gets a parameterdict that can be used to call .execute() using the CommandDialog. Info: Does not check validity   
        /// </summary>
        public static Dictionary<String, String> GetParameterDict(String connectionName, String contactId, int showtime = -1)
        {
            // The showtime entry is left out when it is 0 or less, so the default applies.
            Dictionary<String, String> dict = new Dictionary<string, string>()
            {
                {PARAM_CONNECTION, connectionName},
                {PARAM_CONTACTID, contactId}
            };

            if(showtime > 0)
            {
                dict.Add(PARAM_SHOWTIME, showtime.ToString());
            }

            return dict;
            
            
        }


        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> d = parameter;

            ConnectionName = Controller.Commands.CommandFactory_JSON.getPropertyValue<string>(d, PARAM_CONNECTION, null, true);

            ContactId = Controller.Commands.CommandFactory_JSON.getPropertyValue<string>(d, PARAM_CONTACTID, null, true);

            Showtime = Controller.Commands.CommandFactory_JSON.getPropertyValue<int>(d, PARAM_SHOWTIME, -1, false);

        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name,
                "Shows a notification to the user that contains the current streaming status of the given contact.",
                new JSONCommand_Contract.Property(PARAM_CONNECTION, "string", "Name of the connection of the contact", true, typeof(ConnectionSelectionCell)),
                new JSONCommand_Contract.Property(PARAM_CONTACTID, "string", "The id of the contact", true),
                new JSONCommand_Contract.Property(PARAM_SHOWTIME, "int", "The time in seconds till the notification closes itself (default is 5)", false)
            );
        }

        /// <summary>
        /// Executes the command and creates a popup that informs the user about the current playback status of a selected contact.
        /// </summary>
        public void execute()
        {
            int? showtime = Showtime;
            // A showtime of 0 or below becomes null, so Message uses its default duration.
            if (showtime < 1)
                showtime = null;

            Contact c = null;
            // getContact throwing is taken to mean the connection is invalid or not connected.
            try
            {
                c = MainController.getInstance().connectionManager.getContact(this.ConnectionName, this.ContactId);
            }
            catch (Exception)
            {
                // An "offline" note is only shown when both names are given; otherwise the failure
                // is only logged.
                if (!String.IsNullOrWhiteSpace(ConnectionName) && !String.IsNullOrWhiteSpace(ContactId))
                {
                    Message m = new Message(ContactId + " is offline", "The contact " + ContactId + " via " + ConnectionName + " is offline", Message.MessageType.Info, null, showtime);

                    MainController.getInstance().informUser(m);
                }
                    
                MainController.writeDebug(this, "Connection with name '" + this.ConnectionName + "' is either invalid or not connected, ignored");
                return;
            }


            // An unknown contact and the status message "offline" are reported the same way.
            if (c == null || c.Status.StatusMessage == "offline")
            {
                Message m = new Message((c != null ? c.FriendlyName : ContactId) + " is offline", "The contact " + (c != null ? c.ToString() : ContactId) + " via " + ConnectionName + " is offline", Message.MessageType.Info, null, showtime);

                MainController.getInstance().informUser(m);
            }
            else if (c.Status.StreamingStati.Count == 0)
            {
                Message m = new Message(c.FriendlyName + " watches nothing", c + " via " + ConnectionName + " is not watching anything currently", Message.MessageType.Info, null, showtime);

                MainController.getInstance().informUser(m);
            }
            else
            {
                //create the messages content
                String content = c.FriendlyName + " via " + ConnectionName + " is currently watching\n";

                //add every stream that he's watching
                content += "\n";
                foreach (StreamingStatus ss in c.Status.StreamingStati)
                {
                    content += "<b>";
                    // Player status is compared as a text name of the Playerstatus value, so any
                    // other status gets no icon.
                    if (ss.PlayerStatus == System.Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Paused))
                    {
                        content += "<img src=\"!Status_Pause\"></img>";
                    }
                    if (ss.PlayerStatus == System.Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Playing))
                    {
                        content += "<img size=\"16;16\" src=\"!Status_Play\"></img>";
                    }


                    content += ss.CurrentlyWatching + "</b>\n";
                }

                //create the messages title
                String title = c.FriendlyName + " watches ";
                // One stream puts its name in the title, while several streams give a generic
                // title.
                if (c.Status.StreamingStati.Count == 1)
                    title += c.Status.StreamingStati.First().CurrentlyWatching;
                else
                    title += " several streams";

                //create the message
                Message m = new Message(title, content, Message.MessageType.Info, null, showtime);

                MainController.getInstance().informUser(m);
            }
        }

    }
}
