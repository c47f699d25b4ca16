/*
 * Network message that sends a favourite or a favourite folder to a contact inside its JSON
 * header. On receipt, it shows that favourite in a dialog on the main window's thread.
 * Attached_Favourite parses the header lazily and caches the result in a field, while its setter
 * writes both the field and the matching header key. setSender stamps the sender id, which execute
 * then uses to look up the sender's friendly name for the dialog.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using TeltaVo.View.Dialogs.Connections;
using System;

namespace TeltaVo.Model.Contacts.Messages
{
    public class SendFavourite : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        /// <summary>
        /// Header key used when the attached value is a single Favourite.
        /// </summary>
        public const string FAVOURITE_STRING = "Favourite";
        /// <summary>
        /// Header key used when the attached value is a FavouriteFolder.
        /// </summary>
        public const string FAVOURITEFOLDER_STRING = "FavouriteFolder";
        /// <summary>
        /// Cache for Attached_Favourite; it stays null until a value is set or a parse succeeds.
        /// </summary>
        private IFavourite favourite = null;

        /// <summary>
        /// Favourite set in the message. Can be any of type Favourite or FavouriteFolder.
        /// When not available null is returned
        /// </summary>
        [JsonIgnore]
        public IFavourite Attached_Favourite
        {
            get
            {
                if (favourite != null)
                    return favourite;

                // With neither key present, null is returned and nothing is cached, so every later
                // read checks the header again.
                if (Header[FAVOURITE_STRING] == null && Header[FAVOURITEFOLDER_STRING] == null)
                    return null;

                try
                {
                    // A parse failure is only logged, so the field keeps its earlier value and the
                    // next read tries to parse again.
                    if (Header[FAVOURITE_STRING] != null)
                    {
                        favourite = Favourite.fromJSON(Header[FAVOURITE_STRING].ToString());
                    }
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[FAVOURITE_STRING].ToString(Formatting.None) + "' Exception was: " + e.Message);
                }

                try
                {
                    // If both keys are present, the folder is parsed second and replaces the
                    // favourite read above.
                    if (Header[FAVOURITEFOLDER_STRING] != null)
                    {
                        favourite = FavouriteFolder.fromJSON(Header[FAVOURITEFOLDER_STRING].ToString());
                    }
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[FAVOURITEFOLDER_STRING].ToString(Formatting.None) + "' Exception was: " + e.Message);
                }
                return favourite;
            }
            set
            {
                // A null value or any other IFavourite type changes only the cache and leaves the
                // header as it was.
                favourite = value;
                if (value is Favourite)
                    Header[FAVOURITE_STRING] = (value as Favourite).toJSON();
                if (value is FavouriteFolder)
                    Header[FAVOURITEFOLDER_STRING] = (value as FavouriteFolder).toJSON();
            }
        }


        public string Comment
        {
            get;
            set;
        }

        public SendFavourite(IFavourite favourite, string comment) : base(null)
        {
            Comment = comment;
            Attached_Favourite = favourite;
        }

        /// <summary>
        /// Incoming side: the favourite and the comment come from the header, and the blob is
        /// ignored.
        /// </summary>
        public SendFavourite(JObject header, byte[] blob = null) : base(header)
        {

        }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            // The favourite is parsed here on the calling thread, and the lambda captures the
            // parsed object instead of parsing on the UI thread.
            IFavourite temp = Attached_Favourite;
            // BeginInvoke queues the dialog and returns without waiting for it.
            MainWindow.WindowInstance.BeginInvoke(
                            new System.Action(() =>
                            {
                                ReceiveFavouriteDialog dia = new ReceiveFavouriteDialog();
                                dia.TopMost = MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
                                dia.ConnectionName = sender.ConnectionSettings.ConnectionName;
                                dia.SenderId = SenderId;
                                dia.Comment = Comment; ;
                                dia.ReceivedFavourite = temp;
                                try
                                {
                                    // Any failure, such as a connection missing from the map or no
                                    // contact with this id, is swallowed, so the dialog still
                                    // opens without a friendly name.
                                    dia.SenderFriendlyName = contactManager.getConnectionsAndContacts()[sender].Find((con) => { return con.Id == SenderId; }).FriendlyName;
                                }
                                catch (Exception) { }
                                dia.Show();
                            }));
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
