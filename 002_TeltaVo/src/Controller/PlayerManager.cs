/*
 * Keeps track of the running media player instances, gives each one a player number, and passes
 * their remote-control events on to the rest of the program. startPlayer creates or reuses a
 * player, registers it, ties it to a playlist entry and its stream consumers, then launches it on
 * the consumer address; unregisterPlayer undoes those steps. Four dictionaries keyed by the player
 * instance hold its number, entry, consumers and last known status, and most access to them goes
 * through one lock object. The remote handlers keep those statuses and the entry position current
 * and raise the public events. A separate ordered URL-to-seconds history is loaded lazily from the
 * window settings and written back to them, so the user can be offered to resume a fixed-length
 * entry where it was left. The jump methods either seek the player or open a new stream consumer
 * at a segment, and getTimestamp pairs a player's stream position with a network time for syncing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using TeltaVo.Plugins.StreamProvider;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using LansaRio.Time;
using System.Collections.Specialized;
using mattmc3.dotmore.Collections.Generic;
using LansaRio;
using TeltaVo.Controller.Commands.Player;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Provides access to Media Players and handles events between them
    /// </summary>
	public class PlayerManager
	{
        /// <summary>
        /// Monitor object for the player dictionaries and the playback position history. C# locks
        /// are re-entrant on one thread, so startPlayer can call registerPlayer, which locks again,
        /// while it already holds the lock.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Created Event when SelectedPlayerProfile changed
        /// </summary>
        public event Action<PlayerProfile> SelectedPlayerProfile_Changed;

        /// <summary>
        /// Triggers event when a player finished playing its stream
        /// </summary>
		public event EventHandler<PlaylistEntry> StreamEnded;

        /// <summary>
        /// Triggers event when a player changed its stream
        /// </summary>
        public event EventHandler<PlaylistEntry> PlayerChangedEntry;

        /// <summary>
        /// Triggers event when a player changed its playstate
        /// </summary>
        public event Action<PlayerPlugin, PlaylistEntry, Playerstatus> PlayerStatusChanged;

        /// <summary>
        /// Triggers when a player was added
        /// </summary>
        public event Action<PlayerPlugin> PlayerAdded;

        /// <summary>
        /// Triggers when a player was removed
        /// </summary>
        public event Action<PlayerPlugin> PlayerRemoved;


        /// <summary>
        /// Playerstatus of a Player
        /// </summary>
        public enum Playerstatus { Playing, Paused, Stopped, NotRunning, Unknown }



        /// <summary>
        /// Triggers when a remote can take the next command
        /// </summary>
        public event Action<PlaylistEntry, RemotePlayerController> PlayerInfoChanged;

        /// <summary>
        /// Triggers when remote player changed
        /// </summary>
        public event Action<PlaylistEntry, RemotePlayerController> PlayerChanged;

        /// <summary>
        /// Triggers when a remote is ready to get commands 
        /// </summary>
        public event Action<RemotePlayerController> RemoteControllerReady;

		/// <summary>
		/// Player number of each registered player; a player counts as registered when it is in
		/// this map. Numbers come from getNextFreeNumber in startPlayer, so the smallest free
		/// number is reused after a player is removed.
		/// </summary>
		private readonly Dictionary<PlayerPlugin, int> players = new Dictionary<PlayerPlugin, int>();
		/// <summary>
		/// Entry each player is currently showing. startPlayer fills it, so a registered player can
		/// be missing here until then; getPlayers and getEntryFromRemote read this map.
		/// </summary>
		private readonly Dictionary<PlayerPlugin, PlaylistEntry> playerToEntry = new Dictionary<PlayerPlugin, PlaylistEntry>();
		/// <summary>
		/// Stream consumers opened for each player, in the order they were added; the last one is
		/// the current feed, as getTimestamp reads it. unregisterPlayer stops all of them.
		/// </summary>
		private readonly Dictionary<PlayerPlugin, List<StreamDestination>> playerConsumer = new Dictionary<PlayerPlugin, List<StreamDestination>>();
		/// <summary>
		/// Last status reported by each player's remote; a player starts as Unknown when it is
		/// registered.
		/// </summary>
		private readonly Dictionary<PlayerPlugin, Playerstatus> playerStati = new Dictionary<PlayerPlugin, Playerstatus>();

        /// <summary>
        /// Returns the default player
        /// </summary>
        public PlayerPlugin MainPlayer
		{
			get { lock (locker) {
					if (this.players.Count == 0) {
						return null;
					}
					// The main player is the one with the lowest player number, not the first in
					// dictionary order. For example, numbers {2, 0, 5} give the player numbered 0.
					int minInd = int.MaxValue;
					PlayerPlugin minPP = null;
					foreach (KeyValuePair<PlayerPlugin, int> pair in this.players) {
						if (pair.Value < minInd) {
							minPP = pair.Key;
							minInd = pair.Value;
						}
					}
					return minPP;
				}
			}
		}

        /// <summary>
        /// Returns PlayerConsumer
        /// </summary>
        public ReadOnlyDictionary<PlayerPlugin, List<StreamDestination>> PlayerConsumer
		{
			// Wraps the live dictionary instead of copying it, so the view and the lists inside it
			// keep changing as players and consumers come and go.
			get { return new ReadOnlyDictionary<PlayerPlugin, List<StreamDestination>>(this.playerConsumer); }
		}

        private PlayerProfile selectedPlayerProfile;
        /// <summary>
        /// Gets/sets player preset
        /// </summary>
        public PlayerProfile SelectedPlayerProfile
        {
            get { return this.selectedPlayerProfile; }
            // The event fires on every assignment, even one with the same or a null profile.
            // startPlayer reads this profile when it creates a new instance.
            set { selectedPlayerProfile = value; if (SelectedPlayerProfile_Changed != null) { SelectedPlayerProfile_Changed(this.selectedPlayerProfile); } }
        }

        /// <summary>
        /// Returns player stati
        /// DON'T USE FOR STATUS REQUESTS!
        /// </summary>
        public ReadOnlyDictionary<PlayerPlugin, Playerstatus> PlayerStati
		{
			// Like PlayerConsumer, this is a live read-only view of the status map. It is filled
			// from remote events and does not query the players.
			get { return new ReadOnlyDictionary<PlayerPlugin, Playerstatus>(this.playerStati); }
		}

		public PlayerManager()
		{
			// On exit every player is unregistered and, depending on the settings, also closed.
			MainController.Exiting += delegate
			{
				Dispose();
			};
            // Subscribes only after program initialization, when MainController's playerManager
            // instance is available. The two handlers write to and read from the playback position
            // history.
            MainController.ProgramInitialized += delegate {
                MainController.getInstance().playerManager.PlayerChangedEntry += this.PlayerManager_PlayerChangedEntry;
                MainController.getInstance().playerManager.PlayerChanged += PlayerManager_PlayerChanged;
            };
        }

        /// <summary>
        /// Positions at or below 25 seconds are not stored in the history.
        /// </summary>
        private const int SECONDS_BEFORE_PLAYERPOSITION_REMEMBER = 25;
        /// <summary>
        /// A position within the last 35 seconds of the entry's length removes its stored position,
        /// so no resume is offered for an entry left that close to its end.
        /// </summary>
        private const int SECONDS_TOEND_PLAYERPOSITION_REMEMBER = 35;

        /// <summary>
        /// Runs on every PlayerChanged event, which includes each position report. Both checks can
        /// match on one call: with Length 600 and CurPosition 580, the position is stored first and
        /// then removed, because 580 is greater than 600 minus 35.
        /// </summary>
        private void PlayerManager_PlayerChanged(PlaylistEntry pe, RemotePlayerController rpc) {
            if(pe.CurPosition > SECONDS_BEFORE_PLAYERPOSITION_REMEMBER) {
                playbackPosition_add(pe.URL, pe.CurPosition);
            }
            if(pe.CurPosition > pe.Length - SECONDS_TOEND_PLAYERPOSITION_REMEMBER) {
                playbackPosition_remove(pe.URL);
            }
        }

        /// <summary>
        /// Offers to resume a fixed-length entry at its remembered position when a player switches
        /// to it. Nothing happens when the setting is off, the stream is endless, or no position is
        /// stored for the URL.
        /// </summary>
        private void PlayerManager_PlayerChangedEntry(object sender, PlaylistEntry pe) {
            if(!MainSettings.getCurrent().WindowSettings.InformAboutLastPlaybackPosition) {
                return;
            }
            if(!pe.StreamInformation.IsFixedLength) {
                return;
            }
            int curTime = -1;
            if(GetPlaybackPositions().TryGetValue(pe.URL, out curTime)) {
                List<MessageOption> mos = new List<MessageOption>() {
                    new MessageOption("go back", () => { var jtp = new JumpToPosition(pe, curTime);MainController.getInstance().commandQueue.enqueueCommand(jtp); },"go back",MessageOption.OptionType.Recomended)
                };
                // The extra option appears only when jumping back a minute still lands after the
                // 10 second mark. For example, 130 stored seconds offer a jump to 70.
                if (curTime > 70) {
                    mos.Add(new MessageOption("1 min earlier", () => { var jtp = new JumpToPosition(pe, curTime - 60); MainController.getInstance().commandQueue.enqueueCommand(jtp);  },"1 min earlier", MessageOption.OptionType.Default));
                }
                // Turning the setting off stops later offers, because the handler checks it before
                // anything else.
                mos.Add(new MessageOption("Don't show again", () => { MainSettings.getCurrent().WindowSettings.InformAboutLastPlaybackPosition = false; }, "Don't show again", MessageOption.OptionType.NotRecommended));
                Message m = new Message("Return to last position?", "Want to go back to last position (" + Common.secondsToTimeString(curTime) + ")?", Message.MessageType.Info, null, 15, mos);
                MainController.getInstance().informUser(m);
            }
        }

        /// <summary>
        /// Returns current playback positions from history
        /// </summary>
        /// <returns></returns>
        public OrderedDictionary<string, int> GetPlaybackPositions()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while positions
            // keep being added or removed.
            lock (this.locker) {
                this.playbackPositions_init();
                OrderedDictionary<string, int> toret = new OrderedDictionary<string, int>();
                foreach (var kvp in this._playbackPositions) {
                    toret[kvp.Key] = kvp.Value;   
                }
                return toret;
            }
        }

        /// <summary>
        /// Returns the Playback position of an URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public int? GetPlaybackPosition(string url)
        {
            lock (this.locker) {
                int toret = 0;
                this.playbackPositions_init();
                // Null, not 0, means that no position is stored for the URL.
                return this._playbackPositions.TryGetValue(url, out toret) ? toret : (int?)null;
            }
        }


        /// <summary>
        /// Maps a URL to its last position in seconds, kept in insertion order so that index 0 is
        /// the one playbackPosition_add drops first. It stays null until playbackPositions_init
        /// first runs.
        /// </summary>
        private OrderedDictionary<string, int> _playbackPositions;

        /// <summary>
        /// Loads the history once, on first use by any reader or writer; this method takes no lock
        /// itself.
        /// </summary>
        private void playbackPositions_init()
        {
            if(this._playbackPositions != null) {
                // Already initialized
                return;
            }
            this._playbackPositions = new OrderedDictionary<string, int>();
            // The setting is a flat list that alternates URL and seconds. For example, [urlA,
            // "120", urlB, "45"] gives urlA→120 and urlB→45.
            List<string> positionsStringList = MainSettings.getCurrent().WindowSettings.PlaybackPositions;
            try {
                for(int i = 0; i < positionsStringList.Count; i += 2) {
                    string url = positionsStringList[i];
                    int pos = 0;
                    // A pair whose seconds do not parse is skipped, and a URL repeated later in
                    // the list overwrites its earlier value. With an odd count, reading the last
                    // seconds value throws, and the catch keeps the pairs already read.
                    if (int.TryParse(positionsStringList[i + 1], out pos)) {
                        this._playbackPositions[url] = pos;
                    }
                }
            } catch (Exception ex) {
                MainController.writeDebug(this, "Error while reading playback positions: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the whole history back in the same alternating URL, seconds layout that
        /// playbackPositions_init reads, replacing the list held in the setting.
        /// </summary>
        private void playbackPositions_store()
        {
            lock (this.locker) {
                List<string> toStore = new List<string>();
                foreach (var kvp in this._playbackPositions) {
                    toStore.Add(kvp.Key);
                    toStore.Add("" + kvp.Value);
                }
                MainSettings.getCurrent().WindowSettings.PlaybackPositions = toStore;
            }
        }

        /// <summary>
        /// Removes stored playback position
        /// </summary>
        /// <param name="index">index of stored position, pass -1 if all entries should be removed</param>
        public void playbackPosition_remove(int index = -1)
        {
            this.playbackPositions_init();
            // Any index other than -1 goes to RemoveAt, so it must lie within the history.
            if(index == -1) {
                this._playbackPositions.Clear();
            }
            else {
                this._playbackPositions.RemoveAt(index);
            }
            this.playbackPositions_store();
        }

        public void playbackPosition_remove(string url)
        {
            this.playbackPositions_init();
            // Settings are rewritten only when the URL was actually stored.
            if(this._playbackPositions.Remove(url)){
                this.playbackPositions_store();
            }
        }

        public void playbackPosition_add(string url, int time)
        {
            this.playbackPositions_init();
            // An existing URL has its seconds replaced instead of being added a second time.
            this._playbackPositions[url] = time;
            // Only one entry is dropped per call, the one at index 0. For example, with a limit of
            // 50, adding a 51st URL removes the first stored one.
            if (this._playbackPositions.Count > MainSettings.getCurrent().WindowSettings.MaxPlaylistpositionsCount) {
                this._playbackPositions.RemoveAt(0);
            }
            this.playbackPositions_store();
        }

        #region Get Player


        /// <summary>
        /// Returns PlayerPlugin for an PlayerProfile
        /// </summary>
        /// <param name="pp"></param>
        /// <returns></returns>
        public static PlayerPlugin getPlayerPluginForPlayerProfile(PlayerProfile pp)
        {
            // Each call builds a new plugin instance from a copy of the profile's settings, so
            // changes to the instance do not affect the profile. A null profile gives null.
            return pp == null ? null : (PlayerPlugin)PluginFactory.getNewInstanceWithCopiedSettings(pp.Settings);
        }

        /// <summary>
        /// Returns an PlayerPlugin of a PlayerProfile name
        /// </summary>
        /// <param name="ppName"></param>
        /// <returns></returns>
        public static PlayerPlugin getPlayerPluginFromPlayerProfileName(string ppName)
        {
            // A null name gives null without looking in the settings.
            return ppName == null ? null : getPlayerPluginForPlayerProfile(MainSettings.getCurrent().getPlayerProfileByName(ppName));
        }

        /// <summary>
        /// Returns the PlayerPlugin a RemotePlayerController interacts with
        /// </summary>
        /// <param name="remote"></param>
        /// <returns></returns>
        public PlayerPlugin getPlayerFromRemote(RemotePlayerController remote)
        {
            lock (locker) {
                foreach (PlayerPlugin pp in players.Keys) {
                    // Compares remotes with ==. A remote that no registered player uses ends in an
                    // ArgumentException, which getEntryFromRemote turns into null.
                    if (pp.RemoteControl == remote) {
                        return pp;
                    }
                }
                throw new ArgumentException("Invalid remote plugin given");
            }
        }

        /// <summary>
        /// Returns a Dictionary with a player number to PlayerPlugin relation
        /// </summary>
        /// <returns></returns>
		public Dictionary<int, PlayerPlugin> getIndexToPlayer()
        {
            // Inverts the number map into a new dictionary, so later registrations do not change
            // the returned result.
            lock (locker) {
                Dictionary<int, PlayerPlugin> toreturn = new Dictionary<int, PlayerPlugin>();
                foreach (KeyValuePair<PlayerPlugin, int> pair in this.players) {
                    toreturn.Add(pair.Value, pair.Key);
                }
                return toreturn;
            }
        }

        /// <summary>
        /// Yields PlayerPlugins with numbers
        /// </summary>
        /// <returns></returns>
        public List<Tuple<int, PlayerPlugin>> getIndexToPlayerSorted()
        {
            var unsorted = this.getIndexToPlayer();
            List<Tuple<int, PlayerPlugin>> toReturn = new List<Tuple<int, PlayerPlugin>>();
            foreach (var kvp in unsorted) {
                toReturn.Add(new Tuple<int, PlayerPlugin>(kvp.Key, kvp.Value));
            }
            // Sorts in ascending order of player number. For example, numbers 3, 0, 1 come back as
            // 0, 1, 3.
            toReturn.Sort(Comparer<Tuple<int, PlayerPlugin>>.Create((a, b) => a.Item1 > b.Item1 ? 1 : a.Item1 < b.Item1 ? -1 : 0));
            return toReturn;
        }

        /// <summary>
        /// Returns player number of RemotePlayerController
        /// </summary>
        /// <param name="rpc"></param>
        /// <returns></returns>
        public int getIndexOf(RemotePlayerController rpc)
        {
            var indexToPlayer = getIndexToPlayer();
            foreach (var kvp in indexToPlayer) {
                if (kvp.Value.RemoteControl == rpc) {
                    return kvp.Key;
                }
            }
            // -1 stands for a remote that no registered player uses.
            return -1;
        }

        /// <summary>
        /// Returns own 'name' of a remote
        /// </summary>
        /// <param name="rpc"></param>
        /// <returns></returns>
        public string getPlayerName(RemotePlayerController rpc)
        {
            // Throws ArgumentException from getPlayerFromRemote for an unregistered remote. Names
            // are "Player " followed by the number, for example "Player 2".
            return this.getPlayernames()[this.getPlayerFromRemote(rpc)];
        }

        /// <summary>
        /// Returns 'names' for player with number in order of creation
        /// </summary>
        /// <returns></returns>
        public Dictionary<PlayerPlugin, string> getPlayernames()
        {
            lock (locker) {
                var toret = new Dictionary<PlayerPlugin, string>();
                var toAdd = getIndexToPlayer();
                foreach (var kvp in toAdd) {
                    toret.Add(kvp.Value, "Player " + kvp.Key);
                }
                return toret;
            }
        }

        /// <summary>
        /// Returns the PlaylistEntry that a PlayerPlugin plays
        /// </summary>
        /// <param name="pp"></param>
        /// <returns></returns>
        public PlaylistEntry getEntryFromPlayer(PlayerPlugin pp)
        {
            // pp must not be null, since its RemoteControl is read.
            return getEntryFromRemote(pp.RemoteControl);
        }

        /// <summary>
        /// Returns the PlaylistEntry a RemoteplayerController provides information to
        /// </summary>
        /// <param name="remote"></param>
        /// <returns></returns>
        public PlaylistEntry getEntryFromRemote(RemotePlayerController remote)
        {
            try {
                PlayerPlugin pp = getPlayerFromRemote(remote);
                PlaylistEntry pe = null;
                // A registered player that has not yet been given an entry also yields null here.
                this.playerToEntry.TryGetValue(pp, out pe);

                return pe;
            } catch (ArgumentException) {
                return null;
            }
        }

        /// <summary>
        /// Returns a Dictionary with player to PlaylistEntry relation
        /// </summary>
        /// <returns></returns>
        public Dictionary<PlayerPlugin, PlaylistEntry> getPlayersToEntry()
        {
            // Shallow copy: the dictionary is new, but the players and entries are the same
            // objects.
            return new Dictionary<PlayerPlugin, PlaylistEntry>(playerToEntry);
        }

        /// <summary>
        /// Returns player or players that play an entry
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public List<PlayerPlugin> getPlayers(PlaylistEntry entry = null)
        {
            lock (locker) {
			var toreturn = new List<PlayerPlugin>();
                // Iterates over a list copy of the keys of playerToEntry, so only players that
                // already have an entry are considered. A null entry returns all of them.
                var lisVersion = this.playerToEntry.Keys.ToList();
				for (int i = 0; i < lisVersion.Count; i++) {
					PlayerPlugin p = lisVersion[i];
					// Entries are compared with ==.
					if (entry == null || this.playerToEntry[p] == entry) {
						toreturn.Add(p);
					}
				}
				return toreturn;
			}
        }

        // Returns an index that no player is using
        private int getNextFreeNumber()
        {
            // Returns the smallest non-negative number that no player uses. For example, used
            // numbers {0, 1, 3} give 2. It reads players without locking; startPlayer calls it
            // while holding the lock.
            var usedIndice = new HashSet<int>();
            foreach (var kvp in players) {
                usedIndice.Add(kvp.Value);
            }
            int freeIndex = 0;
            while (usedIndice.Contains(freeIndex)) {
                ++freeIndex;
            }
            return freeIndex;
        }


        #endregion

        #region Get Playerprofiles

        /// <summary>
        /// Returns an instance of the default player plugin
        /// </summary>
        /// <returns></returns>
        public PlayerPlugin getDefaultPlayerInstance()
        {
            // Like getPlayerPluginForPlayerProfile, the new instance gets a copy of the default
            // profile's settings.
            return (PlayerPlugin)PluginFactory.getNewInstanceWithCopiedSettings(PlayerProfile.getDefaultPlayerProfile().Settings);
        }

        /// <summary>
        /// Returns a PlayerProfile of its name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PlayerProfile getPlayerProfileByName(string name)
        {
            // Both a null name and "default" map to the built-in default profile, even if a stored
            // profile is also named "default".
            if (name == null || name == "default") {
                return PlayerProfile.getDefaultPlayerProfile();
            }
            foreach (var pp in MainSettings.getCurrent().PlayerProfiles) {
                if (pp.Name == name) {
                    return pp;
                }
            }
            // Null means that no stored profile has exactly this name; the == comparison is
            // case-sensitive.
            return null;
        }

        #endregion

        #region Start Player
        /// <summary>
        /// Returns stream name of a player
        /// </summary>
        /// <param name="index">player number</param>
        /// <param name="entry">used PlaylistEntry</param>
        /// <returns></returns>
        private static string getStreamName(int index, PlaylistEntry entry)
        {
            // For example, player 1 with an entry named "News" gives "Player 1 - News".
            return "Player " + index + " - " + entry.FriendlyName;
        }

        /// <summary>
        /// Returns the stati of the players that play an entry
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public List<Playerstatus> getPlayerStati(PlaylistEntry entry)
        {
            List<Playerstatus> toret = new List<Playerstatus>();
            foreach (PlayerPlugin pp in getPlayers(entry)) {
                // Reads the status of each player whose entry equals this one. A null entry covers
                // every player that has an entry.
                toret.Add(this.playerStati[pp]);
            }

            return toret;
        }

        public bool entryIsPlayed(PlaylistEntry entry)
        {
            // Returns true as soon as one of the entry's players reports Playing. Paused, stopped
            // and unknown players do not count.
            foreach (Playerstatus ps in getPlayerStati(entry)) {
                if (ps == Playerstatus.Playing) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Starts a new Player plugin instance with an entry
        /// </summary>
        /// <param name="entry">PlaylistEntry to play</param>
        /// <param name="playerSettings">Player preset to create the new instance or null for default preset</param>
        /// <param name="runningPlayer">start a new stream with already running player or null for an optionally new instance</param>
        /// <returns>new PlayerPlugin, null if the player could not be executed</returns>
        public PlayerPlugin startPlayer(PlaylistEntry entry, PluginSettings playerSettings = null, PlayerPlugin runningPlayer = null)
        {
            lock (locker) {
                // The entry's stream job must already have consumers on its main buffer, and the
                // newest one is the one this player will read. With a separate audio stream, the
                // newest audio consumer is used as well.
                StreamDestination consumer = entry.streamJob.MainStreamBuffer.Consumers.Last();
                StreamDestination audioConsumer = null;
                if (entry.streamJob.UsingSeperateAudioStream) {
                    audioConsumer = entry.streamJob.AudioStreamBuffer.Consumers.Last();
                }

                // Without a full license only one player may exist. The check passes for the first
                // player or when an already registered player is reused, and throws for any
                // additional instance.
                if (this.players.Count() > 0 && (runningPlayer == null || !this.players.ContainsKey(runningPlayer)) && !MainController.licenseManagment.HasFullLicense) {
                    throw new MissingFullLicenseException("A full license is required to start more than one player");
                }
                // For a new instance, the selected profile's settings are the default and an
                // explicit playerSettings overrides them. If both are null, the factory receives
                // null settings.
                if (runningPlayer == null) {
                    PluginSettings settings = null;
                    if (this.SelectedPlayerProfile != null) {
                        settings = this.SelectedPlayerProfile.Settings;
                    }
                    if (playerSettings != null) {
                        settings = playerSettings;
                    }
                    runningPlayer = (PlayerPlugin)PluginFactory.getNewInstanceWithCopiedSettings(settings);
                }

                // A reused player keeps its number, while a new one gets the smallest free number.
                // The new player is registered before the entry mapping, which gives
                // addConsumersForPlayer an existing consumer list.
                int pind = getNextFreeNumber();
                if (!this.players.ContainsKey(runningPlayer)) {
                    registerPlayer(runningPlayer, pind);
                } else {
                    pind = players[runningPlayer];
                }

                // Switching a player to a different entry stops the previous entry's stream job
                // and announces the change, with the remote as sender. Giving it the same entry
                // again changes nothing and raises no event.
                if (playerToEntry.ContainsKey(runningPlayer)) {
                    var previousEntry = playerToEntry[runningPlayer];
                    if (previousEntry != entry) {
                        previousEntry.streamJob.stopProviding();
                        playerToEntry[runningPlayer] = entry;
                        if (this.PlayerChangedEntry != null) {
                            this.PlayerChangedEntry(runningPlayer.RemoteControl, entry);
                        }
                    }
                } else {
                    playerToEntry.Add(runningPlayer, entry);
                    if (this.PlayerChangedEntry != null) {
                        this.PlayerChangedEntry(runningPlayer.RemoteControl, entry);
                    }
                }
                // Consumers are recorded before the launch. If the launch fails, unregisterPlayer
                // stops and removes them again.
                addConsumersForPlayer(runningPlayer, consumer, audioConsumer);

                // Start player
                try {
                    string audioAddr = null;
                    if(audioConsumer != null) {
                        audioAddr = audioConsumer.Address;
                    }
                    // An audio address is passed only for a separate audio stream; otherwise it is
                    // null.
                    runningPlayer.startPlayer(consumer.Address, getStreamName(pind, entry),audioAddr);
                } 
                catch (PlayerException)
                {
                    // A PlayerException from the plugin unregisters the instance and reports the
                    // failure by returning null.
                    unregisterPlayer(runningPlayer);
                    return null;
                } catch (Exception e) {
                    // Any other error is logged with its details, the player is unregistered, and
                    // a new PlayerException is thrown that does not carry the original error.
                    MainController.writeDebug(this, "Error while starting player, reason was: " + e);
                unregisterPlayer(runningPlayer);
                    throw new PlayerException();
                }

                // Return instance
                return runningPlayer;
			}
		}

        /// <summary>
        /// Records the consumers for the player and, for endless streams, links the entry position
        /// to what the consumer sends. The player must already be registered and mapped to an
        /// entry, because playerConsumer[player] and entry.StreamInformation are read.
        /// </summary>
        private void addConsumersForPlayer(PlayerPlugin player, StreamDestination consumer, StreamDestination audioConsumer = null)
        {
            this.playerConsumer[player].Add(consumer);
            var entry = getEntryFromRemote(player.RemoteControl);
            if(audioConsumer != null) {
                this.playerConsumer[player].Add(audioConsumer);
            }
            if (!entry.StreamInformation.IsFixedLength) {
                // For endless streams, the consumer disconnects once no connection is left.
                consumer.DisconnectWhenNoConnectionLeft = true;

                bool firstRun = true;
                consumer.MediaSegmentSended += delegate (MediaSegment ms) {
                    // The first segment sent always sets the position. Later segments update it
                    // only for players that do not count elapsed time on endless streams
                    // themselves; for those that do, remote_StreamPositionChanged advances it
                    // instead. For example, a getTimeFromStart of 42.7 for the segment sets
                    // CurPosition to 42.
                    if(player.CountsElapsedTimeOnEndlessStreams && !firstRun) {
                        return;
                    }
                    StreamPositionChanged spchanged = new StreamPositionChanged((int)entry.streamJob.MainStreamBuffer.getTimeFromStart(ms.Index), 0);
                    this.setTime(entry, spchanged);
                    firstRun = false;
                };
            }
        }
        #endregion

        #region RegisterPlayer

        /// <summary>
        /// Registers a player player plugin instance
        /// </summary>
        /// <param name="pp"></param>
        /// <param name="index">player number</param>
        public void registerPlayer(PlayerPlugin pp, int index)
        {
            // Handlers are attached first and the dictionary entries added afterwards.
            // Dictionary.Add throws for a player that is already registered, so each instance may
            // be registered only once.
            pp.PlayerStarted += pp_PlayerStarted;
            pp.PlayerClosed += pp_PlayerClosed;

            RemotePlayerController rpc = pp.RemoteControl;
            rpc.StreamChanged += RemoteControl_StreamChanged;
            rpc.StreamPaused += remote_StreamPaused;
            rpc.StreamResumed += remote_StreamResumed;
            rpc.StreamStopped += remote_StreamStopped;
            rpc.VolumeChanged += Remote_VolumeChanged;
            rpc.StreamPositionChanged += remote_StreamPositionChanged;
            rpc.EstablishedConnection += remote_EstablishedConnection;
            rpc.StreamEnded += remote_StreamEnded;

            lock (locker)
            {
                this.players.Add(pp, index);
                // The status starts as Unknown and the consumer list starts empty; startPlayer and
                // the remote handlers rely on both when they index these maps.
                this.playerStati.Add(pp, Playerstatus.Unknown);
                this.playerConsumer.Add(pp, new List<StreamDestination>());
            }

            // When registerPlayer is called from startPlayer, PlayerAdded runs while startPlayer
            // still holds the lock.
            if(this.PlayerAdded != null) {
                this.PlayerAdded(pp);
            }
        }

        /// <summary>
        /// Unregisters PlayerPlugins
        /// </summary>
        /// <param name="entry"></param>
        public void unregisterPlayers(PlaylistEntry entry)
        {
            // Copies the list first, because unregisterPlayer removes entries from the maps that
            // getPlayers reads. Players are unregistered before they are told to quit.
            var pps = new List<PlayerPlugin>(MainController.getInstance().playerManager.getPlayers(entry));
            // Unregister player instances
            foreach(var pp in pps) {
                MainController.getInstance().playerManager.unregisterPlayer(pp);
            }
            // Close player when close player is set
            if (MainSettings.getCurrent().WindowSettings.ClosePlayersWhenEntryIsRemoved) {
                foreach (var pp in pps) {
                    pp.RemoteControl.quit();
                }
            }
        }

        /// <summary>
        /// Unregisters a Player
        /// Important to call when a player should be suspend from remote
        /// </summary>
        /// <param name="pp"></param>
        public void unregisterPlayer(PlayerPlugin pp)
		{
            // Detaches the handlers first, so a late remote event does not reach maps that no
            // longer hold the player.
            pp.PlayerStarted -= pp_PlayerStarted;
            pp.PlayerClosed -= pp_PlayerClosed;
            RemotePlayerController remote = pp.RemoteControl;
            remote.StreamChanged -= RemoteControl_StreamChanged;
            remote.StreamPaused -= remote_StreamPaused;
            remote.StreamResumed -= remote_StreamResumed;
            remote.StreamStopped -= remote_StreamStopped;
            remote.VolumeChanged -= Remote_VolumeChanged;
            remote.StreamPositionChanged -= remote_StreamPositionChanged;

            // The remote is disconnected before any map entry is removed.
            pp.RemoteControl.disconnect();
            
            // Unregister subscribers
            try {
                // Each removal is attempted separately. If one throws, the error is logged, the
                // removal is retried once on a background task after 250 ms, and the remaining
                // steps continue.
                lock (locker) { this.players.Remove(pp); }
            } catch(Exception e) {
                MainController.writeDebug(this, "Error while unregistering player: " + e.Message);
                Task.Run(delegate {
                    Thread.Sleep(250);
                    lock (locker) { this.players.Remove(pp); }
                });
            }

            try {
                lock (locker) { this.playerToEntry.Remove(pp); }
            } catch (Exception e) {
                MainController.writeDebug(this, "Error while unregistering player: " + e.Message);
                Task.Run(delegate {
                    Thread.Sleep(250);
                    lock (locker) { this.playerToEntry.Remove(pp); }
                });
            }

            try {
                if(playerStati.ContainsKey(pp)) {
                    lock (locker) { this.playerStati.Remove(pp); }
                }
            } catch (Exception e) {
                MainController.writeDebug(this, "Error while unregistering player: " + e.Message);
                Task.Run(delegate {
                    Thread.Sleep(250);
                    if (playerStati.ContainsKey(pp)) {
                        lock (locker) { this.playerStati.Remove(pp); }
                    }
                });
            }

            // Remove player instance and close its consumers
            List<StreamDestination> consumerCopy = null;
			// Consumers are stopped from a copy of the list, each in its own try, so one failing
			// consumer does not stop the others from being closed. The list is then cleared and
			// the player removed from the map.
			if (playerConsumer.TryGetValue(pp, out consumerCopy)) {
				foreach (StreamDestination sd in new List<StreamDestination>(consumerCopy)) {
					try {
						sd.stopProviding();
					} catch (Exception e) {
						MainController.writeDebug(this, "Error while unregistering consumer: " + e.Message);
					}
				}
				lock (locker) {
					consumerCopy.Clear();
					playerConsumer.Remove(pp);
				}
			}

            // PlayerRemoved fires even for a player that was not registered, since removing a
            // missing key does not throw.
            if (PlayerRemoved != null) {
                PlayerRemoved(pp);
            }
        }

        private void pp_PlayerStarted(PlayerPlugin pp, Process process)
        {
            // A started process is reported like a resumed stream, so the status becomes Playing
            // and the three change events fire.
            this.remote_StreamResumed(pp.RemoteControl, null);
        }

        private void pp_PlayerClosed(object sender, EventArgs e)
        {
            PlayerPlugin pp = (PlayerPlugin)sender;
            this.playerStati[pp] = Playerstatus.NotRunning;

            // The entry is looked up before unregisterPlayer runs, because that call removes the
            // mapping and the lookup would then return null.
            PlaylistEntry entry = getEntryFromRemote(pp.RemoteControl);
            if(PlayerStatusChanged != null) {
                PlayerStatusChanged(pp, entry, Playerstatus.NotRunning);
            }

            unregisterPlayer(pp);
        }

        #endregion

        #region EventHandler

        private void remote_StreamEnded(object sender, EventArgs e)
        {
            // pe is null when the remote has no registered player or entry. Listeners receive the
            // remote as sender.
            PlaylistEntry pe = getEntryFromRemote((RemotePlayerController)sender);
            if (this.StreamEnded != null) {
                this.StreamEnded(sender, pe);
            }
        } 

        private void Remote_VolumeChanged(object sender, int e)
        {
            // Volume changes are not stored here; they only trigger PlayerChanged.
            PlaylistEntry pe = this.getEntryFromRemote((RemotePlayerController)sender);
            if(PlayerChanged != null) {
                PlayerChanged(pe, (RemotePlayerController)sender);
            }
        }

        private void remote_StreamPositionChanged(object sender, StreamPositionChanged spc)
        {
            PlaylistEntry pe = getEntryFromRemote((RemotePlayerController)sender);
            // Reports from the player go through setTime with timeFromPlayer set, so on endless
            // streams they advance CurPosition by one instead of copying the reported time.
            // PlayerChanged then passes the new position to the playback history handler.
            setTime(pe, spc, true);
            if (PlayerChanged != null) {
                PlayerChanged(pe, (RemotePlayerController)sender);
            }
        }

        


        private void remote_StreamStopped(object sender, EventArgs e)
        {
            PlaylistEntry entry = getEntryFromRemote((RemotePlayerController)sender);
            // getPlayerFromRemote throws for a remote that no registered player uses.
            PlayerPlugin pp = getPlayerFromRemote(((RemotePlayerController)sender));
            // The status is stored before the events fire, so listeners that read PlayerStati
            // already see it. The events fire in this order: status change, PlayerChanged, then
            // PlayerInfoChanged.
            this.playerStati[pp] = Playerstatus.Stopped;
            if(PlayerStatusChanged != null) {
                PlayerStatusChanged(pp, entry, Playerstatus.Stopped);
            }
            if(PlayerChanged != null) {
                PlayerChanged(entry, (RemotePlayerController)sender);
            }
            if (PlayerInfoChanged != null){
                PlayerInfoChanged(entry, (RemotePlayerController)sender);
            }
        }

        private void remote_StreamResumed(object sender, EventArgs e)
        {
            PlaylistEntry entry = getEntryFromRemote((RemotePlayerController)sender);
            PlayerPlugin pp = getPlayerFromRemote(((RemotePlayerController)sender));
            // Same steps as remote_StreamStopped, but with the status Playing.
            this.playerStati[pp] = Playerstatus.Playing;
            if (PlayerStatusChanged != null) {
                PlayerStatusChanged(pp, entry, Playerstatus.Playing);
            }
            if (PlayerChanged != null) {
                PlayerChanged(entry, (RemotePlayerController)sender);
            }
            if (PlayerInfoChanged != null) {
                PlayerInfoChanged(entry, (RemotePlayerController)sender);
            }
        }

        private void remote_StreamPaused(object sender, EventArgs e)
        {
            PlaylistEntry entry = getEntryFromRemote((RemotePlayerController)sender);
            PlayerPlugin pp = getPlayerFromRemote(((RemotePlayerController)sender));
            // Same steps as remote_StreamStopped, but with the status Paused.
            this.playerStati[pp] = Playerstatus.Paused;
            if (PlayerStatusChanged != null) {
                PlayerStatusChanged(pp, entry, Playerstatus.Paused);
            }
            if (PlayerChanged != null) {
                PlayerChanged(entry, (RemotePlayerController)sender);
            }
            if (PlayerInfoChanged != null) {
                PlayerInfoChanged(entry, (RemotePlayerController)sender);
            }
        }

        


        private void RemoteControl_StreamChanged(object sender, Tuple<string, string> e)
		{
			// The old and new stream names from the event are not used; the handler only announces
			// the current state again.
			string oldStream = e.Item1;
			string newChannel = e.Item2;
            var entry = getEntryFromRemote((RemotePlayerController)sender);
            PlayerPlugin pp = getPlayerFromRemote(((RemotePlayerController)sender));
            // The reported status belongs to the first player showing the same entry, which need
            // not be the sender. With no such player, the status is Unknown.
            var playerStati = getPlayerStati(entry);
            var currentStatus = Playerstatus.Unknown;
            if(playerStati.Count() > 0) {
                currentStatus = playerStati.First();
            }
            if(PlayerStatusChanged != null) {
                PlayerStatusChanged(pp, entry, currentStatus);
            }
            if (PlayerChanged != null) {
                PlayerChanged(entry, (RemotePlayerController)sender);
            }
            if (PlayerInfoChanged != null) {
                PlayerInfoChanged(entry, (RemotePlayerController)sender);
            }
        }

        private void remote_EstablishedConnection(object sender, EventArgs e)
        {
            RemotePlayerController remote = sender as RemotePlayerController;
            // Unsubscribes itself, so RemoteControllerReady fires once per hookup; registerPlayer
            // attaches the handler again on each registration.
            remote.EstablishedConnection -= this.remote_EstablishedConnection;
            if (RemoteControllerReady != null) {
                RemoteControllerReady(remote);
            }
        }

        #endregion

        #region Jump

        /// <summary>
        /// Updates entry.CurPosition from a position report and increases the known total length.
        /// For example, a TotalLength of 100 with spc.TotalTime 120 becomes 120, while a report of
        /// 90 leaves it at 100.
        /// </summary>
        private void setTime(PlaylistEntry entry , StreamPositionChanged spc, bool timeFromPlayer = false)
        {
            if (!entry.StreamInformation.IsFixedLength) {
                if (!timeFromPlayer) {
                    entry.CurPosition = spc.CurTime;
                } else {
                    // For endless streams, a report from the player adds one to the position, and
                    // the reported CurTime is not used.
                    ++entry.CurPosition;
                }
            } else {
                entry.CurPosition = spc.CurTime;
            }
            // The length is updated only when the entry has a stream job.
            if (entry.streamJob != null) {
                StreamSource source = entry.streamJob.MainStreamBuffer.streamSource;
                if (source is MPD_StreamProvider) {
                    // A dynamic MPD source has its total length set to 0. Every MPD source returns
                    // before the length is increased, so its length never follows the player's
                    // reports.
                    if(((MPD_StreamProvider)source).MpdFile.MPDType == MPD_StreamProvider.MPDFile.FileType.dynamicType){
                        entry.StreamInformation.TotalLength = 0;
                    }
                    return;
                } 
                if(entry.StreamInformation.TotalLength < spc.TotalTime) {
                    entry.StreamInformation.TotalLength = spc.TotalTime;
                }
            }
        }

        /// <summary>
        /// Jumps to the segment index in a stream
        /// </summary>
        /// <param name="segmentIndex">index of segment</param>
        /// <param name="pp">player of stream</param>
        public void jumpToSegment(long segmentIndex, PlayerPlugin pp)
        {
            // The entry is found through the player's remote; an unknown player leads to a debug
            // line and no jump.
            PlaylistEntry entry = this.getEntryFromPlayer(pp);
            if (entry == null) {
                MainController.writeDebug(this, "Can't find Playlistentry for player to jumpToSegment");
                return;
            }
            jumpToSegment(segmentIndex, entry, new List<PlayerPlugin>() { pp });
        }

        /// <summary>
        /// Jumps to the segment index in a stream
        /// </summary>
        /// <param name="segmentIndex">index of segment</param>
        /// <param name="entry">stream to jump to</param>
        /// <param name="selected_players">players to jump to, if null main player will be used</param>
        public void jumpToSegment(long segmentIndex, PlaylistEntry entry, List<PlayerPlugin> selected_players = null)
        {
            // Select player
            if(selected_players == null || selected_players.Count == 0) {
                // Without a selection, the first player from getPlayers(null) is used. That is the
                // first player with any entry, not necessarily MainPlayer or a player showing this
                // entry. With no players, nothing happens.
                var v = getPlayers(null);
                if(v== null || v.Count == 0) {
                    return;
                }
                selected_players = new List<PlayerPlugin>() { v.First() };
            }
            
            // Register consumer
            HTTP_StreamProvider newDest = new HTTP_StreamProvider(entry.streamJob.MainStreamBuffer, segmentIndex, false, null);
            // The new consumer starts at the requested segment and disconnects once no connection
            // is left. It is added to the buffer before the wait, and waitTillReadyToConnect
            // blocks until it returns the address given to the players.
            newDest.DisconnectWhenNoConnectionLeft = true;
            entry.streamJob.MainStreamBuffer.addStreamDestination(newDest, true);
            string streamAdress = newDest.waitTillReadyToConnect();

            // Stream to players
            foreach (PlayerPlugin pp in selected_players) {
				// players[pp] throws for an unregistered player. Each player restarts on the same
				// new address, and the consumer is recorded for every one of them.
				string streamname = getStreamName(this.players[pp], entry);
				pp.startPlayer(streamAdress, streamname, null);
                this.addConsumersForPlayer(pp, newDest, null);
			}
        }

        /// <summary>
        /// Jumps to a specific time in a stream
        /// </summary>
        /// <param name="entry">Entry to jump to</param>
        /// <param name="seconds">Position in seconds</param>
        /// <param name="selected_players">Jumping player selection</param>
        public void jumpToPosition(PlaylistEntry entry, int seconds, List<PlayerPlugin> selected_players = null)
        {
            // Only players currently showing this entry take part. A selection narrows them
            // further, and selected players showing another entry are ignored. If no player is
            // left after narrowing, the call ends.
            var pps = getPlayers(entry);
            if (selected_players != null) {
                pps.RemoveAll((pp) => !selected_players.Contains(pp));
                if (pps.Count <= 0) {
                    return;
                }
            }
            // If it is a fixed length stream like a normal dash or hls file
            // Just jump on the player
            if (entry.StreamInformation.IsFixedLength) {
                // Fixed-length streams are seeked in place by setting the remote's position, and
                // no new consumer is created.
                foreach (PlayerPlugin pp in pps) {
                    pp.RemoteControl.StreamPosition = seconds;
                }
            } 
            // Otherwise, start new stream on the player
            else {
                // Endless streams restart at the segment that holds the requested time. A null
                // from getSegmentIndex raises ArgumentException. CurPosition is then set to the
                // buffered time plus seconds; for example, 300 buffered seconds and -5 give 295.
                var newIndex = entry.streamJob.MainStreamBuffer.getSegmentIndex(seconds);
                if (newIndex == null) {
                    throw new ArgumentException("No stream available at " + seconds + " seconds.");
                }
                
                // Set Time already
                entry.CurPosition = (int)entry.streamJob.MainStreamBuffer.BufferedTime + seconds;

                // Create new consumer
                HTTP_StreamProvider newDest = new HTTP_StreamProvider(entry.streamJob.MainStreamBuffer, newIndex.Value, false, null);
                // Same consumer setup as in jumpToSegment.
                newDest.DisconnectWhenNoConnectionLeft = true;
                entry.streamJob.MainStreamBuffer.addStreamDestination(newDest, true);
                string streamAdress = newDest.waitTillReadyToConnect();

                // Stream to players
                foreach (PlayerPlugin pp in pps) {
                    // As in jumpToSegment, each player restarts on the new address, and that
                    // consumer is recorded as its current one.
                    string streamname = getStreamName(players[pp], entry);
                    pp.startPlayer(streamAdress, streamname, null);
                    addConsumersForPlayer(pp, newDest);
                }
            }
        }

        /// <summary>
        /// Jumps to the live position in a stream
        /// </summary>
        /// <param name="entry">Stream to jump to live position</param>
        /// <param name="pps">Players to jump or null for all players of the entry</param>
        public void jumpToLive(PlaylistEntry entry, List<PlayerPlugin> pps = null)
        {
            // Live means the end of the buffer, so only endless streams can jump there.
            if (entry.StreamInformation.IsFixedLength) {
                throw new ArgumentException("Can't go live on fixed length stream");
            }
            // The negative offset goes to jumpToPosition, which adds it to the buffered time, so
            // -5 aims five seconds before the buffered end. When the last segment's Length is
            // below 1.0, the offset becomes 0.
            int neededBuffer = -5;
            if(entry.streamJob.MainStreamBuffer.getLastSegment().Length < 1.0F) {
                // Fix jumps to end when stream is not long enough
                neededBuffer = 0;
            }
            this.jumpToPosition(entry, neededBuffer, pps);
        }

        #endregion

        #region Sync

        /// <summary>
        /// Yields current timestamp of player for synchronisation with peers
        /// </summary>
        /// <param name="natHost">Used to determine best connection source address</param>
        /// <param name="playerId">player index</param>
        /// <returns>timestamp or null when no player or stream information is available</returns>
        public Timestamp getTimestamp(string natHost, int playerId)
        {
            // With exactly one player, that player is used whatever playerId says. Otherwise
            // playerId must be a registered number, or null is returned.
            var indexToPlayer = this.getIndexToPlayer();
            PlayerPlugin pp = null;
            if (indexToPlayer.Count == 1) {
                pp = indexToPlayer.Values.First();
            } else if (!indexToPlayer.TryGetValue(playerId, out pp)) {
                return null;
            }
            return getTimestamp(natHost, pp);
        }

        public Timestamp getTimestamp(string natHost, PlayerPlugin player)
        {
            
            // A player without a remote gives null.
            var rpc = player.RemoteControl;
            if(rpc == null) {
                return null;
            }
            return getTimestamp(natHost, rpc, player);
        }

        /// <summary>
        /// Yields current timestamp of player for synchronisation with peers
        /// </summary>
        /// <param name="natHost">Used to determine best connection source address</param>
        /// <param name="rpc">player</param>
        /// <param name="pp">(recommended) player who provides the stream to the remote player</param>
        /// <returns>timestamp or null when no player or stream information is available</returns>
        public Timestamp getTimestamp(string natHost, RemotePlayerController rpc, PlayerPlugin pp = null)
        {
            // With no player given, it is looked up from the remote, and that lookup throws
            // ArgumentException for an unknown remote.
            if(pp == null) {
                pp = getPlayerFromRemote(rpc);
            }
            if (pp == null) {
                return null;
            }

            List<StreamDestination> consumers = null;
            // The player's newest consumer is the reference for the stream start; a player with no
            // consumers gives null.
            if (!this.PlayerConsumer.TryGetValue(pp, out consumers)) {
                return null;
            }

            if (consumers == null || consumers.Count == 0) {
                return null;
            }
            StreamDestination dest = null;
            dest = consumers.Last();

            // Get StreamPosition
            bool paused = rpc.getPlayerStatus() == Playerstatus.Paused;
            // Whether the player is paused comes from asking the remote directly, not from
            // PlayerStati.
            DateTime currentPosition = new DateTime();
            // This remote must have an entry, since its StreamInformation is read.
            bool isLive = !MainController.getInstance().playerManager.getEntryFromRemote(rpc).StreamInformation.IsFixedLength;
            DateTime starttime;
            if (isLive) {
                // Live positions are measured from the recording time of the consumer's first
                // segment; without that time the call throws. Fixed-length positions are measured
                // from the default DateTime, so only the offset carries the position; for example,
                // 90 seconds become 1 minute 30 past that base.
                if (dest.StartSegmentInfo.RecordTime.HasValue) {
                    starttime = dest.StartSegmentInfo.RecordTime.Value;
                } else {
                    throw new Exception("Missing start time of livestream");
                }
            } else {
                starttime = new DateTime();
            }

            // Player is paused
            if (paused) {
                // A paused player's position is read synchronously through StreamPosition.
                currentPosition = starttime + TimeSpan.FromSeconds(rpc.StreamPosition);
            }
            // Is live, query stream position from player
            else {
                // A playing player's position is read from its next StreamPositionChanged event.
                // The handler stays attached for at most 2000 ms, and if no report arrives a
                // TimeoutException is raised.
                AutoResetEvent waitForPositionChange = new AutoResetEvent(false);
                int curtime = 0;
                EventHandler<StreamPositionChanged> sel = delegate (object s, StreamPositionChanged e)
                {
                    curtime = e.CurTime;
                    currentPosition = starttime + TimeSpan.FromSeconds(curtime);
                    waitForPositionChange.Set();
                };
                rpc.StreamPositionChanged += sel;
                bool waitSuccessfull = waitForPositionChange.WaitOne(2000);
                rpc.StreamPositionChanged -= sel;
                if (!waitSuccessfull) {
                    throw new TimeoutException("Player did not provide stream position information in time");
                }
            }
            // The stopwatch times the global time request, and its elapsed milliseconds are
            // subtracted from the returned time. For example, 12:00:00.300 fetched in 120 ms gives
            // 12:00:00.180. Value throws if no global time came back.
            var sw = new Stopwatch();
            sw.Start();
            DateTime nets = LansaRio.Time.Tools.getExactGloablTime((List<string>)null, 90).Value;
            DateTime exacttime = nets.Subtract(new TimeSpan(TimeSpan.TicksPerMillisecond * sw.ElapsedMilliseconds));
            sw.Stop();
            return new Timestamp() { IsPaused = paused, ExactTime = exacttime, isLive = isLive, StreamPosition = currentPosition };
        }
        /// <summary>
        /// Close players when closing the application
        /// </summary>
        public void Dispose()
        {
            // Copies the keys, because unregisterPlayer removes from players during the loop.
            // Players are all unregistered first, and only then asked to quit when
            // ClosePlayerOnExit is set.
            var pps = new List<PlayerPlugin>(this.players.Keys);
            foreach(var pp in pps) {
                this.unregisterPlayer(pp);
            }
            // Close player when close player is set
            if (MainSettings.getCurrent().WindowSettings.ClosePlayerOnExit) {
                foreach (var pp in pps) {
                    pp.RemoteControl.quit();
                }
            }
        }

        #endregion
    }
}
