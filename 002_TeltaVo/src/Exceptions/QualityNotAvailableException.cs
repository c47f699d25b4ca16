/*
 * Exception for an unavailable quality; OnlyTemporarilyNotAvailable tells callers whether the lack
 * is expected to be temporary, and it defaults to false.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class QualityNotAvailableException : Exception
    {
        public bool OnlyTemporarilyNotAvailable{ get; private set; }

        public QualityNotAvailableException(string message = "", bool onlyTemporarilyNotAvailable = false):base(message)
        {
            this.OnlyTemporarilyNotAvailable= onlyTemporarilyNotAvailable;
        }
    }
}
