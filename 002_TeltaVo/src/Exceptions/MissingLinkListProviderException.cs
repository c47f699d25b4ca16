/*
 * Exception for a URI with no link list provider, keeping that URI in Uri and naming it in the
 * message.
 */
using System;

namespace TeltaVo.Exceptions
{
    public class MissingLinkListProviderException : Exception
    {
        public string Uri { get; private set; }

        public MissingLinkListProviderException(string uri): base("No LinkListProvider available for '"+uri+"'")
        {
            Uri = uri;
        }
    }
}
