/*
 * Tests CarListPresentationModel against an AutoGRAPH server that reads its groups and cars from
 * the file named by AUTOGRAPH_DATA. Each test loads through LoadAsync, which clears
 * AutographApi.IsInitialize so the model connects again to the shared data. The model's log
 * messages, changed property names and OnEnd are collected into fields, and the tests check them
 * after updating, ticking, polling, stopping, and closing the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AGDataRequester.App;
using AGTechControl.AGAccessLayer;
using AutoGRAPH;
using Xunit;

namespace AGDataRequester.Tests
{
    // AutographApi is static, so every test stays in this one class and none runs in parallel.
    public class CarListPresentationModelTests
    {
        /// <summary>
        /// Three cars in two groups. The second car's last time is not a date, so its LastData is
        /// expected to be null. Its devices are 101, 102 and 201.
        /// </summary>
        private const string Data =
            "Север;north.local;КАМАЗ;А001;101;2026-12-01 10:00:00\n" +
            "Север;north.local;ГАЗ;А002;102;нет\n" +
            "Юг;south.local;МАЗ;В001;201;2026-12-02 11:30:00\n";

        private readonly List<string> _log = new List<string>();
        private readonly List<string> _changed = new List<string>();
        private bool _ended;

        /// <summary>
        /// The file and the variable are set before the model connects, because the server reads
        /// the file when it is constructed. Handlers are attached before InitializeAsync so that
        /// events raised during the update are recorded.
        /// </summary>
        private async Task<CarListPresentationModel> ConnectAsync(string data)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data);
            Environment.SetEnvironmentVariable("AUTOGRAPH_DATA", file);
            var model = new CarListPresentationModel();
            model.EventLog += (s, e) => _log.Add(e.Message);
            model.PropertyChanged += (s, e) => _changed.Add(e.PropertyName);
            model.OnEnd += (s, e) => _ended = true;
            await model.InitializeAsync();
            await model.UpdateAsync();
            return model;
        }

        private Task<CarListPresentationModel> LoadAsync()
        {
            // If IsInitialize stayed true, the server from an earlier test would be kept along
            // with its data, as ClosedServerIsConnectedAgain shows.
            AutographApi.IsInitialize = false;
            return ConnectAsync(Data);
        }

        [Fact]
        public async Task UpdateLoadsGroupsBeforeTheirCars()
        {
            var model = await LoadAsync();

            // The expected order is each group followed by its cars: Север, КАМАЗ, ГАЗ, Юг, МАЗ.
            var items = model.Items.ToList();
            Assert.Contains("ItemsChange", _changed);
            Assert.Equal(5, model.ItemCount);
            Assert.Equal(new[] { true, false, false, true, false }, items.Select(c => c.IsGroup));
            Assert.Equal(new[] { "Север", "Юг" }, model.GetAllGroup().Select(g => g.Name));
            Assert.Equal("КАМАЗ - А001", items[1].Name);
            Assert.Equal(items[0].CarId, items[2].ParentId);
            Assert.Equal(items[3].CarId, items[4].ParentId);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), items[1].LastData);
            Assert.Null(items[2].LastData);
            Assert.Equal(201, items[4].CarDevice);
        }

        [Fact]
        public async Task TickingAGroupTicksOnlyItsCars()
        {
            var model = await LoadAsync();
            var north = model.GetAllGroup().First();
            model.SelectedItem = north;

            Assert.True(model.SelectedItemIsGroup());
            model.CheckAllGroup(north, true);
            // Only the two northern cars become ticked. The group item itself keeps Check false.
            Assert.Equal(new[] { false, true, true, false, false }, model.Items.Select(c => c.Check));
            model.CheckAllGroup(north, false);
            Assert.DoesNotContain(model.Items, c => c.Check);
        }

        [Fact]
        public async Task PollRefreshesTickedCarsAndEnds()
        {
            var model = await LoadAsync();
            var cars = model.Items.Where(c => !c.IsGroup).ToList();
            // The server stamps the time to whole seconds, so the stamp can be slightly earlier
            // than Now. Starting one second back covers that truncation.
            cars[0].Check = cars[1].Check = true;
            var before = DateTime.Now.AddSeconds(-1);

            Assert.True(await model.ReciveSelectedCarAsync());
            Assert.True(_ended);
            Assert.True(cars[0].LastData >= before);
            Assert.True(cars[1].LastData >= before);
            // The unticked southern car keeps the time from the file.
            Assert.Equal(new DateTime(2026, 12, 2, 11, 30, 0), cars[2].LastData);
            Assert.Equal("Опрос окончен.", _log.Last());

            // A model without an OnEnd subscriber must still finish and return true.
            var unwatched = new CarListPresentationModel { Items = model.Items };  // no OnEnd handler
            Assert.True(await unwatched.ReciveSelectedCarAsync());
        }

        [Fact]
        public async Task PollWithNothingTickedEndsAtOnce()
        {
            var model = await LoadAsync();

            // With nothing ticked, the poll returns false and raises no OnEnd, yet it still logs
            // the end message.
            Assert.False(await model.ReciveSelectedCarAsync());
            Assert.False(_ended);
            Assert.Equal("Опрос окончен.", _log.Last());
        }

        [Fact]
        public async Task StopEndsThePollAndANewSourcePollsAgain()
        {
            var model = await LoadAsync();
            model.Items.First(c => !c.IsGroup).Check = true;
            // A nonzero timeout keeps the poll running long enough for the Cancel call to land
            // before it ends.
            model.Timeout = 5;

            var poll = model.ReciveSelectedCarAsync();
            model.Cancellation.Cancel();
            Assert.False(await poll);
            Assert.False(_ended);
            Assert.Equal("Опрос остановлен.", _log.Last());

            model.Timeout = 0;
            // The cancelled source stays cancelled, so a new one is needed. With a timeout of 0
            // the second poll completes.
            model.Cancellation = new CancellationTokenSource();
            Assert.True(await model.ReciveSelectedCarAsync());
        }

        [Fact]
        public async Task ClosedServerIsConnectedAgain()
        {
            await LoadAsync();
            const string other = "Запад;west.local;УАЗ;С001;301;2026-12-03 09:00:00\n";
            // IsInitialize is still true, so the model does not reconnect and ignores the new
            // file, keeping the five items from Data.
            Assert.Equal(5, (await ConnectAsync(other)).ItemCount);  // still the first server's data

            // The server is read from AutographApi's private static field, so the test can call
            // Close on it.
            var server = (AutoGRAPHAutomationClass)typeof(AutographApi)
                .GetField("_autoGraph", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            server.Close();
            // Close raises OnCloseServer, and AutographApi answers by clearing IsInitialize.
            Assert.False(AutographApi.IsInitialize);

            // AUTOGRAPH_DATA now names the file with the other data, so the new connection loads
            // one group and one car.
            var again = await ConnectAsync(other);
            Assert.True(AutographApi.IsInitialize);
            Assert.Equal(new[] { "Запад", "УАЗ - С001" }, again.Items.Select(c => c.Name));
        }
    }
}
