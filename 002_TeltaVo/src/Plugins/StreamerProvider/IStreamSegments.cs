using System;
using System.Linq;

namespace TeltaVo.Plugins.StreamerProvider
{
    /// <summary>
    /// A more descriptive version of the StreamSegments inside TeltaVo
    /// </summary>
    public interface IStreamSegments
    {
        /// <summary>
        /// Position of the chunk within the stream.
        /// </summary>
        long index { get; set; }

        /// <summary>
        /// Data bytes of one streamschunk/stream-frame
        /// </summary>
        byte[] Data { get; set; }

        /// <summary>
        /// URL from where the data was obtained
        /// <para>(if available)</para>
        /// </summary>
        string URL { get; set; }

        /// <summary>
        /// Duration in Seconds of this chunk
        /// <para>(if available)</para>
        /// </summary>
        float Duration { get; set; }

        /// <summary>
        /// Recordingtime, tells when the chunk was captured
        /// </summary>
        DateTime? RecordingTime { get; set; }
    }
}
