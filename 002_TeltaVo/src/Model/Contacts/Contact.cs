/*
 * Holds a contact's ID, display name and status, and can turn them into a JSON object or an
 * independent copy. Both operations hand the nested status to ContactStatus's matching method.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Contacts
{
    public class Contact
    {
        public string Id { get; set; }
        public string FriendlyName { get; set; }

        public ContactStatus Status { get; set; }

        public JObject getJsonObj()
        {
            return new JObject()
            {
                { "Id", JToken.FromObject(Id) },
                { "FriendlyName", JToken.FromObject(FriendlyName) },
                { "Status", Status.getJsonObj() }
            };
        }

        public Contact getDeepCopy()
        {
            // Strings are immutable and can be shared, so only Status needs a deep copy to keep
            // the two contacts' stream lists apart.
            return new Contact() { Id = Id, FriendlyName = FriendlyName, Status = Status.getDeepCopy() };                 
        }
    }
}
