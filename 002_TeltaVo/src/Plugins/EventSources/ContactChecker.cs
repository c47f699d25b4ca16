/*
 * Watches the connection manager and fires registered triggers when connections or contacts change
 * state. The static helpers build this plugin's triggers and tasks, and find or remove stored
 * tasks whose connection and contact parameters match. Registering the first trigger subscribes to
 * the manager's CompleteUpdate and ContactUpdate events, and removing the last one unsubscribes.
 * Each event handler works under one lock: it builds a new snapshot, compares it with the cached
 * snapshot from the previous event, calls EventCallback for each trigger that matches, and then
 * stores the new snapshot as the cache.
 */
using mattmc3.dotmore.Collections.Generic;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Tasks;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.EventSources
{
    /// <summary>
    /// This plugin checks the status of connections and contacts. It can react to connection stati changes and changes of contacts, for example
    /// if they are online or if they changed what they watch.
    /// </summary>
    public class ContactChecker : EventSourcePlugin, Plugin, IDisposable
    {
        public const string PLUGINNAME = "ContactChecker";

        #region parameters

        public const String TRIGGERPARAM_CONNECTIONID = "connectionId";
        public const String TRIGGERPARAM_CONTACTID = "contactId";
        public const String TRIGGERPARAM_TYPE = "triggerType";

        //Connection triggers ignore the contactId paramaters
        public const String TRIGGERPARAM_STATUSCHANGE_CONNECTIONCHANGE = "connectionChanged"; // connection stati changed
        public const String TRIGGERPARAM_STATUSCHANGE_CONNECTIONONLINE = "connectionOnline"; // any connection goes online
        public const String TRIGGERPARAM_STATUSCHANGE_CONNECTIONOFFLINE = "connectionOffline"; // any connection goes offline

        // Contact triggers need a contact id as extra param
        public const String TRIGGERPARAM_STATUSCHANGE_CONTACTONLINE = "contactOnline"; // a contact goes online
        public const String TRIGGERPARAM_STATUSCHANGE_CONTACTOFFLINE = "contactOffline"; // a contact goes offline
        // If a contact changes to watching stream a's stream? i.e., not only starts to watch, but switches to watching something else
        public const String TRIGGERPARAM_STATUSCHANGE_CONTACTPLAYERCHANGED = "contactPlayerChanged";
        #endregion

        /// <summary>
        /// Tells the editor whether a trigger type also needs a contact id. Connection types return
        /// false and contact types return true. Any other value, null included, falls through the
        /// switch and throws.
        /// </summary>
        public static Boolean doesTriggertypeNeedsContactId(String triggerType)
        {
            switch (triggerType)
            {
                case TRIGGERPARAM_STATUSCHANGE_CONNECTIONCHANGE:
                case TRIGGERPARAM_STATUSCHANGE_CONNECTIONONLINE:
                case TRIGGERPARAM_STATUSCHANGE_CONNECTIONOFFLINE:
                    return false;
                case TRIGGERPARAM_STATUSCHANGE_CONTACTONLINE:
                case TRIGGERPARAM_STATUSCHANGE_CONTACTOFFLINE:
                case TRIGGERPARAM_STATUSCHANGE_CONTACTPLAYERCHANGED:
                    return true;
            }
            throw new Exception("Unknown triggerType given: " + triggerType);
        }

        /// <summary>
        /// A stored task matches when each of its connection and contact parameters is either
        /// absent or equal to the argument. For example, a task with connectionId "A" and no
        /// contactId matches both ("A") and ("A", "c1"). A task that has a contactId does not match
        /// a call without one, because its value never equals null. An empty string counts as a
        /// present value, so it only matches an empty argument.
        /// </summary>
        public static List<TaskWrapper> GetAttachedTasks(String connectionId, String contactId = null)
        {
            return MainController.getInstance().taskManager.GetAllTasks(PLUGINNAME).Where(task =>
            {
                string temp1 = null;
                task.Trigger.TriggerParams.TryGetValue(TRIGGERPARAM_CONNECTIONID, out temp1);
                string temp2 = null;
                task.Trigger.TriggerParams.TryGetValue(TRIGGERPARAM_CONTACTID, out temp2);
                if (temp1 != null)
                {
                    if (temp1 != connectionId)
                    {
                        return false;
                    }
                }
                if (temp2 != null)
                {
                    if (temp2 != contactId)
                    {
                        return false;
                    }
                }
                return true;
            }).ToList();
        }

        /// <summary>
        /// A blank type defaults to connectionOnline when no contact is given, and to contactOnline
        /// when one is. The connectionId entry is always written, even as null, while contactId is
        /// added only when it is non-null, so GetAttachedTasks sees it as absent otherwise.
        /// </summary>
        public static EventTrigger GetEventTrigger(String connectionId, String contactId = null, String trigger_statusChange = null)
        {
            if (String.IsNullOrWhiteSpace(trigger_statusChange))
            {
                if (contactId == null)
                {
                    trigger_statusChange = TRIGGERPARAM_STATUSCHANGE_CONNECTIONONLINE;
                }
                else
                {
                    trigger_statusChange = TRIGGERPARAM_STATUSCHANGE_CONTACTONLINE;
                }
            }
            EventTrigger trigger = new EventTrigger(PLUGINNAME, new Dictionary<string, string> { { TRIGGERPARAM_CONNECTIONID, connectionId }, { TRIGGERPARAM_TYPE, trigger_statusChange } });

            if(contactId != null)
            {
                trigger.TriggerParams.Add(TRIGGERPARAM_CONTACTID, contactId);
            }
            return trigger;
        }

        /// <summary>
        /// Builds an enabled task that shows an InformUser message when the trigger fires. The
        /// friendly titles are only chosen when no trigger type is passed. With an explicit type,
        /// the task name stays "Connection changed" and the message title stays empty.
        /// </summary>
        public static TaskWrapper GetDefaultTaskwrapper(String connectionId, String contactId = null, String trigger_statusChange = null, String friendlyConnectionName = null, String friendlyContactName = null)
        {
            String informationTitle = "";
            String taskname = "Connection changed";
            if (String.IsNullOrWhiteSpace(trigger_statusChange))
            {
                if (contactId == null)
                {
                    trigger_statusChange = TRIGGERPARAM_STATUSCHANGE_CONNECTIONONLINE;
                    if (String.IsNullOrWhiteSpace(friendlyConnectionName))
                    {
                        informationTitle = "Connection changed";
                        taskname = "Connection changed";
                    }
                    else
                    {
                        informationTitle = "Connection " + friendlyConnectionName + " changed";
                        taskname = "Connection " + friendlyConnectionName + " changed";
                    }

                }
                else
                {
                    trigger_statusChange = TRIGGERPARAM_STATUSCHANGE_CONTACTONLINE;
                    if (String.IsNullOrWhiteSpace(friendlyContactName))
                    {
                        informationTitle = "Contact changed";
                        taskname = "Contact changed";
                    }
                    else
                    {
                        informationTitle = friendlyContactName + " changed";
                        taskname = friendlyContactName + " changed";
                    }
                }
            }
            Dictionary<String, String> parameters = InformUser.GetParameterDict(informationTitle, null, null, 15);
            Macro taskToDo = new Macro(InformUser.CommandName, parameters);
            return new TaskWrapper(taskname, GetEventTrigger(connectionId, contactId, trigger_statusChange), taskToDo, true);
        }
        /// <summary>
        /// Returns true only when at least one stored task matched, using the same matching rules
        /// as GetAttachedTasks.
        /// </summary>
        public static Boolean RemoveTasks(String connectionId, String contactId=null)
        {
            List<TaskWrapper> tasks = GetAttachedTasks(connectionId, contactId);
            if (tasks.Count > 0)
            {
                MainController.getInstance().taskManager.Removetasks(tasks);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Guards the trigger list and both caches, which are shared by the two event handlers and
        /// by registration.
        /// </summary>
        private Object _locker = new Object();
        /// <summary>
        /// Registered triggers. Its count going from zero to one, and back to zero, controls the
        /// event subscriptions.
        /// </summary>
        private List<EventTrigger> _customTrigger = new List<EventTrigger>();
        /// <summary>
        /// Names of the connections present in the last complete update that was processed.
        /// </summary>
        private HashSet<String> _connectionCache = new HashSet<string>();
        /// <summary>
        /// Connection name, then contact id, then a deep copy of the contact, as of the last
        /// contact update. Offline contacts are removed from it.
        /// </summary>
        private Dictionary<String, Dictionary<String, Contact>> _contactCache = new Dictionary<string, Dictionary<string, Contact>>();
        #region properties
        public String Name { get { return PLUGINNAME; } }
        public Boolean IsEnabled
        {
            get
            {
                return Settings.IsActivated;
            }
            set
            {
                Settings.IsActivated = value;
            }
        }
        public PluginSettings Settings { get; private set; }
        public ContactChecker_Settings CC_Settings
        {
            get
            {
                return Settings as ContactChecker_Settings;
            }
            set
            {
                this.Settings = value;
            }
        }

        public TaskWrapper.TriggeringHandler EventCallback
        {
            get;
            set;
        }

        public string ES_Description
        {
            get { return "This checks the status of connections and contacts. It can react to connection stati changes and changes of contacts, for example " +
                        "if they are online or if they changed what they watch."; }
        }
        #endregion

        public ContactChecker()
        {
            Settings = new ContactChecker_Settings();
        }
        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// A subscription is added only on the change from zero to one trigger, so the handlers are
        /// attached once however many triggers exist. Adding the same trigger twice stores it
        /// twice.
        /// </summary>
        public void RegisterTrigger(EventTrigger trigger)
        {
            lock (_locker)
            {
                _customTrigger.Add(trigger);
                if(_customTrigger.Count == 1)
                {
                    MainController.getInstance().connectionManager.CompleteUpdate += applyConnectionChange;
                    MainController.getInstance().connectionManager.ContactUpdate += connectionManager_ContactUpdate;
                }
            }
        }
        /// <summary>
        /// Handles a single contact update. It deep-copies the cache into a new state and puts a
        /// copy of the incoming contact wherever its id already appears, in any connection. It then
        /// adds the contact to, or removes it from, its own connection and checks every contact
        /// trigger against the old cache. Copying keeps the old cache unchanged, so the before and
        /// after views stay separate until the swap at the end.
        /// </summary>
        private void connectionManager_ContactUpdate(ConnectionPlugin conPlugin, Contact contact)
        {
            String connectionName = conPlugin.ConnectionSettings.ConnectionName;
            lock (_locker)
            {
                Dictionary<String, Dictionary<String, Contact>> state = new Dictionary<string, Dictionary<string, Contact>>();
                foreach (KeyValuePair<String, Dictionary<String, Contact>> connection in _contactCache)
                {
                    Dictionary<String, Contact> contacts = new Dictionary<string, Contact>();
                    foreach (KeyValuePair<String, Contact> tempContact in connection.Value)
                    {
                        if (contact.Id == tempContact.Key)
                        {
                            contacts.Add(contact.Id, contact.getDeepCopy());
                        }
                        else
                        {
                            contacts.Add(tempContact.Key, tempContact.Value.getDeepCopy());
                        }
                    }
                    state.Add(connection.Key, contacts);
                }
                // A connection seen for the first time gets an empty contact map, so the indexing
                // below cannot miss.
                if (!state.ContainsKey(connectionName))
                {
                    state[connectionName] = new Dictionary<string, TeltaVo.Model.Contacts.Contact>();
                }
                // An offline contact is removed from the new state. The offline check below counts
                // the updated contact as offline when it is missing from the new state.
                if (contact.Status.StatusMessage == "offline")
                {
                    state[connectionName].Remove(contact.Id);
                }
                else
                {
                    // A contact that is already present was replaced with the new copy in the loop
                    // above, so only new contacts are added here.
                    if (!state[connectionName].ContainsKey(contact.Id))
                    {
                        state[connectionName].Add(contact.Id, contact.getDeepCopy());
                    }
                }

                // Connection triggers have no case here and are handled only in
                // applyConnectionChange.
                foreach (EventTrigger trigger in _customTrigger)
                {
                    String triggerType = null;
                    if (!trigger.TriggerParams.TryGetValue(TRIGGERPARAM_TYPE, out triggerType))
                    {
                        continue;
                    }
                    String connectionID = null;
                    trigger.TriggerParams.TryGetValue(TRIGGERPARAM_CONNECTIONID, out connectionID);
                    // A blank connectionId matches any connection; getContacts then searches every
                    // connection.
                    if (!String.IsNullOrWhiteSpace(connectionID) && connectionID != connectionName)
                    {
                        // Connection does not concern me
                        continue;
                    }
                    String contactID = null;
                    trigger.TriggerParams.TryGetValue(TRIGGERPARAM_CONTACTID, out contactID);

                    Dictionary<String, Contact> tempContacts, tempContacts_old;
                    switch (triggerType)
                    {
                        case TRIGGERPARAM_STATUSCHANGE_CONTACTONLINE:
                            {
                                // Example: the cache holds conA with no contacts, and contact c1
                                // on conA arrives with a status other than offline. c1 is added to
                                // the state, its old entry is missing so it was not online, and
                                // the trigger fires.
                                tempContacts = getContacts(state, connectionID, contactID);
                                tempContacts_old = getContacts(_contactCache, connectionID, contactID);
                                // Contact(s) online?
                                foreach (KeyValuePair<String, Contact> pair in tempContacts)
                                {
                                    // is online now?
                                    Boolean nowOnline = pair.Value.Status.StatusMessage != "offline";
                                    Boolean wasOnline = tempContacts_old.ContainsKey(pair.Key) && tempContacts_old[pair.Key].Status.StatusMessage != "offline";
                                    if (nowOnline && !wasOnline)
                                    {
                                        if (EventCallback == null)
                                        {
                                            // These breaks leave only the foreach, so each trigger
                                            // fires at most once per update even when several
                                            // contacts came online.
                                            break;
                                        }
                                        EventCallback(this, trigger);
                                        break;
                                    }
                                }
                                break;
                            }
                        case TRIGGERPARAM_STATUSCHANGE_CONTACTOFFLINE:
                            {
                                tempContacts = getContacts(state, connectionID, contactID);
                                tempContacts_old = getContacts(_contactCache, connectionID, contactID);
                                // Walks the old contacts, because an offline contact has already
                                // been removed from the new state. A contact still present, or the
                                // updated one, fires the trigger when it was online before and is
                                // now missing or offline. Old contacts that are simply absent from
                                // the new state and are not the updated one are skipped.
                                foreach(KeyValuePair<String,Contact> pair in tempContacts_old)
                                {
                                    if (tempContacts.ContainsKey(pair.Key) || pair.Key == contact.Id)
                                    {
                                        // is offline now?
                                        Boolean nowOnline = tempContacts.ContainsKey(pair.Key) && tempContacts[pair.Key].Status.StatusMessage != "offline";
                                        Boolean wasOnline = tempContacts_old[pair.Key].Status.StatusMessage != "offline";
                                        if (!nowOnline && wasOnline)
                                        {
                                            if (EventCallback == null)
                                            {
                                                break;
                                            }
                                            EventCallback(this, trigger);
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        case TRIGGERPARAM_STATUSCHANGE_CONTACTPLAYERCHANGED:
                            {
                                tempContacts = getContacts(state, connectionID, contactID);
                                tempContacts_old = getContacts(_contactCache, connectionID, contactID);
                                // Only contacts in the old cache are compared, so a contact seen
                                // for the first time cannot fire this trigger. A cached contact
                                // that is now missing compares against an empty list, so it fires
                                // when it had any streaming status.
                                foreach (KeyValuePair<String, Contact> pair in tempContacts_old)
                                {
                                    List<StreamingStatus> statiOld = tempContacts_old[pair.Key].Status.StreamingStati;
                                    List<StreamingStatus> statiNew = new List<StreamingStatus>(); 
                                    if (tempContacts.ContainsKey(pair.Key))
                                    {
                                        statiNew = tempContacts[pair.Key].Status.StreamingStati;
                                    }
                                    // The lists are compared by count first, so the index-by-index
                                    // loop below only runs on lists of equal length.
                                    if(statiOld.Count != statiNew.Count)
                                    {
                                        if (EventCallback == null)
                                        {
                                            break;
                                        }
                                        EventCallback(this, trigger);
                                        break;
                                    }
                                    Boolean wasDifferent = false;
                                    for (int i = 0; i < statiOld.Count; i++)
                                    {
                                        // Entries are compared in list order on URL and player
                                        // status. The same entries in a different order therefore
                                        // count as a change.
                                        if(statiOld[i].CurrentlyWatching_URL != statiNew[i].CurrentlyWatching_URL
                                            || statiOld[i].PlayerStatus != statiNew[i].PlayerStatus)
                                        {
                                            if (EventCallback != null)
                                            {
                                                EventCallback(this, trigger);
                                            }
                                            wasDifferent = true;
                                            break;
                                        }
                                    }
                                    // Stops at the first contact that differs, so the trigger
                                    // fires at most once per update.
                                    if (wasDifferent)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                    }
                }
                // The new state becomes the baseline for the next contact update.
                _contactCache = state;
            }
        }
        /// <summary>
        /// Handles a complete update by comparing the set of connection names in it with the cached
        /// set. Connection triggers fire on changes in count or membership, and contactOffline
        /// triggers fire when a dropped connection held the wanted contact. Afterwards the contact
        /// caches of dropped connections are removed and the name set is replaced.
        /// </summary>
        private void applyConnectionChange(OrderedDictionary<ConnectionPlugin, List<Contact>> connectionsData)
        {
            // On these early returns the connection cache is not updated, so the next processed
            // update is compared with the last set that was processed.
            if(_customTrigger.Count <= 0)
            {
                return;
            }
            if (!IsEnabled)
            {
                return;
            }
            
            lock (_locker)
            {
                HashSet<String> newState = new HashSet<string>();
                foreach (KeyValuePair<ConnectionPlugin, List<Contact>> kvp in connectionsData)
                {
                    newState.Add(kvp.Key.ConnectionSettings.ConnectionName);
                }
                // Find out what changed
                foreach (EventTrigger trigger in _customTrigger)
                {
                    String triggerType = null;
                    if (!trigger.TriggerParams.TryGetValue(TRIGGERPARAM_TYPE, out triggerType))
                    {
                        // Invalid trigger, not used
                        continue;
                    }
                    String connectionID = null;
                    trigger.TriggerParams.TryGetValue(TRIGGERPARAM_CONNECTIONID, out connectionID);
                    switch (triggerType)
                    {
                        case TRIGGERPARAM_STATUSCHANGE_CONNECTIONCHANGE:
                            {
                                if (String.IsNullOrWhiteSpace(connectionID))
                                {
                                    // any connectionId
                                    if (newState.Count != _connectionCache.Count)
                                    {
                                        if (EventCallback != null)
                                        {
                                            EventCallback(this, trigger);
                                        }
                                    }
                                }
                                else
                                {
                                    // specific connection
                                    if (newState.Contains(connectionID) ^ _connectionCache.Contains(connectionID)) // different bool
                                    {
                                        if (EventCallback != null)
                                        {
                                            EventCallback(this, trigger);
                                        }
                                    }
                                }
                                break;
                            }
                        case TRIGGERPARAM_STATUSCHANGE_CONNECTIONONLINE:
                            {
                                if (String.IsNullOrWhiteSpace(connectionID))
                                {
                                    // any connection id
                                    if (newState.Count > _connectionCache.Count)
                                    {
                                        if (EventCallback != null)
                                        {
                                            EventCallback(this, trigger);
                                        }
                                    }
                                }
                                else
                                {
                                    // specific connection id
                                    if (!_connectionCache.Contains(connectionID) && newState.Contains(connectionID))
                                    {
                                        if (EventCallback != null)
                                        {
                                            EventCallback(this, trigger);
                                        }
                                    }
                                }
                                break;
                            }
                        case TRIGGERPARAM_STATUSCHANGE_CONNECTIONOFFLINE:
                            {
                                if (String.IsNullOrWhiteSpace(connectionID))
                                {
                                    // any connection id
                                    if (newState.Count < _connectionCache.Count)
                                    {
                                        if (EventCallback != null)
                                        {
                                            EventCallback(this, trigger);
                                        }
                                    }
                                }
                                else
                                {
                                    // specific connection id
                                    if (_connectionCache.Contains(connectionID) && !newState.Contains(connectionID))
                                    {
                                        if (EventCallback != null)
                                        {
                                            EventCallback(this, trigger);
                                        }
                                    }
                                }
                                break;
                            }
                        case TRIGGERPARAM_STATUSCHANGE_CONTACTOFFLINE:
                            {
                                // Connections that dropped since the last update are collected
                                // only when the count shrank, and are limited to the trigger's
                                // connection when one is set.
                                HashSet<String> disconnected = new HashSet<string>();
                                if (newState.Count < _connectionCache.Count)
                                {
                                    foreach (String temp in _connectionCache)
                                    {
                                        if (!newState.Contains(temp))
                                        {
                                            if (String.IsNullOrWhiteSpace(connectionID) || connectionID == temp)
                                            {
                                                disconnected.Add(temp);
                                            }
                                        }
                                    }
                                }
                                // Example: the cache holds {A, B}, the update holds only {A}, and
                                // the cached contacts of B include c1. A trigger for contactId c1
                                // fires, and the loop stops after the first firing.
                                String contactId = null;
                                trigger.TriggerParams.TryGetValue(TRIGGERPARAM_CONTACTID, out contactId);
                                foreach (String disconnectedCon in disconnected)
                                {
                                    if (_contactCache.ContainsKey(disconnectedCon))
                                    {
                                        Dictionary<String, Contact> tempContacts = _contactCache[disconnectedCon];
                                        Boolean inform = false;
                                        if (String.IsNullOrWhiteSpace(contactId))
                                        {
                                            // all contacts matter
                                            inform = true;
                                        }
                                        else if (tempContacts.ContainsKey(contactId))
                                        {
                                            // the wanted contact is here
                                            inform = true;
                                        }
                                        if (inform)
                                        {
                                            if (EventCallback != null)
                                            {
                                                EventCallback(this, trigger);
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            // The cache of this connection is removed after all
                                            // triggers have been checked.
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
                // Remove Contacts that are no longer connected
                if (_connectionCache.Count > newState.Count)
                {
                    foreach (String temp in _connectionCache)
                    {
                        if (!newState.Contains(temp))
                        {
                            _contactCache.Remove(temp);
                        }
                    }
                }
                _connectionCache = newState;
            }
        }
        /// <summary>
        /// Merges the contact maps of one connection, or of all connections when connectionId is
        /// blank, and filters them to one contact id unless that is blank. An unknown connection
        /// gives an empty map. If the same contact id exists in several connections, the one
        /// enumerated last wins.
        /// </summary>
        private Dictionary<String, Contact> getContacts(Dictionary<String, Dictionary<String, Contact>> state, String connectionId = null, String contactId = null)
        {
            Dictionary<String, Contact> res = new Dictionary<string, Contact>();
            List<Dictionary<String, Contact>> searchables = new List<Dictionary<string, Contact>>();
            if (!String.IsNullOrWhiteSpace(connectionId))
            {
                foreach (KeyValuePair<string, Dictionary<string, Contact>> kvp in state)
                {
                    if (kvp.Key == connectionId)
                    {
                        searchables.Add(kvp.Value);
                        break;
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, Dictionary<string, Contact>> kvp in state)
                {
                    searchables.Add(kvp.Value);
                }
            }
            foreach (Dictionary<string, Contact> con in searchables)
            {
                foreach (KeyValuePair<string, TeltaVo.Model.Contacts.Contact> kvp in con)
                {
                    if (String.IsNullOrWhiteSpace(contactId) || kvp.Key == contactId)
                    {
                        res[kvp.Key] = kvp.Value;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Passing null removes all triggers. Otherwise only the first equal entry is removed, so a
        /// trigger that was registered twice needs two calls.
        /// </summary>
        public void RemoveTrigger(EventTrigger trigger = null)
        {
            lock (_locker)
            {
                if (trigger == null)
                {
                    _customTrigger.Clear();
                }
                else
                {
                    _customTrigger.Remove(trigger);
                }
                // When no triggers remain, the handlers are detached and the connection set is
                // cleared. After a new registration, the first complete update therefore treats
                // every present connection as new.
                if (_customTrigger.Count <= 0)
                {
                    MainController.getInstance().connectionManager.CompleteUpdate -= applyConnectionChange;
                    MainController.getInstance().connectionManager.ContactUpdate -= connectionManager_ContactUpdate;
                    _connectionCache.Clear();
                }
            }
        }
        public EventTrigger GetDefautlTrigger()
        {
            // The default trigger has empty connection and contact ids, which mean any connection
            // and any contact. It has no triggerType, so both handlers skip it until a type is
            // set.
            return new EventTrigger(this.Name, new Dictionary<string, string> { { TRIGGERPARAM_CONNECTIONID, "" }, { TRIGGERPARAM_CONTACTID, "" } });
        }

        public List<EventTrigger> GetTriggers()
        {
            return _customTrigger;
        }

        public I_Eventsource_ParamEditor getTriggerEditView()
        {
            return new ContactChecker_ParamEditView();
        }

        public void Dispose()
        {

        }
    }
    /// <summary>
    /// Settings for ContactChecker. The base constructor receives the plugin type and the flag
    /// true; the class adds no fields of its own.
    /// </summary>
    [Serializable]
    public class ContactChecker_Settings : PluginSettings
    {
        public ContactChecker_Settings()
            :base(typeof(ContactChecker), true)
        {

        }
    }
}
