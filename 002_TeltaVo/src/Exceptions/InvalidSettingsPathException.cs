/*
 * Signals a settings path that cannot be used, with caller text.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class InvalidSettingsPathException : Exception
    {
        public InvalidSettingsPathException(string message) : base(message)
        {
        }
    }
}
