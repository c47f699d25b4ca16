/*
 * Reports a failed conversion with a message and an optional playlist entry that stays null when
 * none is given.
 */
using TeltaVo.Model;
using System;

namespace TeltaVo.Exceptions
{
    public class ConversionFailedException : Exception
    {
        public PlaylistEntry AttachedPlaylistentry
        {
            get; private set;
        }

        public ConversionFailedException(string message, PlaylistEntry attachedPlaylistEntry = null) : base(message)
        {
            this.AttachedPlaylistentry = attachedPlaylistEntry;
        }
    }
}
