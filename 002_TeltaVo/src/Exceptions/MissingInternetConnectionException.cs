/*
 * Signals missing internet access, either with no message or with caller-supplied text.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class MissingInternetConnectionException : Exception
    {
        public MissingInternetConnectionException()
        {
        }

        public MissingInternetConnectionException(string message) : base(message)
        {
        }
    }
}
