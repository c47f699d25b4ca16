/*
 * Keeps one playlist for the application and relays its events: entry status changes are passed on
 * as they are, and growth in the entry count becomes an EntriesAdded call that carries only the
 * new entries. Playback of an entry runs on a background task. That task picks a player, opens the
 * stream and blocks until the player closes. If opening fails, it either tells the user, switches
 * to a lower quality or the default player, or retries. It keeps going only while the entry is
 * still in the playlist. initialize must be called after construction, because only it subscribes
 * to the playlist's events.
 */
using LansaRio;
using TeltaVo.Controller.Commands;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TeltaVo.Controller
{
    public class PlaylistController : IDisposable
    {
        /// <summary>
        /// Raised for each status change of a playlist entry. The sender is whatever the playlist
        /// passed, not this controller.
        /// </summary>
        public event EventHandler<PlaylistEntry.Status> EntryChanged;

        /// <summary>
        /// Receives only the entries appended since the previous playlist change, never the whole
        /// list.
        /// </summary>
        public event Action<List<PlaylistEntry>> EntriesAdded;


        public Playlist CurrentPlaylist
        {
            get { return currentPlaylist;  }
        }

        /// <summary>
        /// Entry count seen at the last PlaylistChanged of any kind. It starts at 0, so the first
        /// Add after initialize reports every entry then present.
        /// </summary>
        private int playlistEntriesCount;

        private Playlist currentPlaylist;
        

        public PlaylistController()
        {
            currentPlaylist = new Playlist("MainPlaylist");
        }

        /// <summary>
        /// The constructor does not subscribe, so neither public event fires until this runs.
        /// Calling it twice subscribes twice, and each event is then raised twice.
        /// </summary>
        public void initialize()
        {
            CurrentPlaylist.EntryChanged += CurrentPlaylist_EntryChanged;
            CurrentPlaylist.PlaylistChanged += CurrentPlaylist_PlaylistChanged;
        }
        private void CurrentPlaylist_EntryChanged(object sender, PlaylistEntry.Status e)
        {
            if (EntryChanged != null)
                EntryChanged(sender, e);       
        }

        private void CurrentPlaylist_PlaylistChanged(Playlist.PlaylistChange obj)
        {
            // The baseline is updated before the change kind is checked. A removal or any other
            // change therefore resets it, and a later Add reports only what grew after that point.
            int curCount = CurrentPlaylist.Entries.Count;
            int oldCount = playlistEntriesCount;
            int entriesToBeAdded = curCount - playlistEntriesCount;
            playlistEntriesCount = curCount;

            if(obj == Playlist.PlaylistChange.Add)
            {
                if (oldCount == curCount)
                    return;

                // If the count shrank, nothing is reported, even though the change was flagged as
                // Add.
                if (entriesToBeAdded < 0)
                    return;

              //dont take to many entries, the list is reduced at will
                var onlyAddedEntries = new List<PlaylistEntry>();
                var tmp = CurrentPlaylist.Entries.ToList();
                // The new entries are taken from the end of a snapshot. Example: the old count was
                // 3 and the current count is 5, so entriesToBeAdded is 2 and GetRange(3, 2) yields
                // the entries at indices 3 and 4.
                onlyAddedEntries = tmp.GetRange(curCount - entriesToBeAdded, entriesToBeAdded);
                if (EntriesAdded != null)
                    EntriesAdded(onlyAddedEntries);
            }
        }

        /// <summary>
        /// This method starts a playlist entry. The player instance which will be used 
        /// is the return value. So the player could be closed again (but only the returned one, mind the default player)
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="ppName"></param>
        /// <returns></returns>
        public PlayerPlugin startPlaylist(PlaylistEntry entry, string ppName)
        {
            // With no profile name, the main or selected player is used as the overload below
            // chooses it. Null is returned, so the caller has no dedicated player to close.
            if(ppName == null)
            {
                startPlaylist(entry, 1, null);
                return null;
            }

            // The profile is looked up by name. An unknown name throws here, before any background
            // work starts.
            PlayerProfile pp = MainController.getInstance().playerManager.getPlayerProfileByName(ppName);
            if (pp == null)
                throw new Exception("No player profile with the name " + ppName + " available.");

            // A fresh player is created with copied settings, so closing it does not touch the
            // shared main player.
            var inst = PluginFactory.getNewInstanceWithCopiedSettings(pp.Settings) as PlayerPlugin;

            startPlaylist(entry, 1, inst);
            return inst;
        }


        /// <summary>
        /// This method launches the player for the given playlist entry.
        /// If no player is given, the PlayerManager will know 
        /// which player has to be launched
        /// 
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="segmentsToBuffer"></param>
        /// <param name="pp">a player just for this entry</param>
        /// <exception cref="System.Exception"></exception>
        public void startPlaylist(PlaylistEntry entry, int segmentsToBuffer = 1, PlayerPlugin pp = null)
        {
            // Stays false while a profile is selected, even if the player came from elsewhere. It
            // becomes true once the fallback default player is in use, which changes how a later
            // PlayerException is handled.
            bool usingDefaultPlayer = false;
            // Player choice order: the player passed in, then the manager's main player, then a
            // new instance built from the selected profile's settings.
            if(pp == null)
                pp = MainController.getInstance().playerManager.MainPlayer;
            if(pp == null)
                pp = PluginFactory.getNewInstanceWithCopiedSettings(MainController.getInstance()
                    .playerManager.SelectedPlayerProfile.Settings) as PlayerPlugin;

            string playerprofileName = null;
            // The profile name is only used in the message shown when a player fails to start.
            if(MainController.getInstance().playerManager.SelectedPlayerProfile != null)
            {
                playerprofileName = MainController.getInstance().playerManager.SelectedPlayerProfile.Name;
            }else
            {
                playerprofileName = "default";
                usingDefaultPlayer = true;
            }


            // Returns at once. All opening, retrying and user messages happen on a thread-pool
            // task.
            Task.Run(() =>
            {
                // A local copy of the qualities, so that removing failed ones while falling back
                // leaves the entry's own list unchanged.
                var availableQualities = new List<QualityEntry>(entry.StreamInformation.AvailableQualities);
                // Unknown errors (e.g. the stream dropped while playing) are retried with the same
                // settings, at most 3 times and 2 s apart, so a lasting error does not spin.
                int unknownErrorRetries = 0;

                // Every pass creates a new OpenStream with the current entry, player and quality.
                // The loop repeats after a failure only while the entry is still in the playlist,
                // so removing the entry stops further attempts.
                do
                {
                    var OpenStreamCommand = new OpenStream(entry, pp, segmentsToBuffer);

                    
                    Exception ex = null;
                    try
                    {
                        //block until player is closed                        
                        OpenStreamCommand.execute();
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }

                    
                    // Success also means the player ran and was closed, because execute blocks
                    // until then.
                    if (ex == null)
                        break; //nothing broke, leave do-while loop

                    // Stream-job, license and timeout failures are final: the user is informed and
                    // the loop ends.
                    if (ex is Exceptions.UnableToCreateStreamJobException)
                    {
                        MainController.getInstance().informUser(new Message("Can't load stream", "The entry can't be loaded, because following error occured: " + ex.Message, Message.MessageType.Error));
                        break;
                    }
                    if (ex is Exceptions.MissingFullLicenseException)
                    {
                        MainController.getInstance().informUser(new Message("Missing full license", ex.Message, Message.MessageType.Error));
                        break;
                    }
                    if(ex is CommandExecutionTimeout)
                    {
                        MainController.getInstance().informUser(new Message("Player timeout", "The player timed out and could not be started", Message.MessageType.Error));
                        break;
                    }
                    if (ex is QualityNotAvailableException)
                    {
                        var Exception = ex as QualityNotAvailableException;
                        // A temporary outage keeps the selected quality and stops without trying
                        // others.
                        if (Exception.OnlyTemporarilyNotAvailable)
                        {
                            //do not change the quality
                            MainController.getInstance().informUser(new Message("Stream not available", "The stream '" + entry.FriendlyName + "' is currently not available: " + Exception.Message, Message.MessageType.Error));
                            break;
                        }

                        if(!MainSettings.getCurrent().WindowSettings.TryNextQualityOnFailure)
                        {
                            MainController.getInstance().informUser(new Message("Quality not available", "The stream '" + entry.FriendlyName + "' does not provide the selected quality.", Message.MessageType.Error));
                            break;
                        }
                        else
                        {
                            //try next quality
                            availableQualities.Remove(entry.StreamInformation.SelectedQuality);

                            // Example: the qualities are [1080, 720, 480] and 1080 fails, so 1080
                            // is removed and 720 is selected. If 720 then fails, it is removed and
                            // 480 is tried. If 480 fails, the list is empty and the loop stops.
                            if(availableQualities.Count < 1)
                            {
                                //no other quality available
                                MainController.getInstance().informUser(new Message("Stream not available", "The stream '" + entry.FriendlyName + "' can't be played, no quality worked", Message.MessageType.Error));
                                break;
                            }
                            else
                            {
                                // The new quality is written into the entry itself. The next
                                // OpenStream, and later playback of this entry, use it.
                                entry.StreamInformation.setSelectedQuality(availableQualities[0]);
                            }
                            
                            
                        }    
                        
                    }
                    // This check is separate from the quality branch above, so a quality exception
                    // that is also a PlayerException switches players as well.
                    if (ex is PlayerException)
                    {
                        if(usingDefaultPlayer)
                        {
                            // The default player has already failed, so no other player is left to
                            // try. The exception is thrown inside the background task, not to the
                            // caller of startPlaylist.
                            throw new Exception("No player could be started, check settings.");
                            
                        }else
                        {
                            //something went wrong with the player profile, either there is no player with this name
                            //or something else
                            MainController.getInstance().informUser(new Message("A problem occured while starting the player " + playerprofileName, "The default player will be started instead", Message.MessageType.Error));

                        }
                        // The next pass uses the manager's default player. The flag makes a
                        // further player failure end the loop.
                        pp = MainController.getInstance().playerManager.getDefaultPlayerInstance();
                        usingDefaultPlayer = true;
                    }
                    else if (!(ex is QualityNotAvailableException))
                    {
                        MainController.writeDebug(this, "Unknown error occured while starting playlist: " + ex.Message);
                        // The counter is incremented before it is compared, so the fourth unknown
                        // failure gives 4 > 3 and ends the loop without waiting.
                        if (++unknownErrorRetries > 3)
                            break;
                        System.Threading.Thread.Sleep(2000);
                    }

                    //try again, if an exception occured
                } while (currentPlaylist.Entries.Contains(entry));

            });
            
        }

        public void Dispose()
        {
            // Releases the playlist. The controller's own event handlers are not unsubscribed
            // here.
            currentPlaylist.Dispose();
        }
    }


}
