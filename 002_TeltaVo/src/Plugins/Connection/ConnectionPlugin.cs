using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Connection
{
    /// <summary>
    /// Plugin that keeps a network link to contacts and exchanges messages with them.
    /// </summary>
    public interface ConnectionPlugin : Plugin
    {
        /// <summary>
        /// Raised when the link closes.
        /// </summary>
        event EventHandler closedConnection;
        event EventHandler establishedConnection;
        /// <summary>
        /// Raised for every incoming message.
        /// </summary>
        event EventHandler<NetworkMessage> receivedMessage;
        /// <summary>
        /// Carries the new ConnectionInfo text.
        /// </summary>
        event EventHandler<String> connectionInfoChanged;
        System.Drawing.Image ProtocolImage { get; }

        /// <summary>
        /// returns a textual description of this connectionplugin
        /// </summary>
        String Description { get; }

        /// <summary>
        /// Text which is shown when hovering with the mouse over this connection
        /// </summary>
        string TooltipText { get; }

        /// <summary>
        /// Status images, keyed by status name.
        /// </summary>
        Dictionary<string, System.Drawing.Image> StatiImages { get; }

        /// <summary>
        /// Contacts currently reachable through this connection.
        /// </summary>
        List<Contact> getConnectedContacts();

        ConnectionPluginSettings ConnectionSettings { get; }

        /// <summary>
        /// Inidicates if this instance is a connection or a serversocket
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Descriptive text about how the connection is running
        /// fe. ip/port information for a serverconnection
        /// </summary>
        String ConnectionInfo { get; }
        /// <summary>
        /// Sends one message to the other end.
        /// </summary>
        void sendMessage(NetworkMessage msg);
        /// <summary>
        /// Gets an edit-menu item for the Contaclistview which contains the connection and its contacts, returns an empty list if no item should be there
        /// </summary>
        /// <returns></returns>
        ToolStripMenuItem [] getAdditonalConnectionMenuItems();

        /// <summary>
        /// Gets an edit-menu item for single contacts, should return an empty list if there is no item
        /// </summary>
        /// <returns></returns>
        ToolStripMenuItem[] getAdditonalContactMenuItems(Contact contact);
        /// <summary>
        /// Opens the link; establishedConnection reports when it is up.
        /// </summary>
        void connect();
        /// <summary>
        /// Closes the link; closedConnection reports when it has closed.
        /// </summary>
        void disconnect();
    }
}
