/*
 * Carries a connection's full contact list as a JSON array in the header. On receipt, it hands the
 * list to the connection manager for the sending connection. The list is parsed lazily and cached,
 * and the setter writes both the cache and the header.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model.Contacts.Messages
{
    public class UpdateAllContacts : NetworkMessage, IExecutableMessage
    {
        private List<Contact> contacts = null;
        public const string CONTACTS_STRING = "Contacts";
        /// <summary>
        /// CONTACTS_STRING sent with message
        /// </summary>
        [JsonIgnore]
        public List<Contact> Contacts
        {
            get
            {
                if (contacts != null)
                    return contacts;
                // A missing key gives a new empty list on every read, and it is not cached.
                if (Header[CONTACTS_STRING] == null)
                    return new List<Contact>();
                try
                {
                    // If parsing fails, the failure is logged and null is returned, so execute
                    // skips the update and later reads try again.
                    contacts = Header[CONTACTS_STRING].ToObject<List<Contact>>();

                }
                catch(Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[CONTACTS_STRING].ToString(Formatting.None) + "' Exception was: " + e.Message);
                }
                return contacts;
            }
            set
            {
                contacts = value;
                // The list is stored in the header as a JSON array built from the objects.
                JArray just_to_be_save = JArray.FromObject(value);
                Header[CONTACTS_STRING] = just_to_be_save;
            }
        }

        public UpdateAllContacts(List<Contact> contacts) : base(null)
        {
            Contacts = contacts;
        }

        public UpdateAllContacts(JObject header, byte[] blob = null) : base(header)
        {

        }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            // A missing key still calls updateContacts, with an empty list; only a failed parse
            // skips it.
            if (Contacts != null)
                contactManager.updateContacts(sender, Contacts);
        }
    }
}
