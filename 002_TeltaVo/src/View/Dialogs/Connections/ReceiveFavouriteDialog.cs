using System;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Favourites;
using TeltaVo.Controller.Commands.Settings;
using TeltaVo.Model;

namespace TeltaVo.View.Dialogs.Connections
{
    /// <summary>
    /// Shows a favourite sent by a contact and lets the user keep or play it.
    /// </summary>
    public partial class ReceiveFavouriteDialog : Form
    {
        private IFavourite _favourite;

        public string ConnectionName { get; set; }
        public string SenderId { get; set; }
        public string SenderFriendlyName { get; set; }
        public string Comment { get; set; }

        public IFavourite ReceivedFavourite
        {
            get { return _favourite; }
            set
            {
                _favourite = value;
                b_add.Enabled = b_play.Enabled = value != null;
            }
        }

        public ReceiveFavouriteDialog()
        {
            InitializeComponent();
        }

        private void ReceiveFavouriteDialog_Load(object sender, EventArgs e)
        {
            string favText = "-";
            if (_favourite is Favourite) favText = _favourite.Name + "\r\n" + ((Favourite)_favourite).Address;
            else if (_favourite != null) favText = _favourite.Name + " (folder)";
            tb_info.Text = (SenderFriendlyName ?? SenderId) + " (" + ConnectionName + ") sent you a favourite:\r\n" + favText
                + (String.IsNullOrWhiteSpace(Comment) ? "" : "\r\n\r\nComment:\r\n" + Comment);
        }

        private void b_add_Click(object sender, EventArgs e)
        {
            if (!MainController.licenseManagment.HasFullLicense && MainSettings.getCurrent().Favourites.Favourites.Count > 1)
            {
                MessageBox.Show(this, "Only two favourites can be added in free version", "Missing full license");
                return;
            }
            MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings(new InsertFavourite(_favourite)));
            Close();
        }

        private void b_play_Click(object sender, EventArgs e)
        {
            MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(_favourite));
            Close();
        }
    }
}
