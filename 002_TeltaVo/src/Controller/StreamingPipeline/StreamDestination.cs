using TeltaVo.Model;
using System;

namespace TeltaVo.Controller.StreamingPipeline
{
    /// <summary>
    /// Serves received media segments to connecting clients.
    /// </summary>
    public interface StreamDestination : IDisposable
    {
        event Action<StreamDestination> Connected;
        event Action<StreamDestination> Disconnected;

        event Action<MediaSegment> MediaSegmentSended;

        /// <summary>
        /// When true, the destination stops once its last client disconnects.
        /// </summary>
        bool DisconnectWhenNoConnectionLeft { get; set; }
        /// <summary>
        /// Segment information used as the starting point for playback.
        /// </summary>
        MediaSegment StartSegmentInfo { get; set; }
        MediaSegment LastReceivedSegment { get; }

        String Address { get; }
        bool IsProviding { get; }

        /// <summary>
        /// Waits till the destination is ready to get connections, returns the playlist url
        /// <para>Returns null, if provider isn't running</para>
        /// </summary>
        /// <returns></returns>
        String waitTillReadyToConnect();

        /// <summary>
        /// Hands one segment to the connected clients and raises MediaSegmentSended.
        /// </summary>
        void writeSegment(MediaSegment segment);

        void startProviding();
        void stopProviding();
    }
}
