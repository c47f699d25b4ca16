/*
 * Signals an unknown command; it carries no message or data.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class NoSuchCommandException : Exception
    {
        public NoSuchCommandException()
        {
        }
    }
}
