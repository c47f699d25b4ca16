using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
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
            var root = createNode(favourites);
            root.Text = "Favourites";
            tv_favourites.Nodes.Add(root);
            root.Expand();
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
            var parentNode = node.Parent;
            int nodeIndex = node.Index + direction;
            list.Remove(node.Tag);
            list.Insert(index, node.Tag);
            parentNode.Nodes.Remove(node);
            parentNode.Nodes.Insert(nodeIndex, node);
            tv_favourites.SelectedNode = node;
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
