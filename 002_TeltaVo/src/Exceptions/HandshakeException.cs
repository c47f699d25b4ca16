using TeltaVo.Plugins.Connection;
using System;

namespace TeltaVo.Exceptions
{
    /// <summary>
    /// This exception describes all handshake problems between users
    /// </summary>
    public class HandshakeException : Exception
    {
        /// <summary>
        /// Carries the handshake failure text.
        /// </summary>
        public HandshakeException(string message) : base(message)
        {
        }
    }
}
