/*
 * Exception whose Message is always composed from Protocol and Url, ignoring any base message. The
 * constructor only stores those two values.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class UnsupportedProtocolException : Exception
    {

        public string Protocol { get; private set; }
        public string Url { get; private set; }

        public override string Message
        {
            get
            {
                return "Protocol " + Protocol + " for url '" + Url + "' is not supported.";
            }
        }

        public UnsupportedProtocolException(string protocol, string url)
        {
            this.Protocol = protocol;
            this.Url = url;
        }
    }
}
