using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;

namespace TeltaVo.Model.Contacts
{
    /// <summary>
    /// Message which executes distinct code on the instance of this message and doesn't need to be read manually
    /// </summary>
    public interface IExecutableMessage
    {
        /// <summary>
        /// Runs the message's own code with the manager and the plugin that received it.
        /// </summary>
        void execute(ConnectionManager contactManager, ConnectionPlugin sender);
    }
}
