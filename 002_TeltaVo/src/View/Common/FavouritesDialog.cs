using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Favourites;
using TeltaVo.Model;

namespace TeltaVo.View.Common
{
    public partial class FavouritesDialog : Form
    {
        public FavouriteFolder Result { get; private set; }

        public bool UseDarkmode
        {
            get { return BackColor == WindowSettings.BackgroundColor_Dark; }
            set
            {
                BackColor = tv_favourites.BackColor = pg_favourite.ViewBackColor = value ? WindowSettings.BackgroundColor_Dark : SystemColors.Window;
                ForeColor = tv_favourites.ForeColor = pg_favourite.ViewForeColor = value ? WindowSettings.ForegroundColor_Dark : SystemColors.ControlText;
            }
        }

        public FavouritesDialog(FavouriteFolder favourites)
        {
            InitializeComponent();
            Result = favourites;
            reload(null);
        }

        private void reload(object selected)
        {
            tv_favourites.Nodes.Clear();
            var root = createNode(Result);
            root.Text = "Favourites";
            tv_favourites.Nodes.Add(root);
            tv_favourites.ExpandAll();
            tv_favourites.SelectedNode = find(root, selected) ?? root;
        }

        private TreeNode find(TreeNode node, object tag)
        {
            if (node.Tag == tag) return node;
            foreach (TreeNode n in node.Nodes)
            {
                var res = find(n, tag);
                if (res != null) return res;
            }
            return null;
        }

        /// <summary>
        /// Runs a favourite command on the edited copy through the command queue and shows the tree again.
        /// </summary>
        private void run(ICommand command, object selected)
        {
            var ex = MainController.getInstance().commandQueue.executeBlocking(command);
            if (ex != null) MessageBox.Show(this, ex.Message, command.Name);
            reload(selected);
        }

        private FavouriteFolder SelectedFolder
        {
            get
            {
                var node = tv_favourites.SelectedNode ?? tv_favourites.Nodes[0];
                return (node.Tag as FavouriteFolder) ?? (FavouriteFolder)node.Parent.Tag;
            }
        }

        private TreeNode createNode(IFavourite fav)
        {
            var node = new TreeNode(fav.Name) { Tag = fav };
            var folder = fav as FavouriteFolder;
            if (folder != null)
            {
                foreach (var sub in folder.SubFolders) node.Nodes.Add(createNode(sub));
                foreach (var f in folder.Favourites) node.Nodes.Add(createNode(f));
            }
            return node;
        }

        private IList getSiblingList(TreeNode node)
        {
            var parent = (FavouriteFolder)node.Parent.Tag;
            if (node.Tag is FavouriteFolder) return parent.SubFolders;
            return parent.Favourites;
        }

        private void move(int direction)
        {
            var node = tv_favourites.SelectedNode;
            if (node == null || node.Parent == null) return;
            var list = getSiblingList(node);
            int index = list.IndexOf(node.Tag) + direction;
            if (index < 0 || index >= list.Count) return;
            if (node.Tag is Favourite)
            {
                run(new ExchangeFavourite(Result, (Favourite)node.Tag, (FavouriteFolder)node.Parent.Tag, index), node.Tag);
                return;
            }
            list.Remove(node.Tag);
            list.Insert(index, node.Tag);
            reload(node.Tag);
        }

        private void tv_favourites_AfterSelect(object sender, TreeViewEventArgs e)
        {
            pg_favourite.SelectedObject = e.Node.Tag is Favourite ? e.Node.Tag : null;
            b_remove.Enabled = b_up.Enabled = b_down.Enabled = e.Node.Parent != null;
        }

        private void tv_favourites_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            e.CancelEdit = e.Node.Parent == null;
        }

        private void tv_favourites_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(e.Label)) { e.CancelEdit = true; return; }
            ((IFavourite)e.Node.Tag).Name = e.Label;
            pg_favourite.Refresh();
        }

        private void pg_favourite_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            var node = tv_favourites.SelectedNode;
            if (node != null) node.Text = ((IFavourite)node.Tag).Name;
        }

        private void b_remove_Click(object sender, EventArgs e)
        {
            var node = tv_favourites.SelectedNode;
            if (node == null || node.Parent == null) return;
            FavouriteFolder.remove((IFavourite)node.Tag, Result);
            node.Remove();
        }

        private void tv_favourites_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (((TreeNode)e.Item).Parent != null) DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void tv_favourites_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// A favourite dropped on a folder moves to its end, dropped on a favourite it takes that one's place;
        /// a folder moves into the folder it is dropped on.
        /// </summary>
        private void tv_favourites_DragDrop(object sender, DragEventArgs e)
        {
            var node = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var target = tv_favourites.GetNodeAt(tv_favourites.PointToClient(new Point(e.X, e.Y)));
            if (node == null || target == null || target == node) return;
            var folder = target.Tag as FavouriteFolder;
            if (node.Tag is Favourite)
            {
                var fav = (Favourite)node.Tag;
                if (folder != null)
                    run(new ExchangeFavourite(Result, fav, folder), fav);
                else
                {
                    var dest = (FavouriteFolder)target.Parent.Tag;
                    run(new ExchangeFavourite(Result, fav, dest, dest.Favourites.IndexOf((Favourite)target.Tag)), fav);
                }
            }
            else if (folder != null && !target.FullPath.StartsWith(node.FullPath + tv_favourites.PathSeparator))
                run(new ExchangeFavouriteFolder(Result, (FavouriteFolder)node.Tag, folder), node.Tag);
        }

        private void b_newFolder_Click(object sender, EventArgs e)
        {
            var folder = new FavouriteFolder() { Name = "new folder" };
            run(new InsertFavourite(folder, SelectedFolder), folder);
        }

        private void b_import_Click(object sender, EventArgs e)
        {
            var dia = new OpenFileDialog() { Filter = "Favourites (*.json)|*.json|All files (*.*)|*.*" };
            if (dia.ShowDialog(this) == DialogResult.OK)
                run(new ImportFavouriteFolder(dia.FileName, SelectedFolder), SelectedFolder);
        }

        private void b_export_Click(object sender, EventArgs e)
        {
            var dia = new SaveFileDialog() { Filter = "Favourites (*.json)|*.json", FileName = "favourites.json" };
            if (dia.ShowDialog(this) != DialogResult.OK) return;
            var tag = tv_favourites.SelectedNode == null ? Result : tv_favourites.SelectedNode.Tag;
            run(tag is Favourite ? new ExportFavouriteFile(dia.FileName, (Favourite)tag) : new ExportFavouriteFile(dia.FileName, (FavouriteFolder)tag), tag);
        }

        private void b_up_Click(object sender, EventArgs e)
        {
            move(-1);
        }

        private void b_down_Click(object sender, EventArgs e)
        {
            move(1);
        }
    }
}
