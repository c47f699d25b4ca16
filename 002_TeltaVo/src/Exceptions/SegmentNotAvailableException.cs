/*
 * Exception whose Message returns the stored text instead of the base message. The index
 * constructor builds that text from the requested segment number.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class SegmentNotAvailableException : Exception
    {
        string message;

        public override string Message
        {
            get
            {
                return message;
            }
        }

        public SegmentNotAvailableException(string p)
        {
            this.message = p;
        }

        public SegmentNotAvailableException(long index): this("Requested segment with index "+index+" not available") { }
    }
}
