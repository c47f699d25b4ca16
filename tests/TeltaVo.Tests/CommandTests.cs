using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Model;
using TeltaVo.View;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>Starts MainController the way Program.Main does; shared by the tests that use it.</summary>
    public class ProgramFixture : IDisposable {
        static void Main() { }

        public ProgramFixture() {
            // The test domain has no entry assembly; running this exe's empty Main makes it one, so
            // MainController.AppDataPath (settings.ini, log.txt) is this exe's shadow-copy folder.
            if (Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(ProgramFixture).Assembly.Location);
            System.Threading.ThreadPool.SetMinThreads(64, 64); // as Program.Main
            MainController.licenseManagment = new LicenseManagment();
            MainController.getInstance().initialize(MainSettings.getCurrent());
            // The interfaces hand their lines to JSON_Handler once the main window exists.
            window = new MainWindow(true);
            _ = window.Handle; // created as Application.Run would
        }
        readonly MainWindow window;

        /// <summary>Waits till no resolve runs and the queue has run what earlier tests left in it.</summary>
        public static void Settle() {
            var main = MainController.getInstance();
            for (int i = 0; i < 2; i++) {
                System.Threading.SpinWait.SpinUntil(() => main.resolverManager.RunningResolvingTasks.Count == 0, 30000);
                main.commandQueue.executeBlocking(new Idle(), 30000);
            }
        }
        class Idle : ICommand {
            public string Name => "Idle";
            public void execute() { }
        }

        public void Dispose() {
            MainController.getInstance().commandQueue.Dispose();
            window.Dispose();
        }
    }

    [CollectionDefinition("MainController")]
    public class MainControllerCollection : ICollectionFixture<ProgramFixture> { }

    [Collection("MainController")]
    public class CommandTests : IDisposable {
        readonly CommandQueue queue = MainController.getInstance().commandQueue;
        readonly BlockingCollection<Tuple<ICommand, Exception>> finished = new BlockingCollection<Tuple<ICommand, Exception>>();

        public CommandTests() { ProgramFixture.Settle(); queue.CommandExecutionFinished += finished.Add; }
        public void Dispose() { queue.CommandExecutionFinished -= finished.Add; }

        /// <summary>Waits till the queue reports the command finished; returns the exception it ended with.</summary>
        Exception waitFor(ICommand command) {
            Tuple<ICommand, Exception> done;
            do Assert.True(finished.TryTake(out done, 5000), command.Name + " did not finish"); while (done.Item1 != command);
            return done.Item2;
        }

        /// <summary>Feeds one line to JSON_Handler as NamedPipe_Interface (and the HTTP remote behind it) does.</summary>
        List<ICommand> send(string line, List<string> output) {
            var enqueued = new List<ICommand>();
            Action<ICommand> onEnqueued = enqueued.Add;
            queue.CommandEnqueued += onEnqueued;
            using (var handler = new JSON_Handler()) {
                handler.jsonOutput += (s, e) => output.Add(e);
                handler.handle_JSON_input(line);
            }
            queue.CommandEnqueued -= onEnqueued;
            return enqueued;
        }

        [Fact]
        public void JsonCommand_ReachesQueueAsCommandWithItsValues() {
            var output = new List<string>();
            var enqueued = send("{\"command\":{\"type\":\"InformUser\",\"parameter\":{\"title\":\"Hello\",\"content\":\"from the pipe\",\"showtime\":7}}}", output);

            Assert.Empty(output);
            var command = Assert.IsType<InformUser>(Assert.Single(enqueued));
            Assert.Equal(("Hello", "from the pipe", 7), (command.Title, command.Content, command.Showtime));
            Assert.Null(waitFor(command));
        }

        [Theory]
        [InlineData("InformUser", "{\"content\":\"no title\"}")]
        [InlineData("ResolveURL", "{\"friendlyName\":\"no url\"}")]
        [InlineData("RemovePlaylistEntries", "{}")]
        public void JsonCommand_MissingNeededValue_IsRefused(string type, string parameter) {
            var output = new List<string>();
            var enqueued = send("{\"command\":{\"type\":\"" + type + "\",\"parameter\":" + parameter + "}}", output);

            Assert.Empty(enqueued);
            Assert.StartsWith("{\"exception\":", Assert.Single(output));
        }

        [Fact]
        public void Macro_RoundTripsToInitializedCommand() {
            var macro = new Macro("InformUser", InformUser.GetParameterDict("Hello", "from a macro", showtime: 7));
            // stored and read back as TaskWrapper does
            var copy = Macro.FromJSON(macro.GetJSON().ToString(Formatting.None));
            copy.CheckIfValid();
            var command = Assert.IsType<InformUser>(copy.getInitializedCommand());
            Assert.Equal(("Hello", "from a macro", 7), (command.Title, command.Content, command.Showtime));

            var invalid = Assert.Throws<InvalidParametersException>(() => new Macro("InformUser", new Dictionary<string, string> { ["content"] = "x" }).CheckIfValid());
            Assert.Equal(new Dictionary<string, InvalidParametersException.InvalidationType> { ["title"] = InvalidParametersException.InvalidationType.missing }, invalid.InvalidParameter);
        }

        class Slow : ICommand {
            public string Name => "Slow";
            public void execute() { System.Threading.Thread.Sleep(1000); }
        }

        [Fact]
        public void Queue_WaitsKeepTheirTimeouts() {
            var own = new CommandQueue();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Assert.Throws<TimeoutException>(() => own.executeBlocking(new Slow(), 300));
            Assert.InRange(watch.ElapsedMilliseconds, 300, 900);
            // a queue that stays idle for more than two seconds has not taken a command it never got
            Assert.False(own.waitTillCommandDequeued(new Slow(), 2500));
            own.Dispose();
        }

        [Fact]
        public void PlaylistCommands_ChangePlaylist() {
            var playlist = MainController.getInstance().playlistController.CurrentPlaylist;
            var e = new[] { new PlaylistEntry("a", "http://a.test/"), new PlaylistEntry("b", "http://b.test/"), new PlaylistEntry("c", "http://c.test/"), new PlaylistEntry("d", "http://d.test/") };
            // enqueued as PlaylistManager does
            void run(ICommand command) { queue.enqueueCommand(command); Assert.Null(waitFor(command)); }
            run(new ClearPlaylist()); // entries other tests resolved into it

            run(new AddPlaylistEntries(e));
            Assert.Equal(e, playlist.Entries);
            run(new ExchangePlaylistEntries(0, 2));
            Assert.Equal(new[] { e[1], e[2], e[0], e[3] }, playlist.Entries);
            run(new RemovePlaylistEntries(new[] { 1, 3 }));
            Assert.Equal(new[] { e[1], e[0] }, playlist.Entries);
            run(new ClearPlaylist());
            Assert.Empty(playlist.Entries);
        }
    }
}
