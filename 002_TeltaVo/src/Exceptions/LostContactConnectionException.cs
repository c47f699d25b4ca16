/*
 * Signals a lost contact connection with a caller-supplied message.
 */
using TeltaVo.Model;
using System;

namespace TeltaVo.Exceptions
{
    public class LostContactConnectionException : Exception
    {
        public LostContactConnectionException(string msg) : base(msg)
        {
        }
    }
}
