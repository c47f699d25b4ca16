/*
 * Launches and drives an mpv media player: startPlayer either starts a new process with a command
 * line built from MPVSettings, or, while one is running, hands the stream to the remote
 * controller. The Args getter turns the settings into mpv switches, and getGeometryString supplies
 * the window size and position part. The IPC pipe or socket name is chosen before Args is read,
 * because Args embeds it. The process Exited handler clears playerInfo, which PlayerIsRunning
 * reads, then notifies the remote controller and PlayerClosed listeners.
 */
namespace TeltaVo.Plugins.Player {

	using static LansaRio.Devices.SoundDevices;
	using TeltaVo.Controller;
	using TeltaVo.Model;
	using TeltaVo.Plugins.Remote;
	using LansaRio.Devices;
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;

	public class MPV : PlayerPlugin {

		public event PlayerStartedHandler PlayerStarted;
		public event EventHandler PlayerClosed;

		public bool PlayerIsRunning {
			// Set right after a process starts and cleared by that process's Exited handler.
			get => playerInfo != null;
		}

		public MPVSettings MPVSettings {
			get => (MPVSettings)Settings;

		}
		public string Name {
			get => PlayerName;
		}

		public string ProcessName {
			get => "mpv";
		}

		public PluginSettings Settings { get; private set; }
		public RemotePlayerController RemoteControl { get; private set; }
		public static string PlayerName = "MPV Player";

		public RemoteMPV RemoteMPVControl {
			get => (RemoteMPV)RemoteControl;
		}

		/// <summary>
		/// A null argument keeps a deep copy of the current settings rather than clearing them; if
		/// both are null, Settings ends up null.
		/// </summary>
		public void initialize(PluginSettings settings) {
			if (settings == null && Settings != null) {
				settings = LansaRio.Common.getDeepCopy(Settings);
			}
			this.Settings = settings;
		}

		private PlayerInfo playerInfo;

		public bool CountsElapsedTimeOnEndlessStreams {
			get {
				return true;
			}
		}



		public void Dispose() {

		}

		public string Args {
			get {
				

				string argPart = "";

				argPart += " --script-opts=osc-windowcontrols=no ";

				if (LansaRio.Common.RunningOnLinux) {
					argPart += " --no-terminal ";
				}

				if (MPVSettings.windowState == MPVSettings.WindowState.Fullscreen || MPVSettings.windowState == MPVSettings.WindowState.FullScreenAllMonitors) {
					argPart += " --fs";
				}

				if (!string.IsNullOrEmpty(MPVSettings.AudioDevice)) {
					AudioDeviceInfo info = SoundDevices.getAudioInfoByNameOrGuid(MPVSettings.AudioDevice);
					if (info != null) {
						argPart += (" --audio-device=wasapi/" + info.GUID);
					}
				}

				// A Loudness of -1 or lower leaves mpv's own volume untouched.
				if (MPVSettings.Loudness > -1) {
					argPart += " --volume=" + MPVSettings.Loudness;
				}

				if (MPVSettings.windowState == MPVSettings.WindowState.FullScreenAllMonitors) {
					argPart += " --fs-screen=all";
				} else if (MPVSettings.Screen != "default") {
					// The screen name is looked up among the monitor friendly names. An unknown
					// name falls back to the default screen; otherwise the index goes to
					// --fs-screen in Fullscreen and --screen in other states, e.g. the second name
					// gives " --fs-screen=1" or " --screen=1".
					int screenNumber = ScreenDevices.GetAllMonitorsFriendlyNames().IndexOf(MPVSettings.Screen);
					if (screenNumber == -1) {
						argPart += " --screen=default";
					} else {
						argPart += " --";
						if (MPVSettings.windowState == MPVSettings.WindowState.Fullscreen) {
							argPart += "fs-";
						}
						argPart += "screen=" + screenNumber;
					}
				}

				argPart += getGeometryString(MPVSettings);

				if (MPVSettings.NoBorders) {
					argPart += " --no-border";
				}

				argPart += " --force-window=yes";

				if (MPVSettings.AlwaysOnTop) {
					argPart += " --ontop";
				}

				// NamedPipePrefix must already hold the pipe or socket name here; startPlayer sets
				// it just before reading Args.
				argPart += " --input-ipc-server=\"" + MPVSettings.NamedPipePrefix + "\"";

				argPart += " --cache-pause";

				if (!MPVSettings.CloseOnFinish) {
					argPart += " --keep-open";
				}

				if (MPVSettings.advancedSettings != null) {
					foreach (string sett in MPVSettings.advancedSettings) {
						argPart += " " + sett;
					}
				}

				// A custom input conf file that does not exist falls back to the bundled
				// MPV_input.conf, as an empty setting does.
				if (string.IsNullOrEmpty(MPVSettings.CustomConfFile)) {
					argPart += " --input-conf=\"" + Path.Combine(MainController.StartupPath, "MPV_input.conf") + "\"";
				} else {
					if (File.Exists(MPVSettings.CustomConfFile)) {
						argPart += " --input-conf=\"" + MPVSettings.CustomConfFile + "\"";
					} else {
						argPart += " --input-conf=\"" + Path.Combine(MainController.StartupPath, "MPV_input.conf") + "\"";
					}
				}

				// Output driver and hardware decoding switches are added only when not on Linux.
				if (MPVSettings.UseHardwareDecoding && !LansaRio.Common.RunningOnLinux) {
					if (MPVSettings.PreferOpenGLOutput) {
						argPart += " --vo=opengl";
					} else {
						argPart += " --vo=direct3d";
					}
					argPart += " --hwdec=auto";
				}

				return argPart;
			}
		}


