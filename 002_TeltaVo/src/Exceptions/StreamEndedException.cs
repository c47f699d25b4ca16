/*
 * Exception for a stream that stopped, with EndingReason telling a clean end from a lost
 * connection. The message uses the friendly name when one is non-empty, otherwise the URL. Its
 * wording follows the reason.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class StreamEndedException : Exception
    {
        public enum Reason{
	        Ended,
	        Disconnected
        }

        string message;

        public override string Message
        {
            get
            {
                return message;
            }
        }

        public Reason EndingReason { get; private set; }

        public StreamEndedException(string url, Reason reason, string friendlyname=null)
        {
	        String urlToUse = url;
	        if(!String.IsNullOrEmpty(friendlyname)){
		        urlToUse = friendlyname;
	        }
	        EndingReason = reason;
            message = (reason == Reason.Disconnected)? "Lost connection to stream '" + urlToUse + "'.": "Stream '"+urlToUse+"' ended properly.";
        }
    }
}
