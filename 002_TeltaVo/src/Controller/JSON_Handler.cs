/*
 * Connects JSON text clients to the running application. Incoming text goes to handle_JSON_input,
 * where the first property's name selects a command, a query or an information message. Outgoing
 * traffic leaves through the jsonOutput event as hand-built JSON strings: exception notices, event
 * envelopes from sendEvent, and query_result envelopes from executeQuery. The constructor fills
 * the static query registry by reflection on first use and subscribes to controller, player,
 * converter and window events, whose handlers resend full current state rather than deltas.
 * Dispose removes those subscriptions.
 */
using TeltaVo.Controller.JSON_Queries;
using TeltaVo.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller
{
    using Commands;
    using Model;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Web;
    using static ConverterManager;

    /// <summary>
    /// Subscriptions made in the constructor stay in place until Dispose, so an undisposed handler
    /// keeps forwarding controller events.
    /// </summary>
    public class JSON_Handler : IDisposable
    {
        /// <summary>
        /// The incoming switch matches only TYPE_COMMAND, TYPE_QUERY and TYPE_INFORMATION. The
        /// outgoing envelopes are built with literal "event" and "query_result" keys.
        /// </summary>
        public const string TYPE_REGISTEREVENT = "reg_event";
        public const string TYPE_UNREGSITEREVENT = "unreg_event";
        public const string TYPE_EVENT = "event";
        public const string TYPE_COMMAND = "command";
        public const string TYPE_QUERY = "query"; 
        public const string TYPE_INFORMATION = "information"; 
        public const string TYPE_QUERYRESULT = "query_result";

        /// <summary>
        /// A failed status makes executeQuery quote Result as a JSON string instead of embedding it
        /// as raw JSON.
        /// </summary>
        public const string QUERYSTATUS_SUCCESS = "success";
        public const string QUERYSTATUS_FAIL = "failed";
     

        /// <summary>
        /// These tags go into the type field of outgoing event envelopes built by the handlers
        /// below.
        /// </summary>
        public const string EVENTTYPE_EXCEPTION = "exception";
        public const string EVENTTYPE_MESSAGE = "message";
        public const string EVENTTYPE_MESSAGE_CLOSED = "message_closed";
        public const string EVENTTYPE_PLAYLIST_CHANGED = "playlist_changed";
        public const string EVENTTYPE_PLAYLISTENTRY_CHANGED = "playlistentry_changed";
        public const string EVENTTYPE_PLAYER_CHANGED = "player_changed";
        public const string EVENTTYPE_PLAYERS_CHANGED = "players_changed";
        public const string EVENTTYPE_RESOLVING_CHANGED = "resolving_changed";
        public const string EVENTTYPE_CONVERTER_CHANGED = "converter_changed";
        public const string EVENTTYPE_FEEDS_REFRESHED = "feeds_refreshed";
        public const string EVENTTYPE_CONTACTS_REFRESHED = "contacts_refreshed";
        public const string EVENTTYPE_SEARCH_FINISHED = "search_finished";


        /// <summary>
        /// Shared by all instances, this maps each query's Name to its concrete type. It is filled
        /// by the first constructor and never rebuilt, and getQueryResult needs it to be non-null.
        /// </summary>
        public static Dictionary<string, Type> AvailableQueries; 

        /// <summary>
        /// On success Result holds compact JSON text, or is empty when the query returned null. On
        /// failure it holds a plain error message.
        /// </summary>
        public class QueryResult
        {
            public string Result;
            public string QueryStatus;
        }

        /// <summary>
        /// Every outgoing text passes through here; when nothing is subscribed, replies and events
        /// are dropped.
        /// </summary>
        public event EventHandler<string> jsonOutput;

        /// <summary>
        /// Handles one message of the form {"&lt;type&gt;":{...}}. Only the first property is read
        /// and later ones are ignored. Parse, shape and handler errors are reported back through
        /// informAboutException rather than thrown to the caller.
        /// </summary>
        public void handle_JSON_input(string json)
        {
            JObject json_obj = null;
            try
            {
                // JObject.Parse throws JsonReaderException both for malformed text and for valid
                // JSON whose top level is not an object, such as an array.
                json_obj = JObject.Parse(json);
            }
            catch(JsonReaderException ex)
            {
                // The raw input is echoed inside the message, so informAboutException's escaping
                // of quotes and newlines is what keeps the reply parseable.
                informAboutException("Invalid json text given:'" + json + "'");
                return;
            }

            var properties = json_obj.Properties();
            JProperty firstProperty = null;
            // An empty object such as {} has no property to serve as the type.
            if(properties.Count() > 0)
            {
                firstProperty = properties.First();
            }
            else
            {
                informAboutException("No type given!");
                return;
            }
            string type = firstProperty.Name;
             
            JObject valueObject = null;
            try
            {
                // A non-object value, e.g. {"query":5} or {"query":null}, fails this cast and is
                // rejected before dispatch.
                valueObject = (JObject)firstProperty.Value;
            }
            catch(InvalidCastException ex)
            {
                informAboutException("Value must be a valid json object!");
                return;
            }
            
            // Exceptions from command creation, queries or option handling are turned into
            // exception messages for the client.
            try
            {
                switch (type)
                {
                    case TYPE_COMMAND:
                        {
                            // The command is built from the value object and enqueued. A malformed
                            // command is reported here only if CommandFactory_JSON throws while
                            // building it.
                            MainController.getInstance().commandQueue.enqueueCommand(CommandFactory_JSON.getCommandFromJSON(valueObject));
                            break;
                        }
                    case TYPE_QUERY:
                        {
                            // The query is answered synchronously, and its reply is emitted
                            // through jsonOutput before this call returns.
                            executeQuery(valueObject);
                            break;
                        }

                    case TYPE_INFORMATION:
                        {
                            // Forwards a notification option choice, e.g.
                            // {"information":{"Popupoption":{"msgId":3,"optionName":"..."}}}.
                            // Without a Popupoption object or a msgId, the message is dropped
                            // without any reply.
                            if(valueObject["Popupoption"] != null)
                            {
                                var opt = valueObject["Popupoption"] as JObject;
                                if(opt != null && opt["msgId"]!= null)
                                {
                                    var msgId = opt["msgId"].ToObject<int>();
                                    var opt_name = opt["optionName"].ToObject<string>();
                                    View.MainWindow.WindowInstance.Notficationhandler.HandleOption(msgId, opt_name);
                                }
                            }
                            break;
                        }
                    default:
                        {
                            // Unknown keys are reported back as errors, including the outgoing
                            // names "event" and "query_result".
                            informAboutException("Invalid type given '" + type + "'");
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                informAboutException(ex.Message);
            }
        }

        /// <summary>
        /// Fetch all events from MainController and link them to a JSON output.
        /// </summary>
        public void registerEvents()
        {
            // These subscriptions are made on whichever playlist is CurrentPlaylist at this
            // moment. A playlist assigned later is not observed by this handler.
            MainController.getInstance().playlistController.CurrentPlaylist.SelectedQualityChanged += PlaylistEntryChanged;
            MainController.getInstance().playlistController.CurrentPlaylist.EntryChanged += CurrentPlaylist_EntryChanged;
            MainController.getInstance().playlistController.CurrentPlaylist.PlaylistChanged += PlaylistChanged;
            MainController.getInstance().MessageCreated += JSON_Handler_MessageCreated;
            // Requires MainWindow.WindowInstance to exist when this runs.
            MainWindow.WindowInstance.Notficationhandler.NotificationClosed += Notficationhandler_NotificationClosed;
            MainController.getInstance().resolverManager.RunningResolvingTasks_Changed += resolverManager_RunningResolvingTasks_Changed;
            MainController.getInstance().playerManager.PlayerChanged += PlayerManager_PlayerChanged;
            MainController.getInstance().playerManager.PlayerChangedEntry += PlayerManager_PlayerChangedEntry;
            MainController.getInstance().playerManager.PlayerAdded += PlayerManager_PlayerAddedRemoved;
            MainController.getInstance().playerManager.PlayerRemoved += PlayerManager_PlayerAddedRemoved;
            MainController.getInstance().converterManager.ConverterAdded += converterManager_ConverterAddedRemoved;
            MainController.getInstance().converterManager.ConverterProgressChanged += converterManager_ConverterProgressChanged;
            MainController.getInstance().converterManager.ConversionFinished += converterManager_ConversionFinished;
            MainController.getInstance().converterManager.ConverterRemoved += converterManager_ConverterAddedRemoved;
            MainController.getInstance().feedManager.NewLinksArrived += FeedManager_NewLinksArrived;
            MainController.getInstance().connectionManager.StateChanged += ConnectionManager_StateChanged;
            MainController.getInstance().searchManager.AsyncSearchFinished += searchManager_AsyncSearchFinished;
        }


        /// <summary>
        /// Builds one player's status: the Playerstatus name plus position, length, volume, and the
        /// index and name the player manager reports for it.
        /// </summary>
        public static JObject getSimpleJSON(RemotePlayerController rpc)
        {
            JObject status = new JObject();
            // Enum.GetName returns null for a value without a named member, which would make
            // status a JSON null.
            String playerstatus = Enum.GetName(typeof(Controller.PlayerManager.Playerstatus), rpc.getPlayerStatus());

            status["status"] = playerstatus;
            status["position"] = rpc.StreamPosition;
            status["length"] = rpc.StreamLength;
            status["volume"] = rpc.Volume;
            status["index"] = MainController.getInstance().playerManager.getIndexOf(rpc);
            status["name"] = MainController.getInstance().playerManager.getPlayerName(rpc);
            return status;
        }

        /// <summary>
        /// Wraps the player's status together with its playlist entry's index, the current
        /// playlist's entry count and the entry's display name. The entry comes from the player
        /// manager's mapping for the player's remote control.
        /// </summary>
        public static JObject getSimpleJSON(PlayerPlugin p)
        {

            PlaylistEntry entryForPlayer = MainController.getInstance().playerManager.getEntryFromRemote(p.RemoteControl);
            Playlist pl = MainController.getInstance().playlistController.CurrentPlaylist;

            JObject obj = new JObject()
            {
                ["player"] = getSimpleJSON(p.RemoteControl),
            };
                        
            int entry_index = entryForPlayer.getIndex();

            obj["entry_index"] =entry_index;
            obj["entry_count"] = MainController.getInstance().playlistController.CurrentPlaylist.Entries.Count;
            obj["entry_name"] = entryForPlayer.FriendlyName;

            return obj;
        }

        /// <summary>
        /// Sends the whole player list on every change, not a delta; two players give
        /// [{...},{...}], one getSimpleJSON(PlayerPlugin) object each.
        /// </summary>
        void sendPlayerUpdates()
        {
            List<PlayerPlugin> pl = MainController.getInstance().playerManager.getPlayers(null);

            JArray jarr = new JArray();
            foreach(var p in pl)
            {
                jarr.Add(getSimpleJSON(p));
            }

            sendEvent(EVENTTYPE_PLAYERS_CHANGED, jarr.ToString(Formatting.None));

        }

        /// <summary>
        /// The three player handlers ignore their arguments and all resend the full list.
        /// </summary>
        private void PlayerManager_PlayerChangedEntry(object sender, PlaylistEntry e)
        {
            sendPlayerUpdates();
        }

        private void PlayerManager_PlayerAddedRemoved(PlayerPlugin pp)
        {
            sendPlayerUpdates();
        }

        private void PlayerManager_PlayerChanged(PlaylistEntry entry, RemotePlayerController rpc)
        {
            sendPlayerUpdates();
        }


        /// <summary>
        /// Sends every current resolving task as one array, each built by its own getSimpleJSON. An
        /// empty task list gives [].
        /// </summary>
        private void resolverManager_RunningResolvingTasks_Changed(List<ResolverManager.ResolvingTask> tasks)
        {

            var tasks_json = tasks.Select(t => t.getSimpleJSON());
            JArray allTasks = new JArray();

            foreach(var ta in tasks_json)
            {
                allTasks.Add(ta);
            }

            //Send out the event
            sendEvent(EVENTTYPE_RESOLVING_CHANGED, allTasks.ToString(Formatting.None));
        }


        /// <summary>
        /// The sender must be the changed PlaylistEntry, otherwise the cast throws. The Status
        /// argument is ignored and the entry's full JSON is sent instead.
        /// </summary>
        private void CurrentPlaylist_EntryChanged(object sender, PlaylistEntry.Status e)
        {
            PlaylistEntry entry = (PlaylistEntry)sender;
            //Send out the event
            sendEvent(EVENTTYPE_PLAYLISTENTRY_CHANGED, entry.getSimpleJSON().ToString(Formatting.None));
        }

        private void JSON_Handler_MessageCreated(Message msg)
        {
            //Send out the event.
            sendEvent(EVENTTYPE_MESSAGE, msg.getSimpleJSON().ToString(Formatting.None));
        }

        /// <summary>
        /// The id is emitted as a JSON string, e.g. id 7 gives content {"id":"7"}.
        /// </summary>
        private void Notficationhandler_NotificationClosed(int id)
        {
            sendEvent(EVENTTYPE_MESSAGE_CLOSED, "{\"id\":\"" + id + "\"}");
        }

        /// <summary>
        /// The change details are ignored; the whole current playlist is resent.
        /// </summary>
        private void PlaylistChanged(Playlist.PlaylistChange pl)
        {
            //Send the event out.
            sendEvent(EVENTTYPE_PLAYLIST_CHANGED, (MainController.getInstance().playlistController.CurrentPlaylist.get_SimpleJSON_Object()).ToString(Formatting.None));

        }

        /// <summary>
        /// Quality changes share the playlistentry_changed type with other entry changes, so
        /// clients receive both in the same form.
        /// </summary>
        private void PlaylistEntryChanged(PlaylistEntry entry)
        {
            //Send the event out.
            sendEvent(EVENTTYPE_PLAYLISTENTRY_CHANGED, entry.getSimpleJSON().ToString(Formatting.None));
        }

        /// <summary>
        /// Sends all converters as an array of {entry, progress, id, finished}. Here entry is the
        /// current playlist's IndexOf the converter's entry.
        /// </summary>
        void sendConverterUpdates(ConverterPlugin finishedConverter = null)
        {
            var converters = MainController.getInstance().converterManager.getConverterToEntry();

            JArray basearr = new JArray();


        

            foreach(var entry in converters)
            {
                ConverterPlugin conv = entry.Key;
                PlaylistEntry en = entry.Value;

                JObject converter = new JObject();

                converter["entry"] = MainController.getInstance().playlistController.CurrentPlaylist.IndexOf(en);
                converter["progress"] = conv.Progress;
                converter["id"] = conv.Id;

                //If this was the converter which is about to be deleted, make it be finished.
                converter["finished"] = (conv == finishedConverter && conv.Progress == 100);
                basearr.Add(converter);
            }

            sendEvent(EVENTTYPE_CONVERTER_CHANGED, basearr.ToString(Formatting.None));
        }


        private void converterManager_ConverterProgressChanged(ConverterPlugin converter, PlaylistEntry entry, int progress)
        {
            sendConverterUpdates();
        }

        private void converterManager_ConversionFinished(ConverterPlugin converter, PlaylistEntry entry)
        {
            // This is the only path that passes a converter, so only a finished conversion can
            // mark an item finished.
            sendConverterUpdates(converter);
        }

        private void converterManager_ConverterAddedRemoved(ConverterPlugin converter, PlaylistEntry entry)
        {
            sendConverterUpdates();
        }

        /// <summary>
        /// The links in the argument are ignored. The GetFeeds query runs with a null parameter and
        /// its complete result is sent.
        /// </summary>
        private void FeedManager_NewLinksArrived(Dictionary<Feed, List<Feed.FeedEntry>> obj)
        {
            var getFeeds = new TeltaVo.Controller.JSON_Queries.GetFeeds();

            //Send a complete refresh of all feeds
            sendEvent(EVENTTYPE_FEEDS_REFRESHED, getFeeds.exceutQuery(null).ToString(Formatting.None));
        }

        private void ConnectionManager_StateChanged(JObject obj)
        {
            //Send out the event
            sendEvent(EVENTTYPE_CONTACTS_REFRESHED, obj.ToString(Formatting.None));
        }

        private void searchManager_AsyncSearchFinished(object sender, Model.Search.AsyncSearchResult e)
        {
            // The search result serializes itself, and that JSON becomes the event content.
            var searchObj = e.getJSON(false);

            sendEvent(EVENTTYPE_SEARCH_FINISHED, searchObj.ToString(Formatting.None));
        }

        /// <summary>
        /// Unlinks all events coming from MainController.
        /// </summary>
        public void unregisterEvents()
        {
            // These removals must mirror registerEvents one by one. The playlist handlers are
            // removed from the current CurrentPlaylist, so if a different playlist was subscribed,
            // its subscriptions remain.
            MainController.getInstance().playlistController.CurrentPlaylist.SelectedQualityChanged -= PlaylistEntryChanged;
            MainController.getInstance().playlistController.CurrentPlaylist.EntryChanged -= CurrentPlaylist_EntryChanged;
            MainController.getInstance().playlistController.CurrentPlaylist.PlaylistChanged -= PlaylistChanged;
            MainController.getInstance().MessageCreated -= JSON_Handler_MessageCreated;
            MainWindow.WindowInstance.Notficationhandler.NotificationClosed -= Notficationhandler_NotificationClosed;
            MainController.getInstance().resolverManager.RunningResolvingTasks_Changed -= resolverManager_RunningResolvingTasks_Changed;
            MainController.getInstance().playerManager.PlayerChanged -= PlayerManager_PlayerChanged;
            MainController.getInstance().playerManager.PlayerChangedEntry -= PlayerManager_PlayerChangedEntry;
            MainController.getInstance().playerManager.PlayerAdded -= PlayerManager_PlayerAddedRemoved;
            MainController.getInstance().playerManager.PlayerRemoved -= PlayerManager_PlayerAddedRemoved;
            MainController.getInstance().converterManager.ConverterAdded -= converterManager_ConverterAddedRemoved;
            MainController.getInstance().converterManager.ConverterProgressChanged -= converterManager_ConverterProgressChanged;
            MainController.getInstance().converterManager.ConversionFinished -= converterManager_ConversionFinished;
            MainController.getInstance().converterManager.ConverterRemoved -= converterManager_ConverterAddedRemoved;
            MainController.getInstance().feedManager.NewLinksArrived -= FeedManager_NewLinksArrived;
            MainController.getInstance().connectionManager.StateChanged -= ConnectionManager_StateChanged;
            MainController.getInstance().searchManager.AsyncSearchFinished -= searchManager_AsyncSearchFinished;
        }

        /// <summary>
        /// Informs the json client that a falsy json was given which produced an exception in the SBR.
        /// </summary>
        public void informAboutException(string exception)
        {
            // Only Environment.NewLine sequences and double quotes are escaped before wrapping.
            // For example, the text a"b is sent as {"exception":"a\"b"}.
            exception = exception.Replace(Environment.NewLine, "\\n");
            exception = exception.Replace("\"", "\\\"");
            string errorMsg = "{\"exception\":\"" + exception + "\"}";
            if (jsonOutput != null)
                jsonOutput(this, errorMsg);
        }

        public void sendEvent(string eventType, string eventMsg)
        {
            // eventMsg is inserted unquoted, so it must already be valid JSON. For example, type
            // message_closed with {"id":"7"} emits
            // {"event":{"type":"message_closed","content":{"id":"7"}}}.
            string errorMsg = "{\"event\":{\"type\":\"" + eventType + "\",\"content\":" + eventMsg + "}}";

            if (jsonOutput != null)
                jsonOutput(this, errorMsg);
        }

        

        /// <summary>
        /// Expects {"id":...,"type":"&lt;query name&gt;","parameter":{...}}. The id is optional,
        /// defaults to an empty string and is echoed back so the client can pair the reply with its
        /// request.
        /// </summary>
        public void executeQuery(JObject obj)
        {
            string id = "";
            if (obj["id"] != null)
                id = (string)obj["id"];
            
            // This exception is caught in handle_JSON_input and sent as an exception message, not
            // as a query_result.
            if (obj["type"] == null)
                throw new Exception("No type given in query!");


            // A missing parameter arrives as null. A non-object parameter makes the cast throw.
            var qr = getQueryResult((string) obj["type"], (JObject) obj["parameter"]);

            
            // A failure message is plain text, so JsonConvert.ToString quotes and escapes it. A
            // success result is already JSON and is embedded as is, with an empty result becoming
            // null.
            string resultJson = qr.QueryStatus == QUERYSTATUS_FAIL ? JsonConvert.ToString(qr.Result) : (string.IsNullOrEmpty(qr.Result) ? "null" : qr.Result);
            // The id is always written as a JSON string, so a request id of 5 comes back as "5".
            string result = "{\"query_result\":{\"id\":\"" + id + "\",\"status\":\"" + qr.QueryStatus + "\",\"result\":" + resultJson + "}}";

            if (jsonOutput != null)
                jsonOutput(this, result);
           
        }


        /// <summary>
        /// Each call builds a fresh instance of the registered type through its parameterless
        /// constructor and runs it. Construction and execution errors become a failed result
        /// carrying the exception message. An unknown name becomes a failed result naming the
        /// query.
        /// </summary>
        public static QueryResult getQueryResult(string queryName, JObject parameter)
        {
            Type queryType;
            if(AvailableQueries.TryGetValue(queryName, out queryType))
            {
                try
                {

                    // If the type has no parameterless constructor, GetConstructor returns null
                    // and the call throws. The catch turns that into a failed result.
                    var instance = queryType.GetConstructor(new Type[0]).Invoke(new object[0]) as Absctract_JSON_Query;
                    var result = instance.exceutQuery(parameter);

                    // A null result counts as success with an empty Result, which executeQuery
                    // sends as JSON null.
                    if (result == null)
                        return new QueryResult()
                        {
                            QueryStatus = QUERYSTATUS_SUCCESS,
                            Result = "",
                        };
                    else return new QueryResult()
                    {
                        QueryStatus = QUERYSTATUS_SUCCESS,
                        Result = result.ToString(Formatting.None),
                    };
                }
                catch(Exception ex)
                {
                    return new QueryResult()
                    {
                        QueryStatus = QUERYSTATUS_FAIL,
                        Result = ex.Message,
                    };
                }
            }
            else
            {
                return new QueryResult()
                {
                    QueryStatus = QUERYSTATUS_FAIL,
                    Result = "Unknown query type '" + queryName +"'",
                };
            }

        }

        /// <summary>
        /// Instantiates a new instance of the Json Handler, automatically registers all events and sets up the querying system.
        /// </summary>
        public JSON_Handler()
        {
            //Set up all querying classes.
            if (AvailableQueries == null)
            {
                // Each concrete subclass is instantiated once here, only to read its Name. Two
                // classes with the same Name make Add throw, which aborts the constructor and
                // leaves the map partly filled.
                AvailableQueries = new Dictionary<string, Type>();
                var queries = LansaRio.Common.getAllChildClasses(typeof(Absctract_JSON_Query));
                foreach(var query in queries)
                {
                    if (!query.IsAbstract)
                    {
                        var instance = query.GetConstructor(new Type[0]).Invoke(new object[0]) as Absctract_JSON_Query;
                        AvailableQueries.Add(instance.Name, query);
                    }
                }
            }

            // Subscribing here means the main controller, its managers and the main window must
            // already exist when a handler is constructed.
            registerEvents();
        }

        public void Dispose()
        {
            // Only the event subscriptions are removed; the shared query map stays in place for
            // later handlers.
            unregisterEvents();
        }
    }
}
