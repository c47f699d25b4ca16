/*
 * Carries the name of a missing or invalid task parameter, and a message that either the caller
 * supplies or is built from that name.
 */
using System;

namespace TeltaVo.Exceptions
{
    /// <summary>
    /// Exception for missing parameters when working with a backflip task.
    /// </summary>
    public class MissingTaskParameterException : Exception
    {
        public string ParameterName { get; private set; }
        /// <summary>
        /// Returns the stored field, because the base constructor is never given a message.
        /// </summary>
        public override string Message { get { return this.message; } }

        private string message = null;

        public MissingTaskParameterException(String parameterName, String customMessage = null)
        {
            this.ParameterName = parameterName;

            // Any non-null custom message wins over the built-in text.
            if (customMessage != null)
            {
                this.message = customMessage;
                return;
            }
            this.message = "Necessary parameter '" + parameterName + "' is missing or invalid.";
        }
    }
}
