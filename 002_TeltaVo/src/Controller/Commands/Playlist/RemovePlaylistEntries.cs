using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class RemovePlaylistEntries : PlaylistModification_Command, ICommand, JSON_Parsable
    {
        public bool RemoveUnusedOnly { get; set; }
        
        /// <summary>
        /// Stays null when a constructor is given null entries or null indices; execute treats null
        /// as "clear the whole playlist".
        /// </summary>
        private List<PlaylistEntry> Entries;
        /// <summary>
        /// The parameterless constructor starts with an empty list, so execute removes nothing,
        /// unlike the null-argument constructors. JSON_Init replaces the list.
        /// </summary>
        public RemovePlaylistEntries()
        {
            Entries = new List<PlaylistEntry>();
        }
        public RemovePlaylistEntries(PlaylistEntry entry, bool removeUnusedOnly = false) : this(new PlaylistEntry[] { entry }, removeUnusedOnly) { }
        /// <summary>
        /// Creates a new Remove PlaylisEntries Command
        /// </summary>
        /// <param name="entries">PlaylistEntries which should be removed, null means all</param>
        /// <param name="removeUnusedOnly">Only the entries from the PlaylistEntries which are not used (no player nor stream destinations) will be removed</param>
        public RemovePlaylistEntries(IEnumerable<PlaylistEntry> entries = null,bool removeUnusedOnly = false)
        {
            if (entries != null)
            {
                List<PlaylistEntry> tmp = new List<PlaylistEntry>(entries);
                this.Entries = tmp;
            }
            this.RemoveUnusedOnly = removeUnusedOnly;
        }




        public RemovePlaylistEntries(int indexToRemove, bool removeUnusedOnly = false) : this(new int[] { indexToRemove }, removeUnusedOnly) { }

        /// <summary>
        /// Resolves the indices to entries at once, against the current playlist. Later removals
        /// therefore can't shift which entries are meant. An index out of range throws here.
        /// </summary>
        private void setupEntries(IEnumerable<int> indicesToRemove)
        {
            this.Entries = new List<PlaylistEntry>(indicesToRemove.Count());
            foreach (int index in indicesToRemove)
            {
                this.Entries.Add(MainController.getInstance().playlistController.CurrentPlaylist.Entries[index]);
            }
        }

        /// <summary>
        /// Creates a new Remove PlaylisEntries Command
        /// </summary>
        /// <param name="indicesToRemove">Indices of the PlaylistEntries which should be removed, null means all</param>
        /// <param name="removeUnusedOnly">Only the entries from the PlaylistEntries which are not used (no player nor stream destinations) will be removed</param>
        public RemovePlaylistEntries(IEnumerable<int> indicesToRemove = null, bool removeUnusedOnly = false)
        {
            if(indicesToRemove!=null)
            {
                this.setupEntries(indicesToRemove);
            }
            this.RemoveUnusedOnly = removeUnusedOnly;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void execute()
        {
            // A null list means all entries, so the work goes to ClearPlaylist. RemoveUnusedOnly
            // is not applied on this path.
            if(this.Entries==null)
            {
                new ClearPlaylist().execute();
                return;
            }
            bool usedEntry = false;
            for(int i=0;i<this.Entries.Count;i++)
            {
                PlaylistEntry entry = this.Entries[i];
                usedEntry = entry.HasConsumers;
                // With RemoveUnusedOnly set, entries that still have consumers are skipped and
                // everything else is removed.
                if (RemoveUnusedOnly & usedEntry) continue;
                // Only the final list position passes true to Remove. If that entry is skipped as
                // used, no call ever gets true.
                bool last = (this.Entries.Count - 1) == i;
                // Players are unregistered before the entry leaves the playlist, so no player is
                // left pointing at a removed entry.
                MainController.getInstance().playerManager.unregisterPlayers(entry);
                MainController.getInstance().playlistController.CurrentPlaylist.Remove(entry, last);
            }
        }

        public void JSON_Init(JObject parameter)
        {
            if(!parameter.ContainsKey("index"))
            {
                throw new Exception("Missing index paramter");
            }
            int[] tmp=null;
            JToken token = parameter["index"];
            // "index" may be a single int or an array of ints, e.g. 2 or [0,3]. Both end as an int
            // array.
            if(token is JArray)
            {
                tmp = token.ToObject<int[]>();
            }
            else
            {
                tmp = new int[] { token.ToObject<int>() };
            }


            setupEntries(tmp);
            
        }

        // Inherited via JSON_Parsable
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, 
                "Removes the specified playlistentry from the playlist", 
                new JSONCommand_Contract.Property[]
                {
                    new JSONCommand_Contract.Property("index","int","Zerobased index of the playlistentry to remove, can also be a array of indices",true),
                });
        }

        public string Name
        {
            get
            {
                return "RemovePlaylistEntries";
            }
        }
    }
}
