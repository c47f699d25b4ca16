using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LansaRio;
using LansaRio.Serialization;
using LansaRio.TaskHelper;
using Xunit;

namespace TeltaVo.Tests {
    public class LansaRioTests {

        public class Inner { public int X { get; set; } }

        public class SampleSettings {
            public string Name { get; set; } = "default";
            public int Count { get; set; }
            public DayOfWeek Day { get; set; }
            public List<string> Items { get; set; } = new List<string>();
            public Inner Nested { get; set; } = new Inner();
            public TimeSpan Interval { get; set; }
        }

        [Fact]
        public void Updater_FindsNewerVersionInLocalUpdateFile() {
            string file = Path.Combine(Path.GetTempPath(), "lansario_update_" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, "{\"current version\":\"2.1.0.0\", \"url\":\"http://example.org/new.zip\", \"changelog\":\"fixes\"}");
            try {
                var newer = LansaRio.Updater.Updater.IsNewVersionAvailable(new Version(2, 0, 5, 0), file);
                Assert.True(newer.Item1);
                Assert.Equal(new Version(2, 1, 0, 0), newer.Item2.Version);
                Assert.Equal("http://example.org/new.zip", newer.Item2.LinkToNewVersion);

                Assert.False(LansaRio.Updater.Updater.IsNewVersionAvailable(new Version(2, 1, 0, 0), file).Item1);
                Assert.False(LansaRio.Updater.Updater.IsNewVersionAvailable(new Version(3, 0), file).Item1);
            } finally {
                File.Delete(file);
            }
        }

        [Fact]
        public void JsonHelper_SettingsRoundTrip() {
            var original = new SampleSettings { Name = "mpv", Count = 7, Day = DayOfWeek.Friday, Items = { "a", "b" }, Nested = new Inner { X = 42 }, Interval = TimeSpan.FromMinutes(90) };
            string json = JSON_Helper.ObjectToJson(original);

            object restored = new SampleSettings();
            JSON_Helper.Apply_JSON_Properties(json, ref restored);
            var copy = (SampleSettings)restored;
            Assert.Equal("mpv", copy.Name);
            Assert.Equal(7, copy.Count);
            Assert.Equal(DayOfWeek.Friday, copy.Day);
            Assert.Equal(new[] { "a", "b" }, copy.Items);
            Assert.Equal(42, copy.Nested.X);
            Assert.Equal(TimeSpan.FromMinutes(90), copy.Interval);
            Assert.True(JSON_Helper.equalInJSON(original, copy));
            Assert.True(JSON_Helper.equalInJSON(original, JSON_Helper.getJSONCopy(original)));

            object partial = new SampleSettings();
            JSON_Helper.JsonToObject(JSON_Helper.parseJSON("{\"Count\": 3}"), ref partial);
            Assert.Equal(3, ((SampleSettings)partial).Count);
            Assert.Equal("default", ((SampleSettings)partial).Name);
        }

        static List<Task> makeTasks(int count, ConcurrentQueue<int> started, Func<int> enter, Action leave) {
            return Enumerable.Range(0, count).Select(i => new Task(() => {
                started.Enqueue(i);
                enter();
                Thread.Sleep(60);
                leave();
            }, TaskCreationOptions.LongRunning)).ToList();
        }

        [Fact]
        public void TaskQueue_KeepsOrderAndLimitsParallelism() {
            int running = 0, peak = 0;
            Func<int> enter = () => { int r = Interlocked.Increment(ref running); lock (this) peak = Math.Max(peak, r); return r; };
            Action leave = () => Interlocked.Decrement(ref running);

            var order = new ConcurrentQueue<int>();
            new TaskQueue(makeTasks(5, order, enter, leave)).startTasksBlocking(1);
            Assert.Equal(Enumerable.Range(0, 5), order);
            Assert.Equal(1, peak);

            peak = 0;
            var all = new ConcurrentQueue<int>();
            List<Task> finished = null;
            var queue = new TaskQueue(makeTasks(12, all, enter, leave));
            queue.AllTasksFinished += tasks => finished = tasks;
            queue.startTasksBlocking(3);
            Assert.Equal(12, all.Count);
            Assert.InRange(peak, 2, 4); // documented: at most maxParallelTasks + 1
            Assert.NotNull(finished);
            Assert.All(finished, t => Assert.True(t.IsCompleted));
        }
    }
}