		public string ExecutablePath {
			get {
				if (LansaRio.Common.RunningOnLinux) {
					return "mpv";
				} else {
					return MPVSettings.ExecutablePath.Replace("\\", "/");
				}
			}
		}

		public MPV() {
			Settings = new MPVSettings();
			RemoteControl = new RemoteMPV();
		}

		public void startPlayer(string url, string streamName = "Stream", string soundURL = null) {
			if (!PlayerIsRunning) {
				// Double quotes are backslash-escaped so the title stays inside its quoted
				// argument.
				streamName = streamName.Replace("\"", "\\\"");
				string mediaTitle = " --title=\"" + streamName + "\" ";
				mediaTitle += " --force-media-title=\"" + streamName + "\" ";

				string prefPipeName = "MPVControllPipe";
				if (!LansaRio.Common.RunningOnLinux) {
					MPVSettings.NamedPipePrefix = LansaRio.Common.getNextFreeNamedPipeName(prefPipeName);
				} else {
					MPVSettings.NamedPipePrefix = LansaRio.Common.getUnusedUnixSocketFile(prefPipeName);
				}

				string cl = Args + mediaTitle;

				if (!string.IsNullOrWhiteSpace(soundURL)) {
					// A separate sound URL wraps the media entry in an mpv --{ ... --} group so
					// --audio-file applies to that entry only; mediaTitle's trailing space
					// separates the group marker.
					cl += "--{ --audio-file=\"" + soundURL.Replace("\"", "\\\"") + "\"";
				}

				cl += " \"" + (url ?? "").Replace("\"", "\\\"") + "\"";

				if (!string.IsNullOrWhiteSpace(soundURL)) {
					cl += " --}";
				}

				string passClidForLog = cl;
				// Only the logged copy is cut to 1000 characters; the full command line is passed
				// to the process.
				if (passClidForLog.Length > 1000) {
					passClidForLog = passClidForLog.Substring(0, 1000);
				}

				MainController.writeDebug(this, "starting with args:\n" + passClidForLog);
				bool shellexecute = false;
				Process p = LansaRio.Common.executeNonBlocking(ExecutablePath, cl, shellexecute);
				p.EnableRaisingEvents = true;
				// Clearing playerInfo here lets the next startPlayer call start a fresh process.
				p.Exited += (object sender, EventArgs args) => {
					MainController.writeDebug(this, "Player " + Name + " exited");
					playerInfo = null;
					RemoteMPVControl.playerClosed();
					try {
						if (PlayerClosed != null) {
							PlayerClosed(this, null);
						}
					} catch (NullReferenceException) {
					} catch (IOException) { }
				};
				if (PlayerStarted != null) {
					PlayerStarted(this, p);
				}

				playerInfo = new PlayerInfo(p.Id);
				// An exit before this line may already have run the Exited handler.
				if (p.HasExited) playerInfo = null;
				RemoteMPVControl.playerStarted(p, MPVSettings.NamedPipePrefix);
			} else {
				// In the running case the options are appended after a newline to the URL and sent
				// through the remote controller. Quotes become apostrophes and newlines become
				// spaces so the title can't close its quoted value or split the line; colons
				// become spaces as well.
				string options = "\n";
				streamName = streamName.Replace("\"", "'");
				streamName = streamName.Replace(":", " ");
				streamName = streamName.Replace("\n", " ");
				options += "title=\"" + streamName + "\"";
				options += ",media-title=\"" + streamName + "\"";

				if (!string.IsNullOrWhiteSpace(soundURL)) {
					options += ",audio-file=\"" + soundURL + "\"";
				}

				url += options;
				RemoteControl.openStream(url);
				// Truncation happens after the stream was sent, so it only shortens the log entry.
				if (url.Length > 500) {
					url = url.Substring(0, 500);
				}
				MainController.writeDebug(this, "Stream opened while player is running with url: " + url);
			}
		}

