namespace TeltaVo.Plugins.Connection {
    partial class NetworkConnection_Settings_GUI {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkConnection_Settings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_IPAddress = new System.Windows.Forms.TextBox();
            this.tb_port = new System.Windows.Forms.TextBox();
            this.cb_internet = new System.Windows.Forms.CheckBox();
            this.cb_Server = new System.Windows.Forms.CheckBox();
            this.l_address = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ll_UPnP = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // tb_IPAddress
            // 
            this.tb_IPAddress.Location = new System.Drawing.Point(110, 121);
            this.tb_IPAddress.Name = "tb_IPAddress";
            this.tb_IPAddress.Size = new System.Drawing.Size(127, 20);
            this.tb_IPAddress.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_IPAddress, "If acting as server this is its local ip address,\r\notherwise the address of the " +
        "server to connect to");
            this.tb_IPAddress.TextChanged += new System.EventHandler(this.tb_IPAddress_TextChanged);
            // 
            // tb_port
            // 
            this.tb_port.Location = new System.Drawing.Point(278, 121);
            this.tb_port.MaxLength = 6;
            this.tb_port.Name = "tb_port";
            this.tb_port.Size = new System.Drawing.Size(64, 20);
            this.tb_port.TabIndex = 3;
            this.toolTip1.SetToolTip(this.tb_port, "The servers port");
            this.tb_port.TextChanged += new System.EventHandler(this.tb_port_TextChanged);
            this.tb_port.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_port_KeyPress);
            // 
            // cb_internet
            // 
            this.cb_internet.AutoSize = true;
            this.cb_internet.Location = new System.Drawing.Point(110, 91);
            this.cb_internet.Name = "cb_internet";
            this.cb_internet.Size = new System.Drawing.Size(170, 17);
            this.cb_internet.TabIndex = 6;
            this.cb_internet.Text = "Enable connection via internet";
            this.toolTip1.SetToolTip(this.cb_internet, "Activate this option to make the server available via an internet connection.\r\nF" +
        "or this to work UPNP must be activated in your router.");
            this.cb_internet.UseVisualStyleBackColor = true;
            this.cb_internet.Visible = false;
            this.cb_internet.CheckedChanged += new System.EventHandler(this.cb_internet_CheckedChanged);
            // 
            // cb_Server
            // 
            this.cb_Server.AutoSize = true;
            this.cb_Server.Location = new System.Drawing.Point(17, 91);
            this.cb_Server.Name = "cb_Server";
            this.cb_Server.Size = new System.Drawing.Size(87, 17);
            this.cb_Server.TabIndex = 0;
            this.cb_Server.Text = "act as server";
            this.cb_Server.UseVisualStyleBackColor = true;
            this.cb_Server.CheckedChanged += new System.EventHandler(this.cb_Server_CheckedChanged);
            // 
            // l_address
            // 
            this.l_address.AutoSize = true;
            this.l_address.Location = new System.Drawing.Point(14, 124);
            this.l_address.Name = "l_address";
            this.l_address.Size = new System.Drawing.Size(81, 13);
            this.l_address.TabIndex = 2;
            this.l_address.Text = "Server address:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(243, 124);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Port:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(333, 65);
            this.label2.TabIndex = 5;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // ll_UPnP
            // 
            this.ll_UPnP.AutoSize = true;
            this.ll_UPnP.Location = new System.Drawing.Point(284, 92);
            this.ll_UPnP.Name = "ll_UPnP";
            this.ll_UPnP.Size = new System.Drawing.Size(58, 13);
            this.ll_UPnP.TabIndex = 7;
            this.ll_UPnP.TabStop = true;
            this.ll_UPnP.Text = "(via UPnP)";
            this.ll_UPnP.Visible = false;
            this.ll_UPnP.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_UPnP_LinkClicked);
            // 
            // NetworkConnection_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ll_UPnP);
            this.Controls.Add(this.cb_internet);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_port);
            this.Controls.Add(this.l_address);
            this.Controls.Add(this.tb_IPAddress);
            this.Controls.Add(this.cb_Server);
            this.Name = "NetworkConnection_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 164);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_Server;
        private System.Windows.Forms.TextBox tb_IPAddress;
        private System.Windows.Forms.Label l_address;
        private System.Windows.Forms.TextBox tb_port;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cb_internet;
        private System.Windows.Forms.LinkLabel ll_UPnP;
    }
}
