using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Model;
using TeltaVo.Properties;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    /// <summary>
    /// Grid of the current playlist's entries with their status and the entry actions.
    /// </summary>
    public partial class PlaylistManager : UserControl
    {
        public event Action<PlaylistEntry> SelectionChanged;

        private bool _darkmode;
        public bool UseDarkmode
        {
            get { return _darkmode; }
            set
            {
                _darkmode = value;
                Color back = value ? WindowSettings.BackgroundColor_Dark : SystemColors.Window;
                Color fore = value ? WindowSettings.ForegroundColor_Dark : SystemColors.ControlText;
                this.BackColor = back;
                dgv_playlist.BackgroundColor = back;
                dgv_playlist.DefaultCellStyle.BackColor = back;
                dgv_playlist.DefaultCellStyle.ForeColor = fore;
            }
        }

        public bool ShowRecordingTime { get; set; }

        private bool _refreshing;

        private PlaylistEntry _markedEntry;
        public PlaylistEntry MarkedEntry
        {
            get { return _markedEntry; }
            set
            {
                foreach (DataGridViewRow row in dgv_playlist.Rows)
                    row.Selected = row.Tag == value && value != null;
                setMarked(value);
            }
        }

        public PlaylistManager()
        {
            InitializeComponent();
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;
            var playlist = MainController.getInstance().playlistController.CurrentPlaylist;
            playlist.PlaylistChanged += (change) => { if (IsHandleCreated) BeginInvoke(new Action(refreshEntries)); };
            this.HandleCreated += (s, e) => refreshEntries();
            timer_refresh.Start();
        }

        private void setMarked(PlaylistEntry entry)
        {
            if (entry == _markedEntry)
                return;
            _markedEntry = entry;
            if (SelectionChanged != null)
                SelectionChanged(entry);
        }

        private List<PlaylistEntry> getSelectedEntries()
        {
            return dgv_playlist.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => (PlaylistEntry)r.Tag).ToList();
        }

        private void refreshEntries()
        {
            var entries = MainController.getInstance().playlistController.CurrentPlaylist.Entries.ToList();
            PlaylistEntry marked = _markedEntry;
            _refreshing = true;
            dgv_playlist.Rows.Clear();
            foreach (PlaylistEntry entry in entries)
            {
                int index = dgv_playlist.Rows.Add(getStatusImage(entry), entry.FriendlyName, getTimeText(entry));
                dgv_playlist.Rows[index].Tag = entry;
            }
            dgv_playlist.ClearSelection();
            _refreshing = false;
            if (marked != null && entries.Contains(marked))
                MarkedEntry = marked;
            else
                MarkedEntry = entries.Count > 0 ? entries.Last() : null;
        }

        private Image getStatusImage(PlaylistEntry entry)
        {
            if (MainController.getInstance().playerManager.entryIsPlayed(entry))
                return Resources.Status_Play;
            if (entry.CurrentlyCreatingStreamJob)
                return Resources.Status_Load;
            if (entry.IsDownloading)
                return Resources.Status_Pause;
            return Resources.Status_Stopped;
        }

        private string getTimeText(PlaylistEntry entry)
        {
            if (entry.StreamInformation == null)
                return "";
            int seconds = 0;
            if (entry.StreamInformation.IsFixedLength || ShowRecordingTime)
                seconds = entry.Length;
            return seconds > 0 ? TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss") : "";
        }

        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgv_playlist.Rows)
            {
                PlaylistEntry entry = (PlaylistEntry)row.Tag;
                row.Cells[0].Value = getStatusImage(entry);
                row.Cells[1].Value = entry.FriendlyName;
                row.Cells[2].Value = getTimeText(entry);
            }
        }

        private void dgv_playlist_SelectionChanged(object sender, EventArgs e)
        {
            if (_refreshing)
                return;
            var selected = getSelectedEntries();
            setMarked(selected.Count > 0 ? selected.First() : null);
        }

        private void dgv_playlist_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                MainController.getInstance().commandQueue.enqueueCommand(new PlayStream((PlaylistEntry)dgv_playlist.Rows[e.RowIndex].Tag));
        }

        private void dgv_playlist_KeyDown(object sender, KeyEventArgs e)
        {
            var selected = getSelectedEntries();
            if (selected.Count == 0)
                return;
            if (e.KeyCode == Keys.Delete)
                MainController.getInstance().commandQueue.enqueueCommand(new RemovePlaylistEntries(selected));
            else if (e.KeyCode == Keys.Enter)
                MainController.getInstance().commandQueue.enqueueCommand(new PlayStream(selected.First()));
            else
                return;
            e.Handled = true;
        }

        private void dgv_playlist_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex < 0)
                return;
            if (!dgv_playlist.Rows[e.RowIndex].Selected)
            {
                dgv_playlist.ClearSelection();
                dgv_playlist.Rows[e.RowIndex].Selected = true;
            }
            createContextMenu(getSelectedEntries()).Show(Cursor.Position);
        }

        /// <summary>
        /// Serves the entry's stream to other devices over local HTTP and tells the address.
        /// </summary>
        private void provideViaHttp(PlaylistEntry entry, bool asFile)
        {
            var main = MainController.getInstance();
            System.Threading.Tasks.Task.Run(() =>
            {
                entry.createStreamJob();
                if (entry.streamJob == null)
                    return;
                var buffer = entry.streamJob.MainStreamBuffer;
                main.commandQueue.executeBlocking(asFile ? (Controller.Commands.ICommand)new Controller.Commands.Provider.StartProvideViaHttpFile(buffer, null) : new Controller.Commands.Provider.StartStreamConsumer(buffer, false, true));
                main.informUser(new Model.Message("Providing via HTTP", buffer.Consumers.Last().waitTillReadyToConnect(), Model.Message.MessageType.Info));
            });
        }

        private ContextMenuStrip createContextMenu(List<PlaylistEntry> entries)
        {
            var main = MainController.getInstance();
            var cms = new ContextMenuStrip();
            cms.Renderer = new CustomMenuItemRender(UseDarkmode);
            PlaylistEntry entry = entries.First();
            bool single = entries.Count == 1;

            if (single)
                cms.Items.AddRange(Tools.createPlayerContextMenuItems(entry));
            cms.Items.Add(new ToolStripMenuItemEx("Download", Resources.Download, (s, e) =>
            {
                if (single)
                    main.commandQueue.enqueueCommand(new StartDownload_GUI(entry));
                else
                    main.commandQueue.enqueueCommand(new StartDownloadList_GUI(entries));
            }));
            var convert = main.converterManager.getConverterForList_TSMI("Convert", (ev, cs) =>
            {
                foreach (PlaylistEntry pe in entries)
                    main.converterManager.startConversion_GUI(pe, cs);
            }, cs => { });
            if (convert != null)
            {
                convert.Image = Resources.Convert;
                cms.Items.Add(convert);
            }
            if (single)
            {
                var clip = Tools.getClipMenutItemStrip(entry, null, MainController.licenseManagment.HasFullLicense);
                if (clip != null)
                    cms.Items.Add(clip);
            }
            if (single)
            {
                cms.Items.Add(new ToolStripMenuItemEx("Provide via HTTP", null, (s, e) => provideViaHttp(entry, false)));
                cms.Items.Add(new ToolStripMenuItemEx("Provide as file via HTTP", null, (s, e) => provideViaHttp(entry, true)));
                if (main.converterManager.getConverterToEntry().ContainsValue(entry))
                    cms.Items.Add(new ToolStripMenuItemEx("Cancel conversion", null, (s, e) => main.commandQueue.enqueueCommand(new Controller.Commands.Convert.CancelConversion(entry))));
                if (entry.IsDownloading)
                    cms.Items.Add(new ToolStripMenuItemEx("Stop downloading", null, (s, e) => main.commandQueue.enqueueCommand(new StopDownloading(entry))));
            }
            var connections = single ? main.connectionManager.create_PlaylistManager_MenuItem(entry) : main.connectionManager.create_PlaylistManager_MenuItem(entries);
            if (connections != null)
                cms.Items.Add(connections);
            foreach (GuiIntegrated plugin in PluginFactory.getInstance().LoadedPlugins.OfType<GuiIntegrated>())
            {
                var items = plugin.getPlaylistMenuItems(entries.ToArray());
                if (items != null)
                    cms.Items.AddRange(items);
            }

            cms.Items.Add(new ToolStripSeparator());
            if (single)
            {
                int index = entry.getIndex();
                int count = main.playlistController.CurrentPlaylist.Entries.Count;
                cms.Items.Add(new ToolStripMenuItemEx("Move up", null, (s, e) => main.commandQueue.enqueueCommand(new ExchangePlaylistEntries(index, index - 1))) { Enabled = index > 0 });
                cms.Items.Add(new ToolStripMenuItemEx("Move down", null, (s, e) => main.commandQueue.enqueueCommand(new ExchangePlaylistEntries(index, index + 1))) { Enabled = index < count - 1 });
            }
            cms.Items.Add(new ToolStripMenuItemEx("Remove", Resources.Remove, (s, e) => main.commandQueue.enqueueCommand(new RemovePlaylistEntries(entries))));
            cms.Items.Add(new ToolStripMenuItemEx("Clear playlist", null, (s, e) => main.commandQueue.enqueueCommand(new ClearPlaylist())));
            return cms;
        }
    }
}
