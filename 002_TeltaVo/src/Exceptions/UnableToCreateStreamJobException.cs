/*
 * Exception for a stream job that could not be created; its message defaults to empty.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class UnableToCreateStreamJobException : Exception
    {
        public UnableToCreateStreamJobException(string message = ""): base(message)
        {
        }
    }
}
