/*
 * Signals a player failure; it carries no message or data.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class PlayerException : Exception
    {
        public PlayerException()
        {
        }
    }
}
