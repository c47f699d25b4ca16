/*
 * Exception for a missing full license, carrying only the caller's message.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class MissingFullLicenseException : Exception
    {
        public MissingFullLicenseException(string msg): base(msg)
        {
        }
    }
}
