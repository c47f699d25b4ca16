/*
 * Resolves a favourite, a list of URLs or a single URL into a playlist, then plays the first
 * entry. It uses either a player chosen from a profile or an already running player. execute picks
 * a resolving command, subscribes one of two handlers to its Finished event and starts it. The
 * handler applies the requested quality, chooses the player and hands the entry to PlayStream. It
 * then raises this command's Finished with the playlist, or with the exception if resolving
 * failed. When the command is built from JSON, JSON_Init must fill the same fields before execute
 * runs, and getContract describes the accepted parameters.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using TeltaVo.View.Components.DataGridViewCells;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TeltaVo.Controller.Commands {
    public class ResolveAndPlay : ICommand, InformsWhenFinished, JSON_Parsable {
        /// <summary>
        /// Holds the resolver started by execute so the handlers can detach from it once it
        /// succeeds.
        /// </summary>
        ICommand resolveCommand;
        public const string CommandName = "ResolveAndPlay";
        /// <summary>
        /// Receives either the Exception from resolving or the resulting Playlist, which can be
        /// null on the favourite path.
        /// </summary>
        public event EventHandler<object> Finished;


        public string Name {
            get {
                return CommandName;
            }
        }

        public IFavourite favourite { get; private set; }
        public string URL { get; private set; }
        /// <summary>
        /// Publicly settable, unlike URL. When non-null it is used instead of URL, but a favourite
        /// takes precedence over both.
        /// </summary>
        public List<string> URLs { get; set; }
        public string PlayerProfileName { get; private set; }
        /// <summary>
        /// When set, playback goes to this running player, and PlayerProfileName and StartNewPlayer
        /// are not consulted.
        /// </summary>
        public PlayerPlugin PP { get; private set; }
        public string QualityName { get; private set; }
        public bool StartNewPlayer { get; private set; }
        /// <summary>
        /// Shared by JSON_Init and getContract, so the key that is read and the key that is
        /// documented stay the same.
        /// </summary>
        public const string STREAM_URL_PARAMNAME = "URL";

        public ResolveAndPlay() {
        }

        public ResolveAndPlay(IFavourite favourite, bool startNewPlayer = false) {
            this.favourite = favourite;
            this.StartNewPlayer = startNewPlayer;
        }

        public ResolveAndPlay(string url, string playerProfileName = null, string qualityName = null, bool startNewPlayer = false, PlayerPlugin pp = null) {
            this.URL = url;
            this.PlayerProfileName = playerProfileName;
            this.QualityName = qualityName;
            this.StartNewPlayer = startNewPlayer;
            this.PP = pp;
        }

        /// <summary>
        /// The order of choice is favourite, then URLs, then URL, and only one resolver is created
        /// per call.
        /// </summary>
        public void execute() {
            if (favourite != null) {
                resolveCommand = new Resolving.ResolveFavourite(favourite, false);
                ((Resolving.ResolveFavourite)resolveCommand).Finished += FavouriteResolve_Finished;
            } else {
                if (URLs != null) {
                    resolveCommand = new Resolving.ResolveURLs(URLs, true, null);
                    ((Resolving.ResolveURLs)resolveCommand).Finished += URLResolved_Finished;
                } else {
                    resolveCommand = new Resolving.ResolveURL(URL, null, URL, false, false);
                    ((Resolving.ResolveURL)resolveCommand).Finished += URLResolved_Finished;
                }
            }

          

            // Handlers are attached before the resolver starts, so a resolver that finishes
            // synchronously still reaches them.
            resolveCommand.execute();

        }

        void URLResolved_Finished(object sender, Tuple<Model.Playlist, Exception> e) {
            // On failure, the exception is passed on and nothing is played.
            if (e.Item2 != null) {
                if (Finished != null) {
                    Finished(this, e.Item2);
                }
            } else {
                Model.Playlist result = e.Item1;


                // The quality is applied to every entry, although only the first one is played
                // below.
                if (QualityName != null) {
                    foreach (PlaylistEntry entry in result.Entries) {
                        entry.StreamInformation.setSelectedQualityByName(QualityName);
                    }
                }


                if (resolveCommand is Resolving.ResolveURL)
                    ((Resolving.ResolveURL)resolveCommand).Finished -= URLResolved_Finished;

                if (resolveCommand is Resolving.ResolveURLs)
                    ((Resolving.ResolveURLs)resolveCommand).Finished -= URLResolved_Finished;



                // An empty playlist plays nothing, but Finished is still raised with it below.
                if (!result.Entries.Any()) {
                    // Nothing to play.
                } else if (PP == null) {
                    // The named profile is used when found. Otherwise, including when no name was
                    // given, the player manager's selected profile is used.
                    PlayerProfile playerProfile = MainSettings.getCurrent().getPlayerProfileByName(PlayerProfileName);
                    if (playerProfile == null) {
                        playerProfile = MainController.getInstance().playerManager.SelectedPlayerProfile;
                    }

                    // Only the first entry is played; an empty playlist plays nothing.
                    startPlayer(result.Entries[0], playerProfile);
                } else {
                    showInRunningPlayer(result.Entries[0], PP);
                }

                if (Finished != null) {
                    Finished(this, result);
                }
            }

          
        }

        /// <summary>
        /// Item1 pairs the resolved favourite with its playlist, and Item2 carries a resolving
        /// error.
        /// </summary>
        void FavouriteResolve_Finished(object sender, Tuple<Tuple<IFavourite, Model.Playlist>, Exception> result) {
            if (result.Item2 != null) {
                if (Finished != null) {
                    Finished(this, result.Item2);
                }
            } else {
                ((Resolving.ResolveFavourite)resolveCommand).Finished -= FavouriteResolve_Finished;
                Model.Playlist pl = result.Item1.Item2;
                // A null or empty playlist skips playback, but Finished is still raised with it.
                if (pl != null && pl.Entries.Any()) {


                    if (PP == null) {
                        PlayerProfile playerProfile = null;
                        // A single favourite supplies its own player profile, while a folder takes
                        // the profile of its first favourite.
                        if (favourite is Favourite) {
                            playerProfile = ((Favourite)favourite).Player;
                        } else {
                            playerProfile = ((FavouriteFolder)favourite).Favourites.First().Player;
                        }

                        startPlayer(pl.Entries[0], playerProfile);
                    } else {
                        showInRunningPlayer(pl.Entries[0], PP);
                    }

                }

                if (Finished != null) {
                    Finished(this, pl);
                }
            }
        }

        /// <summary>
        /// When StartNewPlayer is false and a main player already exists, pp stays null and
        /// PlayStream receives no player plugin. Otherwise a plugin is obtained for the profile.
        /// </summary>
        void startPlayer(PlaylistEntry entry, PlayerProfile playerProfile) {
            PlayerPlugin pp = null;
            if (StartNewPlayer) {
                pp = PlayerManager.getPlayerPluginForPlayerProfile(playerProfile);
            }


            else {
                if (MainController.getInstance().playerManager.MainPlayer == null) {
                    pp = PlayerManager.getPlayerPluginForPlayerProfile(playerProfile);
                }
            }

            new PlayStream(entry, 1, pp).execute();
        }

        void showInRunningPlayer(PlaylistEntry entry, PlayerPlugin pp) {
            new PlayStream(entry, 1, pp).execute();
        }

        /// <summary>
        /// Reads the JSON parameters into the same fields the constructors set. When FavPath is
        /// present, URL and PlayerProfileName are not read at all.
        /// </summary>
        public void JSON_Init(JObject parameter) {
            IDictionary<string, JToken> jol = parameter;

            // newPlayer defaults to false when absent.
            bool startNewPlayer = CommandFactory_JSON.getPropertyValue<bool>(jol, "newPlayer", false, false);
            this.StartNewPlayer = startNewPlayer;

            //Get values from JObject
            JToken favTok = null;
            if (jol.TryGetValue("FavPath", out favTok)) {

                JArray favPaths = CommandFactory_JSON.getArray<int>(favTok);
                if (favPaths != null) {

                    // The path elements are converted to ints, for example [0, 2] becomes {0, 2},
                    // and looked up in the current settings' favourites starting at position 0.
                    int[] favPath = (from jv in favPaths select (int)jv).ToArray();

                    this.favourite = FavouriteFolder.getFavouriteViaPath(favPath, MainSettings.getCurrent().Favourites, 0);
                }

            } else {
                // URL defaults to an empty string when absent, while PlayerProfileName defaults to
                // null, which later falls back to the selected profile.
                this.URL = CommandFactory_JSON.getPropertyValue<string>(jol, ResolveAndPlay.STREAM_URL_PARAMNAME, "", false);
                this.PlayerProfileName = CommandFactory_JSON.getPropertyValue<string>(jol, "PlayerProfileName", null, false);
            }

            // The default of -1 means no running player. An index missing from the map leaves PP
            // null, so playback falls back to profile selection.
            int runningPlayerIndex = CommandFactory_JSON.getPropertyValue<int>(jol, "RunningPlayerIndex", -1, false);
            if (runningPlayerIndex >= 0) {
                var indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
                PlayerPlugin pp = null;
                indexToPlayer.TryGetValue(runningPlayerIndex, out pp);
                this.PP = pp;
            }
        }

        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract(ResolveAndPlay.CommandName, "Resolves the given URL or Favourite, adds the result to the playlist and directly starts playing it (Either FavPath or URL must be given)",
                new JSONCommand_Contract.Property[] {
                    new JSONCommand_Contract.Property("FavPath", "array", "Selected Favourite, either this or URL must be given", false, typeof(FavouriteSelectionCell)),
                    new JSONCommand_Contract.Property(ResolveAndPlay.STREAM_URL_PARAMNAME, "string", "URL to resolve and play, if FavPath and this  given, FavPath will be used", false),
                    new JSONCommand_Contract.Property("PlayerProfileName","string","Only with URL. The Playerprofile to start the playback with, if nothing given, currently selected player", false,typeof(PlayerProfileSelectionCell)  ),
                    new JSONCommand_Contract.Property("newPlayer","bool","If true, the playback will be started with a new player", false),
                    new JSONCommand_Contract.Property("RunningPlayerIndex","integer","Zerobased Index of the running player to play the resolved URL or Favourite with", false)

                });
        }


    }
}