		/// <summary>
		/// Returns an empty string when all four values are negative or the window is not Normal.
		/// Otherwise it subtracts the window borders from the size and adds them to the position,
		/// unless NoBorders is set. Any part left unset becomes 50%. With size 800x600, position
		/// 10,20 and borders 8 wide and 31 high, the result is " --no-keepaspect-window
		/// --geometry=784x561+18+51".
		/// </summary>
		private static string getGeometryString(MPVSettings settings) {
			if (settings.WindowWidth < 0 && settings.WindowHeight < 0 && settings.WindowX < 0 && settings.WindowY < 0) {
				return "";
			} else if (settings.windowState != MPVSettings.WindowState.Normal) {
				return "";
			} else {
				Size borderSize = WindowSettings.getWindowBorderSize();
				string guometry = " --no-keepaspect-window --geometry=";
				string postionWidth = "50%";
				if (settings.WindowWidth > 0) {
					postionWidth = "" + (settings.NoBorders ? settings.WindowWidth : settings.WindowWidth - (borderSize.Width) * 2); //2 times the border width because we have left and right border
				}
				string positionHeight = "50%";
				if (settings.WindowHeight > 0) {
					positionHeight = "" + (settings.NoBorders ? settings.WindowHeight : settings.WindowHeight - (borderSize.Width + borderSize.Height));
				}
				string positionX = "50%";
				if (settings.WindowX >= 0) {
					positionX = "" + (settings.WindowX + (settings.NoBorders ? 0 : borderSize.Width));
				}
				string positionY = "50%";
				if (settings.WindowY >= 0) {
					positionY = "" + (settings.WindowY + (settings.NoBorders ? 0 : borderSize.Height));
				}

				// Position only: no positive size, and X or Y above zero. With X and Y both zero
				// this case is skipped, and the full form gives "50%+0+0".
				if (settings.WindowWidth <= 0 && settings.WindowHeight <= 0 && (settings.WindowX > 0 || settings.WindowY > 0)) {
					guometry += (positionX + ":" + positionY);
					return guometry;
				}

				// Size only, used when both X and Y are negative; without a positive height just
				// the width is given.
				if ((settings.WindowWidth > 0 || settings.WindowHeight > 0) && settings.WindowX < 0 && settings.WindowY < 0) {
					if (settings.WindowHeight <= 0) {
						guometry += postionWidth;
					} else {
						guometry += (postionWidth + "x" + positionHeight);
					}
					return guometry;
				}
				guometry += postionWidth;
				if (settings.WindowHeight > 0) {
					// Repeats the positionHeight computation.
					guometry += "x" + (settings.NoBorders ? settings.WindowHeight : settings.WindowHeight - (borderSize.Width + borderSize.Height));
				}
				guometry += "+" + positionX;
				guometry += "+" + positionY;
				return guometry;
			}
		}
	}

}
