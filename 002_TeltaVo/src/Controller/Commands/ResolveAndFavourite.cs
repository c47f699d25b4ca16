/*
 * Resolves one URL, or a named list of URLs, into a playlist and queues a command that stores the
 * result as favourites, optionally tied to a player profile. execute chooses a single-URL or
 * multi-URL resolver and waits for its Finished event. The handler then chooses between a single
 * favourite and a favourite list, and raises this command's own Finished with either the playlist
 * or the resolver's exception. JSON_Init sets only the single URL, so instances built from JSON
 * always take the single-URL path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaVo.Controller.Commands.Favourites;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Model;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Controller.Commands
{
    public class ResolveAndFavourite : ICommand, InformsWhenFinished, JSON_Parsable
    {
        private ICommand resolveCommand;

        public String Name
        {
            get { return "ResolveAndFavourite"; }
        }

        /// <summary>
        /// Used only while URLs is null; the two constructors fill one or the other.
        /// </summary>
        public string URL { get; private set; }
        public List<string> URLs { get; private set; }

        public PlayerProfile PlayerProfile { get; private set; }

        public string FavouriteListName { get; private set; }

        public event EventHandler<object> Finished;

        public ResolveAndFavourite() { }

        public ResolveAndFavourite(string url, PlayerProfile playerProfile = null)
        {
            URL = url;
            PlayerProfile = playerProfile;
        }

        public ResolveAndFavourite(string listName, List<string> urls, PlayerProfile playerProfile = null)
        {
            FavouriteListName = listName;
            URLs = urls;
            PlayerProfile = playerProfile;
        }

        /// <summary>
        /// Both resolvers are handled through ProvidesResult, so one handler serves either case.
        /// </summary>
        public void execute()
        {
            if (URLs == null)
                resolveCommand = new ResolveURL(URL, null, URL, false, true);
            else
            {
                resolveCommand = new ResolveURLs(URLs, false, FavouriteListName);
            }
            ((ProvidesResult<TeltaVo.Model.Playlist>)resolveCommand).Finished += URLResolved_Finished;
            resolveCommand.execute();
        }

        private void URLResolved_Finished(object sender, Tuple<TeltaVo.Model.Playlist, Exception> e)
        {
            // The exception itself is passed as the event argument, so subscribers must check
            // whether they received a Playlist or an Exception.
            if(e.Item2 != null) //error happened during execute
            {
                if(this.Finished != null)
                    Finished.Invoke(this, e.Item2);
                return;
            }
            TeltaVo.Model.Playlist playlist = e.Item1;
            ((ProvidesResult<TeltaVo.Model.Playlist>)resolveCommand).Finished -= URLResolved_Finished;
            // An empty result queues nothing, and Finished is not raised.
            if (playlist.Entries.Count == 0)
                return;
            ICommand addFavourite;
            // One entry becomes a single favourite; two or more become a favourite list.
            if (playlist.Entries.Count == 1) //single video, not playlist
            {
                addFavourite = new AddFavourite(playlist.Entries.First(), PlayerProfile);
            }
            else //playlist of videos/other playlists
            {
                // Name precedence: a non-empty FavouriteListName beats the playlist's own name,
                // which beats "new list". For example, a playlist named "Mix" with an empty
                // FavouriteListName gives "Mix".
                String listName = "new list";
                if (playlist.Name != null)
                    listName = playlist.Name;
                if (!string.IsNullOrEmpty(FavouriteListName))
                    listName = FavouriteListName;
                addFavourite = new AddFavourites()
                {
                    Favourites = playlist.Entries,
                    ListName = listName,
                    playerProfile = PlayerProfile
                };
            }
            // The favourite is added later through the command queue, so Finished fires once it is
            // queued, not once it is stored.
            MainController.getInstance().commandQueue.enqueueCommand(addFavourite);
            if(Finished != null)
                this.Finished.Invoke(this, playlist);
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<String, JToken> inputParams = parameter;
            this.URL = CommandFactory_JSON.getPropertyValue<string>(inputParams, 
                "URL", null, true);
            String playerProfileName = CommandFactory_JSON.getPropertyValue<string>(inputParams, 
                "PlayerProfileName", null, false);
            if(!string.IsNullOrEmpty(playerProfileName))
            {
                // The profile is looked up by name in the current settings; an empty or missing
                // name leaves PlayerProfile unset.
                PlayerProfile = MainSettings.getCurrent().getPlayerProfileByName(playerProfileName);
            }
            FavouriteListName = CommandFactory_JSON.getPropertyValue<string>(inputParams,
                "FavouriteListName", null, false);
        }

        /// <summary>
        /// Lists the three JSON keys read by JSON_Init; only URL is required.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Resolves the given URL and adds the result to the favourites",
                new JSONCommand_Contract.Property[] {
                new JSONCommand_Contract.Property("URL", "string", "URL to resolve", true, null),
                new JSONCommand_Contract.Property("PlayerProfileName", "string", "Name of the playerprofile attached" +
                    " to the new favourite", false, typeof(View.Components.DataGridViewCells.PlayerProfileSelectionCell)),
                new JSONCommand_Contract.Property("FavouriteListName", "string", "If the URL points at a playlist, this" +
                    " will be set for the list", false, null)
                });
        }
    }


}
