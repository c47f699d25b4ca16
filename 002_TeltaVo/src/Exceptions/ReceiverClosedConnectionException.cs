/*
 * Exception with no message or data of its own beyond its type.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class ReceiverClosedConnectionException : Exception
    {
        public ReceiverClosedConnectionException() : base()
        {
        }
    }
}
