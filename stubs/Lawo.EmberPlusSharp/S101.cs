// Part of a small stand-in for Lawo's EmberPlusSharp (not the real library), written for this project.
// S101 framing: BOF/EOF, escaping, CRC-CCITT, keep-alive, multi-packet EmBER messages with the Glow DTD.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lawo.EmberPlusSharp.Glow;
using Lawo.IO;

namespace Lawo.EmberPlusSharp.S101
{
    /// <summary>Raised once for each complete EmBER message received.</summary>
    public sealed class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(byte slot, byte[] payload) { Slot = slot; Payload = payload; }

        internal byte Slot { get; }
        internal byte[] Payload { get; }
    }

    /// <summary>Writes one readable entry per S101 message sent or received.</summary>
    public sealed class S101Logger
    {
        private readonly GlowTypes types;
        private readonly TextWriter writer;

        public S101Logger(GlowTypes types, TextWriter writer)
        {
            this.types = types ?? throw new ArgumentNullException(nameof(types));
            this.writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        /// <summary>
        /// Entries here are plain text, one line per message followed by decoded Glow elements,
        /// unlike the library's S101Logger, whose log is XML that S101LogReader can read back.
        /// </summary>
        internal void Log(string direction, string command, byte slot, byte[] payload = null, int packets = 0)
        {
            var sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(' ').Append(direction).Append(' ').Append(command)
              .Append(" (slot ").Append(slot);
            if (payload != null) sb.Append(", ").Append(packets).Append(packets == 1 ? " packet, " : " packets, ").Append(payload.Length).Append(" bytes");
            sb.AppendLine(")");
            if (payload != null)
            {
                try
                {
                    foreach (var e in GlowElement.Decode(payload)) types.Describe(sb, e, 0);
                }
                catch (Exception ex) { sb.Append("  (not decodable: ").Append(ex.Message).AppendLine(")"); }
            }
            Write(sb.ToString());
        }

        internal void Write(string entry)
        {
            try
            {
                lock (writer) writer.Write(entry);
            }
            catch (ObjectDisposedException) { }
        }
    }

    /// <summary>An S101 connection to an Ember+ provider.</summary>
    public sealed class S101Client : IDisposable
    {
        private const byte Bof = 0xFE, Eof = 0xFF, Ce = 0xFD, Xor = 0x20, Invalid = 0xF8, EmberMessage = 0x0E;
        private const byte EmberData = 0x00, KeepAliveRequest = 0x01, KeepAliveResponse = 0x02;
        private const int MaxPacketPayload = 1024;
        private static readonly ushort[] CrcTable = CreateCrcTable();

        private readonly IDisposable connection;
        private readonly ReadAsyncCallback read;
        private readonly WriteAsyncCallback write;
        private readonly S101Logger logger;
        private readonly int timeout;
        private readonly byte[] buffer;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1);
        private readonly List<byte> frame = new List<byte>();
        private readonly MemoryStream message = new MemoryStream();
        private bool inFrame, escaped;
        private int packets, lastReceived, lastSent, keepAliveSent;
        private bool keepAliveOutstanding;
        private volatile bool closed;

        public S101Client(IDisposable connection, ReadAsyncCallback read, WriteAsyncCallback write, S101Logger logger, int timeout, int bufferSize)
        {
            if (timeout <= 0) throw new ArgumentOutOfRangeException(nameof(timeout));
            this.connection = connection ?? throw new ArgumentNullException(nameof(connection));
            this.read = read ?? throw new ArgumentNullException(nameof(read));
            this.write = write ?? throw new ArgumentNullException(nameof(write));
            this.logger = logger;
            this.timeout = timeout;
            buffer = new byte[Math.Max(bufferSize, 64)];
            lastReceived = lastSent = Environment.TickCount;
            // Reading and keep-alive run (and raise every event) on the context this client was created on.
            RunOnContext(() => { var r = ReadLoopAsync(); var k = KeepAliveLoopAsync(); });
        }

        /// <summary>Raised for each EmBER message, after the consumer has applied it to its model.</summary>
        public event EventHandler<MessageReceivedEventArgs> EmberDataReceived;

        internal event Action<byte[]> EmberMessageReceived;

        internal event EventHandler<ConnectionLostEventArgs> ConnectionLost;

        internal SynchronizationContext Context => context;

        internal bool IsClosed => closed;

        public void Dispose()
        {
            if (closed) return;
            closed = true;
            cancel.Cancel();
            connection.Dispose();
        }

        internal void RunOnContext(Action action)
        {
            if (context == null) Task.Run(action);
            else context.Post(_ => action(), null);
        }

        /// <summary>Sends one EmBER message, split into packets of at most 1024 payload bytes.</summary>
        internal async Task SendEmberAsync(byte slot, byte[] payload)
        {
            var data = new List<byte>();
            int count = 0;
            for (int offset = 0; offset < payload.Length || count == 0; offset += MaxPacketPayload, count++)
            {
                int n = Math.Min(MaxPacketPayload, payload.Length - offset);
                byte flags = (byte)((offset == 0 ? 0x80 : 0) | (offset + n >= payload.Length ? 0x40 : 0));
                var content = new List<byte> { slot, EmberMessage, EmberData, 0x01, flags, 0x01, 0x02, 0x1F, 0x02 };
                for (int i = 0; i < n; i++) content.Add(payload[offset + i]);
                data.AddRange(Frame(content.ToArray()));
            }
            logger?.Log("Sent", "EmberData", slot, payload, count);
            await WriteAsync(data.ToArray());
        }

        private Task SendCommandAsync(byte slot, byte command)
        {
            logger?.Log("Sent", command == KeepAliveRequest ? "KeepAliveRequest" : "KeepAliveResponse", slot);
            return WriteAsync(Frame(new byte[] { slot, EmberMessage, command, 0x01 }));
        }

        private async Task WriteAsync(byte[] data)
        {
            if (closed) throw new ObjectDisposedException(nameof(S101Client), "The connection is closed.");
            await writeLock.WaitAsync();
            try
            {
                await write(data, 0, data.Length, cancel.Token);
                lastSent = Environment.TickCount;
            }
            catch (Exception ex)
            {
                Lose(ex);
                throw;
            }
            finally { writeLock.Release(); }
        }

        private async Task ReadLoopAsync()
        {
            try
            {
                while (!closed)
                {
                    int n = await read(buffer, 0, buffer.Length, cancel.Token);
                    if (closed) return;
                    if (n <= 0) throw new EndOfStreamException("The provider closed the connection.");
                    lastReceived = Environment.TickCount;
                    keepAliveOutstanding = false;
                    for (int i = 0; i < n && !closed; i++) Feed(buffer[i]);
                }
            }
            catch (Exception ex) { Lose(ex); }
        }

        private async Task KeepAliveLoopAsync()
        {
            int period = Math.Max(10, Math.Min(timeout / 4, 1000));
            try
            {
                while (!closed)
                {
                    await Task.Delay(period, cancel.Token);
                    int now = Environment.TickCount;
                    if (keepAliveOutstanding)
                    {
                        if (now - keepAliveSent >= timeout)
                            Lose(new TimeoutException($"The provider did not answer a keep-alive request within {timeout} ms."));
                    }
                    else if (now - lastReceived >= timeout || now - lastSent >= timeout)
                    {
                        keepAliveOutstanding = true;
                        keepAliveSent = now;
                        await SendCommandAsync(0, KeepAliveRequest);
                    }
                }
            }
            catch (Exception ex) { Lose(ex); }
        }

        private void Lose(Exception ex)
        {
            if (closed) return;
            closed = true;
            cancel.Cancel();
            try { connection.Dispose(); } catch { }
            logger?.Write($"{DateTime.Now:HH:mm:ss.fff} Connection lost: {ex.Message}{Environment.NewLine}");
            ConnectionLost?.Invoke(this, new ConnectionLostEventArgs(ex));
        }

        private void Feed(byte b)
        {
            if (b == Bof) { frame.Clear(); inFrame = true; escaped = false; }
            else if (!inFrame) { }
            else if (b == Eof) { inFrame = false; HandleFrame(frame.ToArray()); }
            else if (b == Ce) escaped = true;
            else { frame.Add(escaped ? (byte)(b ^ Xor) : b); escaped = false; }
        }

        private void HandleFrame(byte[] f)
        {
            if (f.Length < 6 || Crc(f, f.Length) != 0xF0B8 || f[1] != EmberMessage)
            {
                logger?.Write($"{DateTime.Now:HH:mm:ss.fff} Received an invalid S101 frame ({f.Length} bytes), dropped{Environment.NewLine}");
                return;
            }
            byte slot = f[0];
            int end = f.Length - 2;
            switch (f[2])
            {
                case KeepAliveRequest:
                    logger?.Log("Received", "KeepAliveRequest", slot);
                    var t = SendCommandAsync(slot, KeepAliveResponse);
                    break;
                case KeepAliveResponse:
                    logger?.Log("Received", "KeepAliveResponse", slot);
                    break;
                case EmberData:
                    if (end < 7) return;
                    byte flags = f[4];
                    int start = 7 + f[6];
                    if ((flags & 0x80) != 0) { message.SetLength(0); packets = 0; }
                    packets++;
                    if ((flags & 0x20) == 0 && start < end) message.Write(f, start, end - start);
                    if ((flags & 0x40) != 0)
                    {
                        var payload = message.ToArray();
                        message.SetLength(0);
                        logger?.Log("Received", "EmberData", slot, payload, packets);
                        EmberMessageReceived?.Invoke(payload);
                        EmberDataReceived?.Invoke(this, new MessageReceivedEventArgs(slot, payload));
                    }
                    break;
            }
        }

        private static byte[] Frame(byte[] content)
        {
            int crc = ~Crc(content, content.Length) & 0xFFFF;
            var o = new List<byte>(content.Length + 8) { Bof };
            foreach (var b in Escaped(content, (byte)crc, (byte)(crc >> 8))) o.Add(b);
            o.Add(Eof);
            return o.ToArray();
        }

        private static IEnumerable<byte> Escaped(byte[] content, byte crcLow, byte crcHigh)
        {
            var all = new List<byte>(content) { crcLow, crcHigh };
            foreach (var b in all)
            {
                if (b >= Invalid) { yield return Ce; yield return (byte)(b ^ Xor); }
                else yield return b;
            }
        }

        private static ushort Crc(byte[] d, int n)
        {
            int c = 0xFFFF;
            for (int i = 0; i < n; i++) c = (c >> 8) ^ CrcTable[(c ^ d[i]) & 0xFF];
            return (ushort)c;
        }

        private static ushort[] CreateCrcTable()
        {
            var t = new ushort[256];
            for (int i = 0; i < 256; i++)
            {
                int c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? (c >> 1) ^ 0x8408 : c >> 1;
                t[i] = (ushort)c;
            }
            return t;
        }
    }
}
