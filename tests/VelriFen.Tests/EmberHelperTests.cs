/*
 * These tests connect through EmberHelper.ConnectAsync, build a Consumer<MyRoot> over the returned
 * S101Client and check the model it fills, all inside Ui.Run against the provider shared by the
 * Provider collection. Each client is recorded, so the class's Dispose closes it after every test,
 * even when an assertion fails. Two tests change shared state, and each puts it back in a finally
 * block so that other tests still find the provider's original values and the default flags. One
 * of these is the static ignore-matrices flags. The other is the gain and level values on the
 * shared provider. Only the connection-loss test makes its own provider, because it has to kill
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Lawo.EmberPlusSharp.Model;
using Lawo.EmberPlusSharp.S101;
using VelriFen.Ember;
using Xunit;

namespace VelriFen.Tests
{
    /// <summary>EmberHelper and the Ember+ consumer against the sample provider, on the UI thread as in the program.</summary>
    [Collection("Provider")]
    public class EmberHelperTests : IDisposable
    {
        private readonly ProviderFixture provider;
        /// <summary>
        /// Clients are collected so that Dispose can close them. The null check in Dispose covers a
        /// failed connect, which adds null before the NotNull assertion fails.
        /// </summary>
        private readonly System.Collections.Generic.List<S101Client> clients = new System.Collections.Generic.List<S101Client>();

        public EmberHelperTests(ProviderFixture provider) { this.provider = provider; }

        public void Dispose() => clients.ForEach(c => c?.Dispose());

        /// <summary>
        /// The consumer timeout is four times EmberHelper.EmberTimeout. With policy All, the
        /// CreateAsync overload without a policy argument is used; any other policy is passed
        /// explicitly.
        /// </summary>
        private async Task<Consumer<MyRoot>> ConnectAsync(ProviderFixture p, ChildrenRetrievalPolicy policy = ChildrenRetrievalPolicy.All)
        {
            var client = await EmberHelper.ConnectAsync(p.Host, p.Port, null);
            clients.Add(client);
            Assert.NotNull(client);
            return policy == ChildrenRetrievalPolicy.All
                ? await Consumer<MyRoot>.CreateAsync(client, 4 * EmberHelper.EmberTimeout, EmberHelper.Slot)
                : await Consumer<MyRoot>.CreateAsync(client, 4 * EmberHelper.EmberTimeout, policy, EmberHelper.Slot);
        }

        [Fact]
        public void ConnectLoadsTheWholeSampleTreeAndLogsTheMessages()
        {
            // Console.Out is redirected to a StringWriter inside the UI run and restored in
            // finally, because the assertions after Ui.Run expect the logged S101 traffic to reach
            // the console.
            var log = new StringWriter();
            var console = Console.Out;
            Ui.Run(async () =>
            {
                Console.SetOut(log);
                try
                {
                    var root = (await ConnectAsync(provider)).Root;
                    var studio = ProviderFixture.Find<INode>(root, "/Studio");
                    Assert.Equal("Sample provider tree of the viewer's tests", studio.Description);
                    var gain = ProviderFixture.Find<IParameter>(root, "/Studio/audio/gain");
                    Assert.Equal("/Studio/audio/gain", gain.GetPath());
                    // Type, value, minimum, maximum and access are joined into one string, so a
                    // single assertion checks all five.
                    Assert.Equal("Integer -6 -60 12 ReadWrite", $"{gain.Type} {gain.Value} {gain.Minimum} {gain.Maximum} {gain.Access}");
                    Assert.IsType<long>(gain.Value);
                    Assert.Equal(new[] { "sample.gain", "sample.level" }, gain.SchemaIdentifiers);
                    Assert.Equal(0.75, ProviderFixture.Find<IParameter>(root, "/Studio/audio/level").Value);
                    Assert.Equal(false, ProviderFixture.Find<IParameter>(root, "/Studio/audio/mute").Value);
                    var mode = ProviderFixture.Find<IParameter>(root, "/Studio/audio/mode");
                    Assert.Equal("Enum 1 on", $"{mode.Type} {mode.Value} {mode.EnumMap[1].Key}");
                    Assert.IsType<long>(mode.Value);
                    Assert.Equal("stream", ProviderFixture.Find<IParameter>(root, "/Studio/identity/source").EnumMap.Single(e => e.Value == 2).Key);
                    Assert.Equal(ParameterAccess.Read, ProviderFixture.Find<IParameter>(root, "/Studio/audio/peak").Access);
                    Assert.Equal(ParameterAccess.Write, ProviderFixture.Find<IParameter>(root, "/Studio/identity/secret").Access);
                    Assert.Equal(1000L, ProviderFixture.Find<IParameter>(root, "/Studio/audio/eq/band1/frequency").Value);
                    Assert.False(ProviderFixture.Find<INode>(root, "/Studio/spare").IsOnline);
                    var router = ProviderFixture.Find<IMatrix>(root, "/Studio/router");
                    // The tuple compares the counts of sources, targets, connections and labels in
                    // one assertion.
                    Assert.Equal((4, 4, 2, 1), (router.Sources.Count, router.Targets.Count, router.Connections.Count, router.Labels.Count));
                    // The connection entry for the first target is expected to hold exactly source
                    // 1.
                    Assert.Equal(new[] { 1 }, router.Connections[0]);
                    var add = ProviderFixture.Find<IFunction>(root, "/Studio/add");
                    Assert.Equal(new[] { "a", "b", "sum" }, add.Arguments.Concat(add.Result).Select(a => a.Key));
                    Assert.IsAssignableFrom<System.Collections.IList>(studio.Children);
                }
                finally { Console.SetOut(console); }
            });
            Assert.Contains("Sent EmberData", log.ToString());
            Assert.Contains("Command GetDirectory", log.ToString());
            // The log must contain the decoded Glow element for gain with its value, not just a
            // byte count.
            Assert.Contains("QualifiedParameter 0.0.0 \"gain\" = -6", log.ToString());
        }

        [Fact]
        public void ConnectToNoProviderReturnsNullWithTheReason()
        {
            string logged = null;
            // FreePort gives a port with no listener, so the connect fails. The result is then
            // null, and the callback receives the reason.
            Ui.Run(async () => Assert.Null(await EmberHelper.ConnectAsync("127.0.0.1", ProviderFixture.FreePort(), t => logged = t)));
            // The reason is also kept in the static LastErrorMessage, which is checked after
            // Ui.Run returns.
            Assert.NotEmpty(EmberHelper.LastErrorMessage);
            Assert.StartsWith("Connect Exception: ", logged);
        }

        [Fact]
        public void DirectOnlyGetsTheRootsChildrenAndSendAsyncTheRaisedNodes()
        {
            Ui.Run(async () =>
            {
                var consumer = await ConnectAsync(provider, ChildrenRetrievalPolicy.DirectOnly);
                var studio = (INode)consumer.Root.Children.Single();
                // With DirectOnly the consumer asks only for the root's children, so Studio has
                // none until its own policy is raised and SendAsync is awaited.
                Assert.Empty(studio.Children);
                studio.ChildrenRetrievalPolicy = ChildrenRetrievalPolicy.DirectOnly;
                await consumer.SendAsync();
                // Assert.Equal on sequences also checks the order of Studio's children.
                Assert.Equal(new[] { "audio", "identity", "spare", "router", "add", "labels" }, studio.Children.Select(c => c.Identifier));
                // Audio stays empty because only Studio's policy was raised.
                Assert.Empty(ProviderFixture.Find<INode>(consumer.Root, "/Studio/audio").Children);
                // The router's two connections arrive with the matrix itself, with no further
                // request.
                Assert.Equal(2, ProviderFixture.Find<IMatrix>(consumer.Root, "/Studio/router").Connections.Count);
            });
        }

        [Fact]
        public void RetrieveAllChildrenSkipsOfflineNodesAndIgnoredMatrices()
        {
            Ui.Run(async () =>
            {
                // Both static flags are set together and reset in finally, so tests that run later
                // see matrices again.
                EmberHelper.IgnoreMatrices = EmberOption.IgnoreMatrices = true;
                try
                {
                    var consumer = await ConnectAsync(provider, ChildrenRetrievalPolicy.DirectOnly);
                    await EmberHelper.RetrieveAllChildrenAsync(consumer, consumer.Root, null);
                    Assert.Equal(1000L, ProviderFixture.Find<IParameter>(consumer.Root, "/Studio/audio/eq/band1/frequency").Value);
                    // Labels under /Studio/labels are loaded even though matrices are ignored.
                    Assert.Equal("In 4", ProviderFixture.Find<IParameter>(consumer.Root, "/Studio/labels/sources/s3").Value);
                    // Spare is offline, so RetrieveAllChildrenAsync does not descend into it.
                    Assert.Empty(ProviderFixture.Find<INode>(consumer.Root, "/Studio/spare").Children);
                    // The router is still listed, but its connections are not fetched while
                    // matrices are ignored.
                    Assert.Empty(ProviderFixture.Find<IMatrix>(consumer.Root, "/Studio/router").Connections);
                }
                finally { EmberHelper.IgnoreMatrices = EmberOption.IgnoreMatrices = false; }
            });
        }

        [Fact]
        public void AValueSetReachesTheProviderAndOtherConsumersOnTheirThread()
        {
            Ui.Run(async () =>
            {
                var editor = (await ConnectAsync(provider)).Root;
                var client = await EmberHelper.ConnectAsync(provider.Host, provider.Port, null);
                clients.Add(client);
                // A second connection with its own consumer acts as the watcher that must see the
                // editor's changes. It uses a 60000 ms timeout and slot 0.
                var watcher = (await Consumer<MyRoot>.CreateAsync(client, 60000, 0)).Root;
                var uiThread = Thread.CurrentThread;
                bool received = false, onUiThread = true;
                // The &= means a single EmberDataReceived call off the UI thread leaves onUiThread
                // false for good.
                client.EmberDataReceived += (s, e) => { received = true; onUiThread &= Thread.CurrentThread == uiThread; };
                var gain = ProviderFixture.Find<IParameter>(editor, "/Studio/audio/gain");
                var level = ProviderFixture.Find<IParameter>(editor, "/Studio/audio/level");
                try
                {
                    gain.Value = -20L;
                    level.Value = 0.25;
                    // The wait is on level, the second value set, and gain is then checked without
                    // waiting.
                    await Ui.Until(() => Equals(ProviderFixture.Find<IParameter>(watcher, "/Studio/audio/level").Value, 0.25));
                    Assert.Equal(-20L, ProviderFixture.Find<IParameter>(watcher, "/Studio/audio/gain").Value);
                    Assert.True(received && onUiThread);
                }
                finally
                {
                    // The values are restored to -6 and 0.75, which the full-load test asserts on
                    // the shared provider, and the test waits until the watcher sees 0.75.
                    gain.Value = -6L;
                    level.Value = 0.75;
                    await Ui.Until(() => Equals(ProviderFixture.Find<IParameter>(watcher, "/Studio/audio/level").Value, 0.75));
                }
            });
        }

        [Fact]
        public void ConnectionLostWhenTheProviderDiesAndTimeoutWhenItIsSilent()
        {
            Ui.Run(async () =>
            {
                Lawo.IO.ConnectionLostEventArgs lost = null;
                // The test's own provider is disposed at the end of the using block, right after
                // the handler is attached, so the consumer's connection is lost.
                using (var own = new ProviderFixture())
                {
                    var consumer = await ConnectAsync(own, ChildrenRetrievalPolicy.DirectOnly);
                    consumer.ConnectionLost += (s, e) => lost = e;
                }
                await Ui.Until(() => lost != null);
                Assert.NotNull(lost.Exception);

                // Port 0 lets the system pick a free port. The listener accepts the TCP connection
                // but never answers, so CreateAsync with a 300 ms timeout must throw
                // TimeoutException.
                var silent = new TcpListener(IPAddress.Loopback, 0);
                silent.Start();
                try
                {
                    var client = await EmberHelper.ConnectAsync("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, null);
                    // The client is recorded before the assertion so that Dispose closes it
                    // whatever the outcome.
                    clients.Add(client);
                    await Assert.ThrowsAsync<TimeoutException>(() => Consumer<MyRoot>.CreateAsync(client, 300, 0));
                }
                finally { silent.Stop(); }
            });
        }
    }
}
