/*
 * Stores a player id, connection id, contact id and SendFromEnd flag. On execute it starts a
 * background task that looks up the contact and tells the user when it is unavailable.
 */
using TeltaVo.Model.Contacts;

namespace TeltaVo.Controller.Commands.Connections
{
    public class ShareStream_Request : ICommand
    {
        #region ICommand-Impl

        public string Name
        {
            get
            {
                return "ShareStream_Request";
            }
        }

        #endregion ICommand-Impl

        public int PlayerId { get; set; }
        public string ConnectionId { get; set; }
        public string ContactId { get; set; }
        public bool SendFromEnd { get; set; }

        /// <summary>
        /// Needed for JSON
        /// </summary>
        public ShareStream_Request()
        {
        }

        public ShareStream_Request(int playerId, string connectionId, string contactId, bool sendFromEnd = false)
        {
            this.ContactId = contactId;
            this.ConnectionId = connectionId;
            this.PlayerId = playerId;
            this.SendFromEnd = sendFromEnd;
        }

        public void execute()
        {
            System.Threading.Tasks.Task.Run(() =>
                {
                    // The null check keeps an already named pool thread from being renamed.
                    if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "Waiting to accept Streamshare";
                    Contact theContact = MainController.getInstance().connectionManager.getContact(this.ConnectionId, this.ContactId);
                    // Execute has already returned when this check runs, so an unknown contact is
                    // reported through informUser rather than to the caller.
                    if (theContact == null)
                    {
                        MainController.getInstance().informUser(new Model.Message("Invalid receiver given", "No receiver with id " + this.ContactId + " via connection " + ConnectionId + " is available.", Model.Message.MessageType.Error));
                        return;
                    }
                });
        }
    }
}
