// Part of a small stand-in for Lawo's EmberPlusSharp (not the real library), written for this project.
// The consumer: asks for the provider's tree, keeps the model up to date and sends changed values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lawo.EmberPlusSharp.Glow;
using Lawo.EmberPlusSharp.S101;
using Lawo.IO;

namespace Lawo.EmberPlusSharp.Model
{
    /// <summary>An Ember+ consumer over an S101 connection, with the provider's tree below Root.</summary>
    public sealed class Consumer<TRoot> : IDisposable where TRoot : DynamicRoot<TRoot>, new()
    {
        private readonly ConsumerCore core;

        private Consumer(S101Client client, int timeout, byte slot, TRoot root)
        {
            Root = root;
            core = new ConsumerCore(client, timeout, slot, root.Node, e => ConnectionLost?.Invoke(this, e));
        }

        public TRoot Root { get; }

        /// <summary>Raised (on the client's context) when the connection to the provider drops.</summary>
        public event EventHandler<ConnectionLostEventArgs> ConnectionLost;

        /// <summary>Gets the whole tree before it completes.</summary>
        public static Task<Consumer<TRoot>> CreateAsync(S101Client client, int timeout, byte slot) =>
            CreateAsync(client, timeout, ChildrenRetrievalPolicy.All, slot);

        /// <summary>Gets the root's children (DirectOnly) or the whole tree (All); TimeoutException past timeout ms.</summary>
        public static async Task<Consumer<TRoot>> CreateAsync(S101Client client, int timeout, ChildrenRetrievalPolicy childrenRetrievalPolicy, byte slot)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var consumer = new Consumer<TRoot>(client, timeout, slot, new TRoot());
            try
            {
                consumer.Root.Node.ChildrenRetrievalPolicy = childrenRetrievalPolicy;
                await consumer.core.SendAsync();
                return consumer;
            }
            catch
            {
                consumer.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Sends the directory requests of nodes whose ChildrenRetrievalPolicy was raised and the changed
        /// values; completes when the asked-for children are in.
        /// </summary>
        public Task SendAsync() => core.SendAsync();

        public void Dispose() => core.Dispose();
    }

    internal sealed class ConsumerCore
    {
        /// <summary>
        /// The auto-send delay is fixed at 20 ms here, while the library's Consumer lets it be set
        /// through its AutoSendInterval property.
        /// </summary>
        private const int AutoSendDelay = 20;
        private readonly S101Client client;
        private readonly int timeout;
        private readonly byte slot;
        private readonly NodeElement root;
        private readonly Action<ConnectionLostEventArgs> lost;
        private readonly object sync = new object();
        private readonly HashSet<Element> outstanding = new HashSet<Element>();
        private readonly List<NodeElement> raised = new List<NodeElement>();
        private readonly List<ParameterElement> changed = new List<ParameterElement>();
        private TaskCompletionSource<bool> idle;
        private Exception failure;
        private bool sendScheduled, disposed;

        internal ConsumerCore(S101Client client, int timeout, byte slot, NodeElement root, Action<ConnectionLostEventArgs> lost)
        {
            this.client = client;
            this.timeout = timeout;
            this.slot = slot;
            this.root = root;
            this.lost = lost;
            root.Core = this;
            client.EmberMessageReceived += OnMessage;
            client.ConnectionLost += OnConnectionLost;
            if (client.IsClosed) failure = new ObjectDisposedException(nameof(S101Client), "The connection is closed.");
        }

        internal void Dispose()
        {
            if (disposed) return;
            disposed = true;
            client.EmberMessageReceived -= OnMessage;
            client.ConnectionLost -= OnConnectionLost;
            Fail(new ObjectDisposedException("Consumer", "The consumer was disposed."));
        }

        internal void PolicyRaised(NodeElement node)
        {
            lock (sync)
            {
                if (!node.Requested) { if (!raised.Contains(node)) raised.Add(node); return; }
            }
            if (node.ChildrenRetrievalPolicy == ChildrenRetrievalPolicy.All)
                foreach (var child in node.Children.OfType<NodeElement>()) child.ChildrenRetrievalPolicy = ChildrenRetrievalPolicy.All;
        }

        /// <summary>A value set by the caller goes out by itself shortly after.</summary>
        internal void ValueSet(ParameterElement parameter)
        {
            lock (sync)
            {
                if (!changed.Contains(parameter)) changed.Add(parameter);
                if (sendScheduled || disposed) return;
                sendScheduled = true;
            }
            client.RunOnContext(async () =>
            {
                try
                {
                    await Task.Delay(AutoSendDelay);
                    lock (sync) sendScheduled = false;
                    await SendValuesAsync();
                }
                catch (Exception) { } // a lost connection is reported through ConnectionLost
            });
        }

