/*
 * Exception for an unavailable stream whose Message appends the URL when it is set and not blank.
 * AttachedOptions and ErrorCodes start empty and are public lists for the code that throws it to
 * fill.
 */
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Exceptions
{
    public class StreamNotAvailableException : Exception
    {
        public string Url;
        string message;

        public override string Message
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Url))
                {
                    return this.message + " URL was: " + Url;
                }
                return this.message;
            }
        }

        public List<MessageOption> AttachedOptions = new List<MessageOption>();
        public List<int> ErrorCodes = new List<int>();

        public StreamNotAvailableException() : base("The stream is not available")
        {
        }

        public StreamNotAvailableException(string message) : base(message)
        {
            this.message = message;
        }

        /// <summary>
        /// Url is set only here; the other constructors leave it null, so Message then returns the
        /// text without a URL.
        /// </summary>
        public StreamNotAvailableException(string message, string url)
            : base(message)
        {
            this.Url = url;
            this.message = message;
        }
    }
}
