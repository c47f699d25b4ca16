/*
 * StartStreamSynced starts a local player, or reuses one, so that it plays the same stream in step
 * with a contact's player. execute checks the license, resolves the connection and moves the work
 * to a background task. There, startSyncing gets the contact's ResponseTimestamp, either a preset
 * one or one requested through an AskForTimestamp message. It then starts the player, measures
 * startup and resume delays, and uses global time to work out where the remote stream is now.
 * Finally it either seeks to the remote's paused position or jumps ahead and sleeps until the
 * moment to resume. The helpers block on ManualResetEvents that are set from player and connection
 * events, so the call order matters.
 */
using LansaRio;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages.SyncStreams;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components.DataGridViewCells;
using TeltaVo.View.Dialogs.Connections;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections {
    public class StartStreamSynced : ICommand, JSON_Parsable {
        /// <summary>
        /// Milliseconds to wait for the contact's timestamp reply.
        /// </summary>
        public const int TIMEOUT_RESPONSE = 3 * 1000;
        /// <summary>
        /// Milliseconds to wait for a new player to become ready, or for an existing player to
        /// re-resolve its URL.
        /// </summary>
        public const int TIMEOUT_PLAYER = 20 * 1000;
        /// <summary>
        /// Seconds of extra lead added to the target position, so the local player has time to jump
        /// and wait before the remote reaches that point.
        /// </summary>
        public const int STREAMPOSITION_OFFSET = 2;
        public string Name {
            get {
                return "StartStreamSynced";
            }
        }
        /// <summary>
        /// Raised only when startSyncing started a new player (OwnPlayer null). It is invoked on a
        /// separate task so subscribers do not delay the sync timing.
        /// </summary>
        public event Action<RemotePlayerController> NewStartedPlayerCreated;

        public string ConnectionName {
            get; set;
        }

        public ConnectionPlugin ConnectionPlugin {
            get; set;
        }

        public PlayerPlugin OwnPlayer {
            get; set;
        }
        public string PlayerProfile {
            get; set;
        }
        public string ReceiverId {
            get; set;
        }
        public int PlayerId {
            get; set;
        }
        public string NatHost {
            get;set;
        }

        /// <summary>
        /// When set, getResponse returns it without messaging the contact, and execute skips the
        /// full-license check.
        /// </summary>
        public ResponseTimestamp OtherPlayersResponseTimestamp { get; set; }

        public StartStreamSynced() {
        }

        public StartStreamSynced(string connectionName, string receiverId, int playerId, string natHost = null,  PlayerPlugin ownPlayer = null, string playerprofile = null) {
            ConnectionName = connectionName;
            ReceiverId = receiverId;
            PlayerId = playerId;
            NatHost = natHost;
            OwnPlayer = ownPlayer;
            PlayerProfile = playerprofile;
        }

        public StartStreamSynced(ConnectionPlugin connectionPlugin, string receiverId, int playerId, string natHost = null, PlayerPlugin ownPlayer = null, string playerprofile = null) {
            ConnectionPlugin = connectionPlugin;
            ReceiverId = receiverId;
            PlayerId = playerId;
            NatHost = natHost;
            OwnPlayer = ownPlayer;
            PlayerProfile = playerprofile;
        }


        /// <summary>
        /// Without a full license, syncing is only allowed when a response timestamp was supplied
        /// in advance. The connection is looked up by name only if no plugin was given.
        /// </summary>
        public void execute() {
            if(!MainController.licenseManagment.HasFullLicense && OtherPlayersResponseTimestamp == null) {
                throw new MissingFullLicenseException("Full license is necessary to sync players");
            }
            if(ConnectionPlugin == null) {
                ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
            }
            // The sync blocks on waits and sleeps for seconds, so it runs on a pool task and
            // execute returns at once.
            Task.Run(()=>startSyncing());
        }

        public void startSyncing() {
            // A thread's Name can only be set once, so a pool thread that already has a name keeps
            // it.
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Stream syncing task";
            Stopwatch sw = new Stopwatch();
            ResponseTimestamp ret = getResponse();
            if(ret == null) {
                return;
            }
            // The stopwatch is restarted after the response arrives, so sum_start counts only the
            // player startup time.
            sw.Restart(); //for t
            RemotePlayerController rpc = null;
            try {
                rpc = startPlayer(ret.StreamURL, OwnPlayer, PlayerProfile);
                if(OwnPlayer == null && NewStartedPlayerCreated != null) {
                    Task.Run(()=> NewStartedPlayerCreated.Invoke(rpc));
                }
            }catch(TimeoutException) {
                MainController.getInstance().informUser(new Message("Timeout while starting player", "Player could not be started in time", Message.MessageType.Error));
                return;
            }catch(PlayerException) {
                MainController.getInstance().informUser(new Message("Error while starting", "Player could not be started in time", Message.MessageType.Error));
                return;
            }
            sw.Stop();
            int sum_start = (int)sw.ElapsedMilliseconds;
            // The message stays up for 8 seconds plus the measured startup time.
            rpc.displayText("Start syncing...", 8000 + sum_start);
            Thread.Sleep(500);
            //Sync up position jitter (resumed follows paused, the other way around doesn't have to)
            int sum_resume = runTillTimeChange(rpc, 0);
            // The delay is the current global time minus the moment the contact took its
            // timestamp. Adding it to the contact's reported position gives where the contact's
            // stream is now.
            TimeSpan delayStreaming = getGlobalTime(rpc) - ret.AttachedTimestamp.ExactTime;
            DateTime realStreamposition = ret.AttachedTimestamp.StreamPosition + delayStreaming;
            // The lead time is the sub-second remainder plus 2000 ms of jump headroom, the resume
            // delay and the startup delay. For example, a position of 65300 ms gives 300, then
            // 2300; with a 700 ms resume and a 1500 ms start it is 4500, so the target is 69800
            // ms.
            int ms_realStreamposition = (int)(realStreamposition - default(DateTime)).TotalMilliseconds;
            int ms_streamposition_new = ms_realStreamposition % 1000;
            ms_streamposition_new += STREAMPOSITION_OFFSET*1000; //additional 2 seconds for jump
            ms_streamposition_new += sum_resume;
            ms_streamposition_new += sum_start;
            int ms_playerPosition = ms_realStreamposition + ms_streamposition_new;
            sw.Restart();
            try {
                // Find returns null when the contact reports no status for this player. In that
                // case the local player is synced as if the remote were playing.
                StreamingStatus ss = MainController.getInstance().connectionManager.getContact(ConnectionPlugin, ReceiverId).Status.StreamingStati.Find(s=>s.PlayerId == PlayerId);
                // If the remote player is paused, not running or stopped, the local player is only
                // moved to the remote's stored position and stays paused. That position is in
                // whole seconds, because TotalSeconds is cast to int, and a negative value is
                // clamped to 0.
                if(ss!=null && (ss.PlayerStatus==Enum.GetName(typeof(PlayerManager.Playerstatus),PlayerManager.Playerstatus.Paused) || 
                    ss.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.NotRunning) ||
                    ss.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Stopped))) {
                    //Other stream is paused, so this one has to adapt
                    int ms_streamposition_new_synced = (int)(ret.AttachedTimestamp.StreamPosition - default(DateTime)).TotalSeconds;
                    if (ms_streamposition_new_synced < 0) {
                        ms_streamposition_new_synced = 0;
                    }
                    rpc.StreamPosition = ms_streamposition_new_synced;
                    rpc.displayText("... success", 2000);
                    return;
                }
                //make sure startpoints are valid, else try next sublayer/segment
                ms_streamposition_new = jumpToCorrectPosition(rpc, ret.AttachedTimestamp.isLive, ms_playerPosition, realStreamposition);
            } catch(System.TimeoutException ex) {
                MainController.getInstance().informUser(new Message("Livestream can't be synced", ex.Message, Message.MessageType.Error));
                rpc.displayText("... syncing failed", 2000);
                return;
            }
            sw.Stop();
            int sleep = ms_streamposition_new;
            // A negative wait means the target moment has already passed, so resuming now would be
            // out of step.
            if (sleep < 0) {
                MainController.getInstance().informUser(new Message("Livestream can't be synced", "Stream timed out", Message.MessageType.Error));
                rpc.displayText("... syncing failed", 2000);
                return;
            }
            sw.Restart();
            // The player is paused at the target position, so sleeping the computed time and then
            // toggling play starts it in step with the remote.
            Thread.Sleep(sleep);
            sw.Stop();
            rpc.playPause();
            rpc.displayText("... success", 2000);
            MainController.writeDebug(this, "Successfully synced stream " + ret.StreamURL);
        }

        /// <summary>
        /// A random suffix on the message id lets the handler ignore every message except the
        /// ResponseTimestamp that answers this request. The handler is attached before the request
        /// is queued, so a fast reply is not missed. It is detached whether or not a reply came,
        /// and no reply within TIMEOUT_RESPONSE raises TimeoutException.
        /// </summary>
        public static ResponseTimestamp getTimestamp(string receiverId, ConnectionPlugin connectionPlugin, int playerId, string natHost = null) {
            AskForTimestamp askForTimestamp_msg = new AskForTimestamp(playerId, natHost, "StartSynced" + Common.getRandomStr());
            askForTimestamp_msg.ReceiverId = receiverId;
            ResponseTimestamp response = null;
            ManualResetEvent waitForRespone = new ManualResetEvent(false);
            Action<ConnectionPlugin, NetworkMessage> gotMessage = (cp, nm) => {
                if(!(nm is ResponseTimestamp ret) || ret.MessageId != askForTimestamp_msg.MessageId) {
                    return;
                }
                response = ret;
                waitForRespone.Set();
            };
            MainController.getInstance().connectionManager.MessageArrived += gotMessage;
            SendMessage sendMsg = new SendMessage(connectionPlugin, askForTimestamp_msg);
            MainController.getInstance().commandQueue.enqueueCommand(sendMsg);
            bool success = waitForRespone.WaitOne(StartStreamSynced.TIMEOUT_RESPONSE);
            MainController.getInstance().connectionManager.MessageArrived -= gotMessage;
            if (!success) {
                throw new TimeoutException("Timeout while waiting for timestamp");
            }
            return response;
        }

        /// <summary>
        /// The url is handed to a ResolveAndPlay command. With a profile name, that command is
        /// built from the profile; otherwise it is built with pp and a flag that is true when pp is
        /// null. Only a null pp leads to waiting for a new remote controller. An existing player's
        /// remote control is used after an optional re-resolve and is left paused.
        /// </summary>
        public static RemotePlayerController startPlayer(string url, PlayerPlugin pp = null, string playerProfileName = null) {
            bool startNew = (pp == null);
            RemotePlayerController rpc = null;
            ResolveAndPlay resolveQuickAndDirty = null;
            if (playerProfileName != null) {
                resolveQuickAndDirty = new ResolveAndPlay(url, playerProfileName);
            } else {
                resolveQuickAndDirty = new ResolveAndPlay(url, null, null, pp == null, pp);
            }
            ManualResetEvent waitForPlayer = new ManualResetEvent(false);
            if (startNew) {
                // The first remote controller the player manager announces while this handler is
                // attached is taken as the new player's.
                Action<RemotePlayerController> remoteRecieved = (r) => {
                    rpc = r;
                    waitForPlayer.Set();
                };
                MainController.getInstance().playerManager.RemoteControllerReady += remoteRecieved;
                MainController.getInstance().commandQueue.enqueueCommand(resolveQuickAndDirty);
                bool success = waitForPlayer.WaitOne(TIMEOUT_PLAYER);
                MainController.getInstance().playerManager.RemoteControllerReady -= remoteRecieved;
                if (!success) {
                    throw new TimeoutException("Player could not be started in time");
                }
            } else {
                //change player to different url if necessary
                if (MainController.getInstance().playerManager.getEntryFromPlayer(pp).URL != url) {
                    Exception exceptionFromEventHandler = null;
                    resolveQuickAndDirty.Finished += (s, e) => {
                        if(e is Exception) {
                            exceptionFromEventHandler = e as Exception;
                        }
                        waitForPlayer.Set();
                    };
                    MainController.getInstance().commandQueue.enqueueCommand(resolveQuickAndDirty);
                    if (!waitForPlayer.WaitOne(TIMEOUT_PLAYER)) {
                        throw new TimeoutException("Resolving took too long");
                    }
                    if(exceptionFromEventHandler!=null) {
                        throw new TimeoutException("Unable to resolve url");
                    }
                }
                rpc = pp.RemoteControl;
            }
            // A short pause gives the player time to settle before its status is read. A running
            // existing player is then toggled to paused.
            Thread.Sleep(100);
            if (!startNew && rpc.getPlayerStatus() != PlayerManager.Playerstatus.Paused) {
                rpc.playPause(); //pause if running to synchronize
            }
            return rpc;
        }

        /// <summary>
        /// This seeks the player to a point the remote will reach shortly and returns how many
        /// milliseconds to wait before resuming. For a non-live stream it seeks to the whole second
        /// at or below streamPosition, lets playback pass that second, and returns the gap between
        /// the next full second and the remote's position advanced by the time spent. For example,
        /// 69800 ms gives second 69 and a target of 70000. If the remote was at 65300 ms and 850 ms
        /// were spent, the result is 70000 - 66150 = 3850.
        /// </summary>
        public static int jumpToCorrectPosition(RemotePlayerController rpc, bool isLive, int streamPosition, DateTime otherPlayersCurrentPositionDT) {
            if (!isLive) {
                int startSecond = streamPosition / 1000;
                Stopwatch sw = new Stopwatch();
                sw.Start();
                rpc.StreamPosition = startSecond;
                sw.Stop();
                int sum_sleep = runTillTimeChange(rpc, startSecond);
                int ms_streamposition_new = (startSecond + 1) * 1000;
                //adapt for jump
                TimeSpan delayStreaming = otherPlayersCurrentPositionDT.AddMilliseconds(sum_sleep+sw.ElapsedMilliseconds) - default(DateTime);
                int jumpending = (int)delayStreaming.TotalMilliseconds;
                return ms_streamposition_new - jumpending;
            } else {
                // For a live stream, segment record times are compared with the remote's position.
                // Without a record time on the first segment there is no reference, so syncing
                // fails.
                PlaylistEntry ent = MainController.getInstance().playerManager.getEntryFromRemote(rpc);
                StreamDestination dest = ent.streamJob.MainStreamBuffer.Consumers.Last();
                MediaSegment first = ent.streamJob.MainStreamBuffer.getFirstSegment();
                if (!first.RecordTime.HasValue) {
                    throw new TimeoutException("The livestream doesn't provide a reference time");
                }
                long firstIndex = -1;
                int ms_streamposition_new = 0;
                Stopwatch sw = new Stopwatch();
                long endIndex = first.Index;
                // Up to five rounds each wait one second and advance the remote position estimate
                // by the measured sleep. Each round scans newly buffered segments from newest to
                // oldest. The scan stops at the first segment that is not ahead of the remote
                // position plus the offset, so the oldest segment still ahead is kept. The wait is
                // its gap plus the offset plus one second per round used.
                for (int i = 0; i < 5; i++) {
                    //wait additional second for syncing of next segment, because latency is mostly a bit in past
                    sw.Restart();
                    Thread.Sleep(1000);
                    sw.Stop();
                    //calculate players current position
                    otherPlayersCurrentPositionDT = otherPlayersCurrentPositionDT.AddMilliseconds(sw.ElapsedMilliseconds);
                    long lastIndex = ent.streamJob.MainStreamBuffer.getLastSegment().Index;
                    for (long index = lastIndex; index > endIndex; index--) {
                        TimeSpan playerPosToCur = ent.streamJob.MainStreamBuffer.getSegment(index, false).RecordTime.Value - otherPlayersCurrentPositionDT.AddSeconds(STREAMPOSITION_OFFSET); //Our player is behind at this point
                        int ms_playerPosToCur = (int)playerPosToCur.TotalMilliseconds;
                        if (ms_playerPosToCur <= 0) {
                            break;
                        }
                        firstIndex = index;
                        ms_streamposition_new = ms_playerPosToCur; //Remain runtime  = playback position increase until playbackPosition == response
                        ms_streamposition_new += STREAMPOSITION_OFFSET * 1000;
                        ms_streamposition_new += (i + 1) * 1000; //time possibly wasted by using no fine precision instead of millisecond interval
                    }
                    if (firstIndex > 0) {
                        break;
                    }
                    // The next round scans only segments newer than those already checked.
                    endIndex = lastIndex;
                }
                if (firstIndex < 0) {
                    throw new TimeoutException("Could not load livestream fast enough");
                }
                rpc.playPause();
                // The player toggles play, jumps to the chosen segment, and then runs until its
                // position changes. The time that takes is subtracted from the wait.
                MainController.getInstance().playerManager.jumpToSegment(firstIndex, MainController.getInstance().playerManager.getPlayerFromRemote(rpc));
                int sum_sleep = runTillTimeChange(rpc, 0);
                ms_streamposition_new -= sum_sleep;
                return ms_streamposition_new;
            }
        }

        /// <summary>
        /// The handler removes itself after the first StreamPaused event. Toggling playPause is
        /// expected to raise that event within 2 seconds, or TimeoutException is thrown.
        /// </summary>
        private static void waitTillPlayerPaused(RemotePlayerController rpc, string customTimeoutMessage = "Pausing took too long") {
            //is Paused --> wait till stop
            ManualResetEvent waitForPlayer = new ManualResetEvent(false);
            EventHandler playerPaused = null;
            playerPaused = (sender, eve) => {
                waitForPlayer.Set();
                rpc.StreamPaused -= playerPaused;
            };
            rpc.StreamPaused += playerPaused;
            rpc.playPause();
            if (!waitForPlayer.WaitOne(2 * 1000)) {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// If the player is not paused it is paused first, then resumed. The handler pauses it
        /// again once the position passes streamposition, before releasing the wait. The returned
        /// milliseconds cover the whole cycle, and are used as the delay a resume adds.
        /// </summary>
        private static int runTillTimeChange(RemotePlayerController rpc, int streamposition) {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            if (rpc.getPlayerStatus() != PlayerManager.Playerstatus.Paused) {
                rpc.playPause();
            }
            ManualResetEvent waitForPositionChange = new ManualResetEvent(false);
            EventHandler<StreamPositionChanged> spc = null;
            spc = (sender, e) => {
                if (e.CurTime <= streamposition) {
                    return;
                }
                waitTillPlayerPaused(rpc);
                waitForPositionChange.Set();
                rpc.StreamPositionChanged -= spc;
            };
            rpc.StreamPositionChanged += spc;
            rpc.playPause();
            // The wait has no timeout, so it blocks until the position passes streamposition.
            waitForPositionChange.WaitOne(); //wait as long as necessary
            sw.Stop();
            return (int)sw.ElapsedMilliseconds;
        }

        private static void waitTillPlayerResumed(RemotePlayerController rpc, string customTimeoutMessage = "Resuming took too long") {
            rpc.playPause();
            int position = rpc.StreamPosition;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            rpc.StreamPositionChanged += (sender, e) => {
                if(position >= e.CurTime) {
                    return;
                }
                sw.Stop();
            };
            ManualResetEvent waitForPlayer = new ManualResetEvent(false);
            EventHandler playerResumed = null;
            playerResumed = (sender, eve) => {
                waitForPlayer.Set();
                rpc.StreamPaused -= playerResumed;
            };
            rpc.StreamResumed += playerResumed;
            rpc.playPause();
            if (!waitForPlayer.WaitOne(2 * 1000)) {
                throw new TimeoutException(customTimeoutMessage);
            }
        }

        /// <summary>
        /// The global time query's duration is subtracted from its result, so the returned time
        /// corresponds to when this method started. If no time is obtained, the player shows a
        /// failure text and TimeoutException is thrown.
        /// </summary>
        private DateTime getGlobalTime(RemotePlayerController rpc) {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            DateTime? exactNow = LansaRio.Time.Tools.getExactGloablTime(null, 90);
            if (!exactNow.HasValue) {
                rpc.displayText("... syncing failed", 2000);
                throw new System.TimeoutException("Unable to retrieve global time, try again later");
            }
            sw.Stop();
            return exactNow.Value.Subtract(new TimeSpan(TimeSpan.TicksPerMillisecond * sw.ElapsedMilliseconds));
        }

        /// <summary>
        /// A preset timestamp wins. A timeout or an error message in the reply is reported to the
        /// user and gives null. A reply without a timestamp gives null with only a debug note, and
        /// null makes startSyncing stop.
        /// </summary>
        private ResponseTimestamp getResponse() {
            if(OtherPlayersResponseTimestamp != null) {
                return OtherPlayersResponseTimestamp;
            }
            ResponseTimestamp ret = null;
            try {
                ret = getTimestamp(ReceiverId, ConnectionPlugin, PlayerId, NatHost);
            } catch(System.TimeoutException) {
                MainController.getInstance().informUser(new Message("Timeout while waiting for response", "The contact with id " + ReceiverId + " did not react in time. Could not sync streams.", Message.MessageType.Error));
                return null;
            }
            if (!String.IsNullOrWhiteSpace(ret.ErrorMessage)) {
                MainController.getInstance().informUser(new Message("Error while waiting for response", "The contact with id " + ReceiverId + " did not sent a valid response, check log for details. Could not sync streams.", Message.MessageType.Error));
                MainController.writeDebug(this, ret.ErrorMessage);
                return null;
            }
            if (ret.AttachedTimestamp == null) {
                MainController.writeDebug(this, "Received response without timestamp");
                return null;
            }
            MainController.writeDebug(this, "Received response with timestamp");
            return ret;
        }

        /// <summary>
        /// ConnectionName, ContactId and PlayerIndex are required, while PlayerProfile and
        /// OwnPlayerIndex are optional. A known OwnPlayerIndex picks that running player; an
        /// unknown one leaves OwnPlayer null, so a new player is started. With neither an index nor
        /// a profile, the first player in the sorted list is used if any exists.
        /// </summary>
        public void JSON_Init(JObject parameter) {
            IDictionary<string, JToken> p = parameter;
            ConnectionName = CommandFactory_JSON.getPropertyValue(p, "ConnectionName", (string)null, true);
            ReceiverId = CommandFactory_JSON.getPropertyValue(p, "ContactId", (string)null, true);

            PlayerId = CommandFactory_JSON.getPropertyValue(p, "PlayerIndex", -1, true);
            PlayerProfile = CommandFactory_JSON.getPropertyValue(p, "PlayerProfile", (string)null, false);
            int ownPlayerIndex = CommandFactory_JSON.getPropertyValue(p, "OwnPlayerIndex", -1, false);
            if (ownPlayerIndex >= 0) {
                Dictionary<int, PlayerPlugin> index_to_playerp = MainController.getInstance().playerManager.getIndexToPlayer();
                PlayerPlugin playerp = null;
                if (index_to_playerp.TryGetValue(ownPlayerIndex, out playerp)) {
                    OwnPlayer = playerp;
                }
            } else if (PlayerProfile == null) {
                List<Tuple<int, PlayerPlugin>> players = MainController.getInstance().playerManager.getIndexToPlayerSorted();
                if (players.Count > 0) {
                    OwnPlayer = players.First().Item2;
                }
            }
        }

        /// <summary>
        /// The contract lists the same five properties JSON_Init reads, with their types, whether
        /// each is required, and the grid cell types used to edit them.
        /// </summary>
        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract("StartStreamSynced", "Resolves, adds the result to playlist and starts playing a stream synced with the stream of a given contact (Full license required)",
                new JSONCommand_Contract.Property("ConnectionName", "string", "Name of connection between you and the contact", true, typeof(ConnectionSelectionCell)),
                new JSONCommand_Contract.Property("ContactId", "string", "Id (not Name!) of the contact running the target stream", true, null),
                new JSONCommand_Contract.Property("PlayerIndex", "int", "Zerobased index of the contacts player to sync with", true, null),
                new JSONCommand_Contract.Property("PlayerProfile", "string", "Optional playerprofile name to start new player with in sync", false, typeof(PlayerProfileSelectionCell)),
                new JSONCommand_Contract.Property("OwnPlayerIndex", "int", "Optionally give zerobased index of running player to use it to play synced stream", false, null));           
        }
    }
}
