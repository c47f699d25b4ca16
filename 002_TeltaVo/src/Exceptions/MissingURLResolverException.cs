/*
 * Signals that no URL resolver is available, with caller-supplied text.
 */
using TeltaVo.Controller;
using System;

namespace TeltaVo.Exceptions
{
    public class MissingURLResolverException : Exception
    {
        public MissingURLResolverException(String message) : base(message)
        {
        }
    }
}
