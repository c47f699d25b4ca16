using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Threading;
using LansaRio;
using TeltaVo.Controller;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Plugins.Remote {
	/// <summary>
	/// One JSON IPC command for mpv: the command name followed by its parameters, with an optional
	/// request id that mpv echoes back in its reply.
	/// </summary>
	class MPVJsonCommand {
		public string MpvCommand { get; set; }
		public int? RequestId { get; set; }
		public object[] Parameter { get; set; }

		public MPVJsonCommand(string com, object[] parameter = null, int? requestId = null) {
			this.MpvCommand = com;
			this.RequestId = requestId;
			this.Parameter = parameter;
		}

		/// <summary>
		/// Assembles and returns Command
		/// </summary>
		/// <returns>Command, usable by MPV</returns>
		public override string ToString() {
			JObject json = new JObject();
			List<object> commandArray = new List<object>();
			commandArray.Add(this.MpvCommand);
			if(this.Parameter != null) {
				commandArray.AddRange(Parameter);
			}
			JArray jsonArray = new JArray(commandArray.ToArray());
			json.Add("command", jsonArray);

			// Without a request id the reply cannot be matched, so SendCommand returns null
			// instead of waiting.
			if(this.RequestId != null) {
				json.Add("request_id", this.RequestId);
			}

			return json.ToString(Newtonsoft.Json.Formatting.None);
		}

		/// <summary>
		/// Creates a command usable for Changing Player Propertys
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyValue"></param>
		public static MPVJsonCommand SetPropertyCommand(string propertyName, string propertyValue, int? requestId = null) {
			List<string> param = new List<string> { propertyName, propertyValue };
			return new MPVJsonCommand("set_property_string", param.ToArray<string>(), requestId);
		}

		/// <summary>
		/// Always attaches a request id so SendCommand waits for the matching reply; the id comes
		/// from a tick-seeded Random, so two calls can receive the same value.
		/// </summary>
		public static MPVJsonCommand GetPropertyCommand(string propertyName) {
			int num = new Random((int)DateTime.Now.Ticks).Next();
			return new MPVJsonCommand("get_property_string", new string[] { propertyName }, num);
		}

		/// <summary>
		/// The event id comes first; mpv tags every property-change message with it, and
		/// handleEvent ignores ids not in registeredEvents.
		/// </summary>
		public static MPVJsonCommand ObservepropertyCommand(string propertyName, int eventId, int? requestId = null) {
			return new MPVJsonCommand("observe_property_string", new object[] { eventId, propertyName }, requestId);
		}

		public static MPVJsonCommand UnobservepropertyCommand(int eventId, int? requestId = null) {
			return new MPVJsonCommand("unobserve_property", new object[] { eventId }, requestId);
		}
	}
	//Remote connection to the MPV-Player.
	class MPVRemote {
		private static readonly object locker = new object();

		/// <summary>
		/// Gets a value indicating whether this MPVRemote is connected.
		/// </summary>
		/// <value><c>true</c> if this MPVRemote is connected; otherwise, <c>false</c>.</value>
		public bool IsConnected {
			// On Windows a non-null stream that is not a NamedPipeClientStream falls through to
			// the unix client check.
			get {
				if(!Common.RunningOnLinux) {
					if(namedPipe == null)
						return false;
					else if(namedPipe is NamedPipeClientStream)
						return (namedPipe as NamedPipeClientStream).IsConnected;
				}
				if(unixClient == null)
					return false;
				return unixClient.Connected;
			}
		}

		private JObject lastReceivedMessage; //the last message received
		private Dictionary<int, string> registeredEvents = new Dictionary<int, string>();
		private AutoResetEvent WaitForRespone = new AutoResetEvent(false); //to synchronize the async reading for responses
		private const int SendTimeout = 200; //max time to wait for a response
		private Stream namedPipe; //windows named pipe or unix unix socket
		private StreamWriter streamWriter;
		private StreamReader streamReader;
		private dynamic unixClient = null;

		public event Action<int> PositionChanged;
		public event Action<int> receivedTotalTime;
		public event Action<int> volumeChanged;
		public event Action <long>filesizeChanged;
		public event Action cacheRanLow;
		public event Action WantMinimize;
		public event Action ShowMenu;
		public event Action<string> OpenUrl;
		public event Action StreamEnded;
		public event Action StreamStopped;
		public event Action StreamPaused;
		public event Action StreamResumed;
		/// <summary>
		/// Occurence of this event mayhhappen on every StreamChange, that includes a change of the displayed Loadin-Image
		/// </summary>
		public event Action<string> StreamChangedTo;

		public MPVRemote(string pipeName) {
			// Connecting runs in the background, so commands sent right after construction hit a
			// null writer; the resulting exception is caught in SendCommand and logged.
			Task.Run(() => {
				if(!Common.RunningOnLinux) {
					namedPipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
					(namedPipe as NamedPipeClientStream).Connect(5000);
				} else {
					var connectUntil = DateTime.Now.AddMilliseconds(5000); // as the pipe's Connect(5000)
					Thread.Sleep(500);
					while(unixClient == null) {
						try {
							var x = Common.getUnixClient(pipeName);
							namedPipe = (Stream)x.GetStream();
							unixClient = x.Client;
						} catch(Exception) when (DateTime.Now < connectUntil) {
							Thread.Sleep(100); // mpv has not bound its socket yet
						}
					}
				}
				streamWriter = new StreamWriter(namedPipe);
				streamReader = new StreamReader(namedPipe);
				// The reader loop stops on disconnect or end of stream; any exception, such as an
				// unparsable line, also ends it, and after that no events or replies arrive.
				Task.Run(() => {
					string line = null;
					if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "RemoteMPV connection";
					try {
						while(true) {
							if(!this.IsConnected)
								break;
							line = streamReader.ReadLine();
							if(line == null)
								return;
							JObject json = JObject.Parse(line);
							// Only replies carrying a request_id are stored as the last message and
							// signal the waiter, so events cannot overwrite an awaited reply.
							if(json["event"] != null) {
								handleEvent(json);
							} else if(json["request_id"] != null) {
								lastReceivedMessage = json;
								WaitForRespone.Set();
							}
						}
					} catch(Exception e) {
						Console.WriteLine("Exception occured while reading stream: " + e.Message);
					}
				});

				// The fixed ids 1 to 9 have to be registered before registerEvent picks a free id,
				// otherwise an automatic id could take one of these numbers and Add would throw on
				// the duplicate key.
				registerEvent("playback-time", 1);
				registerEvent("pause", 2);
				registerEvent("path", 3);
				registerEvent("duration", 4);
				registerEvent("volume", 5);
				registerEvent("eof-reached", 6);
				registerEvent("file-size", 7);
				registerEvent("paused-for-cache", 8);
				registerEvent("term-status-msg", 9);

				string scriptPath = Path.Combine(MainController.StartupPath, "MPV_windowButtons.lua");
				this.SendCommand(new MPVJsonCommand("load-script", new string[] { scriptPath }));
			});
		}

		/// <summary>
		/// Handles a received JSon-Formatted Event-Message.
		/// </summary>
		/// <param name="com">The event</param>
		private void handleEvent(JObject com) {
			try {
				switch(com["event"].ToString()) {
					case "property-change":
						// Messages for unregistered ids leave only this switch; a null data value
						// leaves the handler entirely.
						if(!registeredEvents.ContainsKey((int)com["id"]))
							break;
						if(com["data"] == null || com["data"].Type == JTokenType.Null)
							return;
						switch(com["name"].ToString()) {
							case "playback-time":
								// mpv reports seconds as a float string; the fraction is
								// truncated, so 12.9 becomes 12.
								int time = (int)float.Parse(com["data"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
								if(PositionChanged != null)
									PositionChanged(time);
								break;
							case "path":
								if(StreamChangedTo != null)
									StreamChangedTo(com["data"].ToString());
								if(receivedTotalTime != null)
									receivedTotalTime(0); //seems like mpv doesnt reset duration like it should, reset it manually
								break;
							case "duration":
								int duration = (int)float.Parse(com["data"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
								if(receivedTotalTime != null)
									receivedTotalTime(duration);
								break;
							case "eof-reached":
								if(com["data"].ToString() == "yes" && StreamEnded != null)
									StreamEnded();
								break;
							case "pause":
								if(com["data"].ToString() == "no") {
									if(StreamResumed != null)
										StreamResumed();
								} else if(com["data"].ToString() == "yes") {
									if(StreamPaused != null)
										StreamPaused();
								}
								break;
							case "volume":
								int volume = (int)float.Parse(com["data"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
								if(volumeChanged != null)
									volumeChanged(volume);
								break;
							case "file-size":
								// This runs on the reader thread, and a blocking SendCommand here
								// would wait for a reply that only this thread can read. The
								// lookup is therefore moved to another task, with a short delay
								// first.
								Task.Run(() => {
									try {
										Thread.Sleep(250);
										JObject fileSizeCOM = SendCommand(MPVJsonCommand.GetPropertyCommand("file-size"));
										if(fileSizeCOM == null)
											return;
										string fileSizeString = dataFromResponse(fileSizeCOM);
										long fileSize = 0;
										// An unparsable size is reported as 0.
										long.TryParse(fileSizeString, out fileSize);
										if(filesizeChanged != null)
											filesizeChanged(fileSize);
									} catch(Exception) { }
								});
								break;
							case "paused-for-cache":
								if(com["data"].ToString() == "yes" && cacheRanLow != null)
									cacheRanLow();
								break;
							case "term-status-msg":
								string msg = com["data"].ToString();
								if(msg == "pls-minimize") {
									if(WantMinimize != null)
										WantMinimize();
									// Clearing status-msg lets the same message fire again later,
									// because the observer only reports changes.
									SendCommand(MPVJsonCommand.SetPropertyCommand("status-msg", ""));
								}
								if(msg == "show-menu") {
									if(ShowMenu != null)
										ShowMenu();
									SendCommand(MPVJsonCommand.SetPropertyCommand("status-msg", ""));
								}
								if(msg.StartsWith("open:")) {
									// Drops the 5-character "open:" prefix.
									string url = msg.Substring(5);
									if(OpenUrl != null) {
										OpenUrl(url);
										SendCommand(MPVJsonCommand.SetPropertyCommand("status-msg", ""));
										DisplayText("Please wait, resolving " + url, 5000);
									} else {
										DisplayText("Drag and drop disabled" + url, 5000);
									}
								}
								break;
						}
						break;

					case "idle":
						if(StreamStopped != null)
							StreamStopped();
						break;
				}
			} catch(Exception e) {
				if(com == null) {
					MainController.writeDebug(this, "Received empty response from mpv");
					return;
				}
				string displayString = com.ToString(Newtonsoft.Json.Formatting.Indented);
				MainController.writeDebug(this, "Error occured while handling response:\n" + displayString + "\n\nError was: " + e.Message);
			}
		}

		/// <summary>
		/// Closes the pipe and resets the pock if neccessary.
		/// </summary>
		public void close() {
			lock(locker) {
				//reset lock or take down program in case mpv crashed, where the responder would hang forever
				this.WaitForRespone.Set();
				if(this.namedPipe != null) {
					this.namedPipe.Dispose();
				}
			}
		}

		/// <summary>
		/// Plays the specific URL.
		/// </summary>
		/// <param name="filename">the URL</param>
		public void Add(string filename) {
			lock(locker) {
				// The input can be "url\noptions"; only the first two lines are used, and the
				// second becomes loadfile's options argument.
				string[] parameters = filename.Split('\n');
				string[] param;
				if(parameters.Length == 1)
					param = new string[] { parameters[0], "replace" };
				else
					param = new string[] { parameters[0], "replace", parameters[1] };

				MPVJsonCommand command = new MPVJsonCommand("loadfile", param);
				this.SendCommand(command);
				this.Play();
			}
		}

		/// <summary>
		/// Enqueues the specified filename.
		/// </summary>
		/// <param name="filename">The filename.</param>
		public void Enqueue(string filename) {
			lock(locker) {
				this.SendCommand(new MPVJsonCommand("loadfile", new string[] { filename, "append-play" }));
			}
		}

		public void Play() {
			lock(locker) {
				this.SendCommand(MPVJsonCommand.SetPropertyCommand("pause", "no"));
			}
		}

		public void Pause() {
			lock(locker) {
				this.SendCommand(MPVJsonCommand.SetPropertyCommand("pause", "yes"));
			}
		}

		public void Stop() {
			lock(locker) {
				this.SendCommand(new MPVJsonCommand("stop", null));
			}
		}

		/// <summary>
		/// Displays the text on the Player
		/// </summary>
		/// <param name="text">The Text to Display</param>
		/// <param name="duration">Duration in ms</param>
		public void DisplayText(string text, int duration) {
			lock(locker) {
				this.SendCommand(new MPVJsonCommand("show-text", new string[] { text, duration.ToString() }));
			}
		}

		public void setVolume(int volume) {
			lock(locker) {
				this.SendCommand(MPVJsonCommand.SetPropertyCommand("volume", volume.ToString()));
			}
		}

		public void Quit() {
			lock(locker) {
				this.SendCommand(new MPVJsonCommand("quit", null));
			}
		}

		public void GoToFullScreen() {
			lock(locker) {
				this.SendCommand(MPVJsonCommand.SetPropertyCommand("fullscreen", "true"));
			}
		}

		/// <summary>
		/// Gets a value indicating whether this MPVRemote is playing or paused.
		/// </summary>
		/// <value><c>true</c> if it is playing; otherwise, <c>false</c>.</value>
		public bool IsPlaying {
			get {
				lock(locker) {
					int triesToGo = 3;
					// Up to 3 attempts; if all fail, the player is assumed to be playing.
					while(triesToGo-- > 0) {
						try {
							JObject playingResponse = this.SendCommand(MPVJsonCommand.GetPropertyCommand("pause"));
							if(playingResponse == null)
								continue;
							string playingResult = dataFromResponse(playingResponse);
							return (MPVRemote.responseSuccessful(playingResponse) && playingResult == "no");
						} catch(Exception) {
							MainController.writeDebug(this, "Error while getting play/PauseState" + ((triesToGo > 0) ? ", retrying" : ""));
						}
					}
					return true;
				}
			}
		}

		/// <summary>
		/// Returns the data field of a response.
		/// </summary>
		/// <param name="response">Response to read</param>
		/// <returns>content of the data field</returns>
		public static string dataFromResponse(JObject response) {
			// Throws when the response has no data field; callers catch this or guard against it.
			return response["data"].ToString();
		}

		/// <summary>
		/// Check if a response was successful accourding to its ERROR field.
		/// </summary>
		/// <param name="response">Response to check</param>
		/// <returns>bool indicating success</returns>
		public static bool responseSuccessful(JObject response) {
			// Null covers both a timeout and a send failure in SendCommand.
			if(response == null) {
				return false;
			}

			if(response["error"] == null) {
				return false;
			}

			return response["error"].ToString() == "success";
		}

		public void addSubtitles(string path, string title = null, string language = null) {
			if(title == null)
				title = "default";
			if(language == null)
				language = "unknown";

			this.SendCommand(new MPVJsonCommand("sub-add", new object[] { path, "select", title, language }));
		}

		public void removeSubtitles() {
			this.SendCommand(new MPVJsonCommand("sub-remove", new object[] { }));
		}

		/// <summary>
		/// Gets the total time.
		/// </summary>
		/// <value>The total time in ms.</value>
		public int TotalTime {
			get {
				JObject response = this.SendCommand(MPVJsonCommand.GetPropertyCommand("duration"));
				if(!responseSuccessful(response)) {
					return 0;
				}
				try {
					return (int)float.Parse(dataFromResponse(response), System.Globalization.CultureInfo.InvariantCulture);
				} catch(FormatException) {
				}
				return 0;
			}
		}

		/// <summary>
		/// Gets the file size.
		/// </summary>
		/// <value>The file size, -1 if unknown.</value>
		public int Filesize {
			get {
				JObject response = this.SendCommand(MPVJsonCommand.GetPropertyCommand("file-size"));
				if(!responseSuccessful(response)) {
					return 0;
				}
				try {
					string val = dataFromResponse(response);
					// A missing size comes back as the text "null"; sizes above int.MaxValue cause
					// an OverflowException and are reported as 0.
					if(val == null || val == "null")
						return -1;
					return int.Parse(val);
				} catch(FormatException) {
				} catch(OverflowException) {
				}
				return 0;
			}
		}

		/// <summary>
		/// Gets the Position (current time) in the audio/video
		/// </summary>
		/// <value>Position in ms.</value>
		public int Position {
			get {
				lock(locker) {
					JObject response = this.SendCommand(MPVJsonCommand.GetPropertyCommand("time-pos"));
					if(!responseSuccessful(response)) {
						return -1;
					}
					try {
						return (int)float.Parse(dataFromResponse(response), System.Globalization.CultureInfo.InvariantCulture);
					} catch(FormatException) {
					}
					return -1;
				}
			}
			set {
				// value is sent as whole seconds, the same unit the getter returns.
				lock(locker) {
					this.SendCommand(MPVJsonCommand.SetPropertyCommand("time-pos", value.ToString()));
				}
			}
		}

		public float PlaybackSpeed {
			get {
				lock(locker) {
					JObject response = this.SendCommand(MPVJsonCommand.GetPropertyCommand("speed"));
					if(!responseSuccessful(response)) {
						return -1;
					}
					try {
						return float.Parse(dataFromResponse(response), System.Globalization.CultureInfo.InvariantCulture);
					} catch(FormatException) {
					}
					return -1;
				}
			}
			set {
				lock(locker) {
					// The invariant culture with two decimals keeps the decimal point regardless
					// of locale, for example 1.5 becomes "1.50".
					this.SendCommand(MPVJsonCommand.SetPropertyCommand("speed", value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the track playback is looping.
		/// </summary>
		/// <value>True, if looping</value>
		public bool IsLooping {
			get {
				lock(locker) {
					JObject response = this.SendCommand(MPVJsonCommand.GetPropertyCommand("loop"));
					if(!responseSuccessful(response)) {
						return false;
					}
					// Any value other than "no", such as "inf" or a count, counts as looping.
					if(dataFromResponse(response) == "no")
						return false;
					return true;
				}
			}
			set {
				lock(locker) {
					this.SendCommand(MPVJsonCommand.SetPropertyCommand("loop", value ? "yes" : "no"));
				}
			}
		}

		/// <summary>
		/// Registers an event to be watched by MPV.
		/// Read more at http://mpv.io/manual/master/#lua-scripting-properties
		/// </summary>
		/// <param name="eventName">string of observed property</param>
		public void registerEvent(string eventName, int? eventId = null) {
			//search for eventId thats not in use already
			if(eventId == null) {
				// Picks the lowest free id, starting at 1, because the pre-increment skips 0.
				int lowestFreeEventId = 0;
				while(registeredEvents.ContainsKey(++lowestFreeEventId)) ;
				eventId = lowestFreeEventId;
			}

			this.SendCommand(MPVJsonCommand.ObservepropertyCommand(eventName, eventId.Value));
			registeredEvents.Add(eventId.Value, eventName);
		}

		public void unregisterEvent(int eventId) {
			this.SendCommand(MPVJsonCommand.UnobservepropertyCommand(eventId));
			registeredEvents.Remove(eventId);
		}

		/// <summary>
		/// Sends and receives a json command to/from mpv. Use this if you want to get any response from MPV.
		/// Please notice, that this also dequeues all events which occured previously.
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public JObject SendCommand(MPVJsonCommand command) {
			try {
				this.SendCommand(command.ToString());
			} catch(Exception e) {
				MainController.writeDebug(this, "Error while sending command: " + e);
				return null;
			}
			if(command.RequestId == null) {
				return null;
			}

			//discard messages for non relevant events and wait for response if none received yet.
			int requestId = -1;
			while(true) {
				// Messages that are not the awaited reply are discarded; each wait lasts until the
				// reader stores the next message.
				if(this.lastReceivedMessage != null && this.lastReceivedMessage["request_id"] != null) {
					requestId = Convert.ToInt32(this.lastReceivedMessage["request_id"].ToString());
					if(requestId == command.RequestId)
						break;
				}
				if(!WaitForRespone.WaitOne(SendTimeout)) {
					return null;
				}
			}

			if(requestId != command.RequestId) {
				return null;
			}
			JObject lastReceviedMessage = this.lastReceivedMessage;
			// Clears the slot so the next call cannot pick up this reply as its own.
			this.lastReceivedMessage = null;
			return lastReceviedMessage;
		}

		/// <summary>
		/// Sends a command to mpv asynchronously. No response will be received.
		/// </summary>
		/// <param name="jsonCommand"></param>
		public void SendCommand(string jsonCommand) {
			// I/O, socket and disposed-stream errors are ignored, so commands sent after
			// disconnect are dropped without notice.
			try {
				this.streamWriter.WriteLine(jsonCommand);
				this.streamWriter.Flush();
			} catch(IOException) {
			} catch(SocketException) {
			} catch(InvalidOperationException) {
			}
		}
	}
}
