using System;
using System.Linq;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Interface is used to control the player which is actually used for playing
    /// </summary>
    public interface RemotePlayerController : Plugin
    {
        /// <summary>
        /// Once this has fired, IsConnected is true.
        /// </summary>
        event EventHandler EstablishedConnection;
        event EventHandler StreamStopped;
        event EventHandler StreamPaused;
        event EventHandler StreamResumed;
        event EventHandler StreamEnded;
        event EventHandler<int> VolumeChanged;
        /// <summary>
        /// Carries two strings describing the change to the new stream.
        /// </summary>
        event EventHandler<Tuple<String, String>> StreamChanged;
        event EventHandler<StreamPositionChanged> StreamPositionChanged;

        /// <summary>
        /// Process id of the controlled player.
        /// </summary>
        int ProcessId { get; }
        /// <summary>
        /// returns true, if this RemoteController is connected to atlease one player
        /// <para>(this is implicity true, after receiving EstablishedConnection)</para>
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// Changed by hide and show.
        /// </summary>
        bool IsVisible { get; }

        bool IsMuted { get; set; }

        /// <summary>
        /// Returns the current length of the playing stream in seconds
        /// <para>Returns -1, if length is unavailable or has reached infinity (on live streams for example)</para>
        /// </summary>
        int StreamLength { get; }

        /// <summary>
        /// Current volume of the connected player
        /// </summary>
        int Volume { get; set; }

        /// <summary>
        /// Current position of the stream in seconds: relative from the start
        /// can be -1 if retrieving is not possible
        /// </summary>
        int StreamPosition { get; set; }

        /// <summary>
        /// returns the status of the player using the PlayerManager.Playerstatus enum
        /// </summary>
        /// <returns></returns>
        PlayerManager.Playerstatus getPlayerStatus();

        /// <summary>
        /// Screen bounds of the player window.
        /// </summary>
        System.Drawing.Rectangle WindowPosition { get; set; }

        void playPause();
        void stop();
        /// <summary>
        /// By default hiding also mutes and pauses; show reverses both by default.
        /// </summary>
        void hide(bool mute = true, bool pause = true);
        void show(bool unmute = true, bool unpause = true);
        /// <summary>
        /// Shows text in the player for the given duration.
        /// </summary>
        void displayText(String text, Int32 duration);
        /// <summary>
        /// Opens a stream using the current playertitle and argument, without closing this playerinstance
        /// </summary>
        /// <param name="url"></param>
        void openStream(String url);
        /// <summary>
        /// Drops the control link; quit, by contrast, ends the player.
        /// </summary>
        void disconnect();
        void quit();
    }
}
