using System;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Interface for communicating with the videoplayer of your choice
    /// </summary>
    public interface PlayerPlugin : Plugin
    {
        /// <summary>
        /// triggered when player was started internally, works only with GuiComponents (not with the interfacecontroller)
        /// returns the attached remotecontrol, if ready and the process id
        /// </summary>
        event PlayerStartedHandler PlayerStarted;

        /// <summary>
        /// Raised when the player process has exited.
        /// </summary>
        event EventHandler PlayerClosed;

        /// <summary>
        /// Command-line arguments used when launching the executable.
        /// </summary>
        string Args { get; }

        string ExecutablePath { get; }

        /// <summary>
        /// A protocolagnostic way to remotecontrol the player, for features of your choice and eventually internal use
        /// returns null if player needs restart
        /// </summary>
        RemotePlayerController RemoteControl { get; }

        /// <summary>
        /// Tells whether the player keeps advancing its elapsed time on streams with no end.
        /// </summary>
        bool CountsElapsedTimeOnEndlessStreams { get; }
        /// <summary>
        /// Process name, usable for finding running player instances.
        /// </summary>
        string ProcessName { get; }
        /// <summary>
        /// Starts a player with the given <paramref name="url"/>, 
        /// 
        /// the title [<paramref name="streamName" />] for the given stream is optional
        /// 
        /// the audiostream url is optional <paramref name="soundURL"/>
        /// </summary>
        /// <param name="url"></param>
        /// <param name="streamName"></param>
        void startPlayer(String url, String streamName = "Stream", String soundURL = null);
    }
    /// <summary>
    /// Player was started, contains the controller for the player (if available)
    /// and the process of the player itself
    /// </summary>
    /// <param name="pp"></param>
    /// <param name="process"></param>
    public delegate void PlayerStartedHandler(PlayerPlugin pp, System.Diagnostics.Process process);
}
