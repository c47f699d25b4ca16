/*
 * Carries one contact in the header and, on receipt, passes it to the connection manager for the
 * sending connection. SenderId is kept in step with the attached contact's Id. The receiving
 * constructor copies the header's SenderId into the contact, and setSender overwrites the
 * contact's name and id and then writes it back into the header.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using System;

namespace TeltaVo.Model.Contacts.Messages
{
    public class UpdateContact : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        public const string CONTACT_STRING = "Contact";
        private Contact contact = null;

        /// <summary>
        /// CONTACT_STRING set in the message
        /// </summary>
        [JsonIgnore]
        public Contact Contact
        {
            get
            {
                if (contact != null)
                    return contact;
                // With no header entry, null is returned and nothing is cached.
                if (Header[CONTACT_STRING] == null)
                    return null;
                try
                {
                    // A parse failure is logged and null is returned, so execute skips the update.
                    contact = Header[CONTACT_STRING].ToObject<Contact>();
                }
                catch(Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[CONTACT_STRING].ToString(Formatting.None) + "' Exception was: " + e.Message);

                }
                return contact;
            }
            set
            {
                contact = value;
                // The header gets the contact's JSON, replacing any earlier one.
                Header[CONTACT_STRING] = JObject.FromObject(value);
            }
        }

        /// <summary>
        /// SenderId is read from and written to the attached contact. Reading it throws when the header
        /// holds no contact.
        /// </summary>
        public override string SenderId { get => Contact.Id; set { base.SenderId = value; if (Contact != null) Contact.Id = value; } }

        public UpdateContact(Contact contact) : base(null)
        {
            Contact = contact;
        }

        public UpdateContact(JObject header, byte[] blob = null) : base(header)
        {
            // After the base has read the header, its SenderId replaces the Id inside the contact.
            // A missing SenderId sets both the base value and the contact's Id to null.
            this.SenderId = header["SenderId"] == null ? null : header["SenderId"].ToString();
        }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            // Nothing is updated when the header holds no usable contact.
            if (Contact != null)
                contactManager.updateContact(sender, Contact);
        }

        public void setSender(Contact contact)
        {
            // An attached contact is required here.
            this.Contact.FriendlyName = contact.FriendlyName;
            this.Contact.Id = contact.Id;
            // Assigning the property to itself runs the setter, which writes the changed name and
            // id back into the header.
            this.Contact = Contact;
        }
    }
}