        internal async Task SendAsync()
        {
            List<NodeElement> nodes;
            lock (sync)
            {
                if (failure != null) throw new InvalidOperationException("The connection to the provider is lost.", failure);
                nodes = raised.Where(n => n.ChildrenRetrievalPolicy != ChildrenRetrievalPolicy.None).ToList();
                raised.Clear();
            }
            await SendValuesAsync();
            foreach (var node in nodes) await RequestAsync(node);
            await WaitIdleAsync();
        }

        private async Task SendValuesAsync()
        {
            List<ParameterElement> values;
            lock (sync)
            {
                values = changed.ToList();
                changed.Clear();
            }
            foreach (var p in values) await client.SendEmberAsync(slot, GlowElement.SetValue(p.NumberPath, p.WireValue));
        }

        private Task RequestAsync(Element element)
        {
            lock (sync)
            {
                if (element.Requested || disposed) return Task.FromResult(0);
                element.Requested = true;
                outstanding.Add(element);
            }
            return client.SendEmberAsync(slot, GlowElement.GetDirectory(element.NumberPath, element is MatrixElement));
        }

        private async Task WaitIdleAsync()
        {
            Task done;
            lock (sync)
            {
                if (failure != null) throw failure;
                if (outstanding.Count == 0) return;
                if (idle == null) idle = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                done = idle.Task;
            }
            if (await Task.WhenAny(done, Task.Delay(timeout)) != done)
                throw new TimeoutException($"The provider did not send the requested elements within {timeout} ms.");
            await done;
        }

        private void OnConnectionLost(object sender, ConnectionLostEventArgs e)
        {
            Fail(e.Exception ?? new InvalidOperationException("The connection to the provider is lost."));
            lost(e);
        }

        private void Fail(Exception ex)
        {
            TaskCompletionSource<bool> waiting;
            lock (sync)
            {
                if (failure == null) failure = ex;
                waiting = idle;
                idle = null;
            }
            waiting?.TrySetException(ex);
        }

        private void OnMessage(byte[] payload)
        {
            List<GlowElement> elements;
            try { elements = GlowElement.Decode(payload); }
            catch (Exception) { return; } // not Glow we understand: the message is still passed on as EmberDataReceived
            var requests = new List<Element>();
            TaskCompletionSource<bool> done = null;
            lock (sync)
            {
                foreach (var e in elements) Apply(e, root, requests);
                foreach (var r in requests) { r.Requested = true; outstanding.Add(r); }
                if (outstanding.Count == 0 && idle != null) { done = idle; idle = null; }
            }
            foreach (var r in requests)
            {
                var t = client.SendEmberAsync(slot, GlowElement.GetDirectory(r.NumberPath, r is MatrixElement));
            }
            done?.TrySetResult(true);
        }

        private void Apply(GlowElement e, NodeElement parent, List<Element> requests)
        {
            if (e.Path == null || e.Path.Length == 0) return;
            if (e.IsQualified)
            {
                parent = root;
                for (int i = 0; i < e.Path.Length - 1 && parent != null; i++) parent = parent.Find(e.Path[i]) as NodeElement;
                if (parent == null) return;
            }
            int number = e.Path[e.Path.Length - 1];
            var element = parent.Find(number);
            bool isNew = element == null;
            if (isNew)
            {
                element = e.IsNode ? new NodeElement(parent, number)
                    : e.IsParameter ? new ParameterElement(parent, number)
                    : e.IsMatrix ? new MatrixElement(parent, number)
                    : e.IsFunction ? (Element)new FunctionElement(parent, number) : null;
                if (element == null) return;
                parent.Add(element);
            }
            element.Apply(e);
            outstanding.Remove(parent); // a child of a node asked for has come in
            if (e.Children.Count == 0 || e.Connections != null || e.Targets != null) outstanding.Remove(element);
            if (element is NodeElement node)
                foreach (var c in e.Children) Apply(c, node, requests);
            if (!isNew) return;
            if (element is NodeElement n && parent.ChildrenRetrievalPolicy == ChildrenRetrievalPolicy.All)
            {
                n.SetPolicySilently(ChildrenRetrievalPolicy.All);
                if (n.IsOnline && e.Children.Count == 0) requests.Add(n);
            }
            else if (element is MatrixElement && !EmberOption.IgnoreMatrices) requests.Add(element);
        }
    }
}
