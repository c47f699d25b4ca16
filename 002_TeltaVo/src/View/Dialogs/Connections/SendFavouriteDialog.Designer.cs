namespace TeltaVo.View.Dialogs.Connections
{
    partial class SendFavouriteDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.l_favourite = new System.Windows.Forms.Label();
            this.cb_favourite = new System.Windows.Forms.ComboBox();
            this.l_connection = new System.Windows.Forms.Label();
            this.cb_connection = new System.Windows.Forms.ComboBox();
            this.l_contact = new System.Windows.Forms.Label();
            this.cb_contact = new System.Windows.Forms.ComboBox();
            this.l_comment = new System.Windows.Forms.Label();
            this.tb_comment = new System.Windows.Forms.TextBox();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.l_favourite.AutoSize = true;
            this.l_favourite.Location = new System.Drawing.Point(12, 15);
            this.l_favourite.Text = "Favourite:";
            this.cb_favourite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_favourite.Location = new System.Drawing.Point(90, 12);
            this.cb_favourite.Size = new System.Drawing.Size(250, 21);
            this.cb_favourite.TabIndex = 0;
            this.cb_favourite.DisplayMember = "Name";
            this.l_connection.AutoSize = true;
            this.l_connection.Location = new System.Drawing.Point(12, 42);
            this.l_connection.Text = "Connection:";
            this.cb_connection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_connection.Location = new System.Drawing.Point(90, 39);
            this.cb_connection.Size = new System.Drawing.Size(250, 21);
            this.cb_connection.TabIndex = 1;
            this.cb_connection.SelectedIndexChanged += new System.EventHandler(this.cb_connection_SelectedIndexChanged);
            this.cb_connection.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cb_connection_Format);
            this.cb_connection.FormattingEnabled = true;
            this.l_contact.AutoSize = true;
            this.l_contact.Location = new System.Drawing.Point(12, 69);
            this.l_contact.Text = "Contact:";
            this.cb_contact.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_contact.Location = new System.Drawing.Point(90, 66);
            this.cb_contact.Size = new System.Drawing.Size(250, 21);
            this.cb_contact.TabIndex = 2;
            this.cb_contact.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cb_contact_Format);
            this.cb_contact.FormattingEnabled = true;
            this.l_comment.AutoSize = true;
            this.l_comment.Location = new System.Drawing.Point(12, 96);
            this.l_comment.Text = "Comment:";
            this.tb_comment.Location = new System.Drawing.Point(90, 93);
            this.tb_comment.Multiline = true;
            this.tb_comment.Size = new System.Drawing.Size(250, 60);
            this.tb_comment.TabIndex = 3;
            this.b_ok.Location = new System.Drawing.Point(12, 162);
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 4;
            this.b_ok.Text = "send";
            this.b_ok.Click += new System.EventHandler(this.b_ok_Click);
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Click += (s, e) => this.Close();
            this.b_cancel.Location = new System.Drawing.Point(265, 162);
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 5;
            this.b_cancel.Text = "cancel";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_cancel;
            this.ClientSize = new System.Drawing.Size(352, 197);
            this.Controls.Add(this.l_favourite);
            this.Controls.Add(this.cb_favourite);
            this.Controls.Add(this.l_connection);
            this.Controls.Add(this.cb_connection);
            this.Controls.Add(this.l_contact);
            this.Controls.Add(this.cb_contact);
            this.Controls.Add(this.l_comment);
            this.Controls.Add(this.tb_comment);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.b_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendFavouriteDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Send favourite";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_favourite;
        private System.Windows.Forms.ComboBox cb_favourite;
        private System.Windows.Forms.Label l_connection;
        private System.Windows.Forms.ComboBox cb_connection;
        private System.Windows.Forms.Label l_contact;
        private System.Windows.Forms.ComboBox cb_contact;
        private System.Windows.Forms.Label l_comment;
        private System.Windows.Forms.TextBox tb_comment;
        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
    }
}
