using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace VelriFen.Tests
{
    /// <summary>
    /// The Ember+ provider of stubs/provider (node-emberplus with sample-tree.json) on a free loopback port,
    /// or on a given one; killed on Dispose. Shared by [Collection("Provider")]; a test may also start its own.
    /// </summary>
    public sealed class ProviderFixture : IDisposable
    {
        private readonly Process process;

        public ProviderFixture() : this(FreePort()) { }

        /// <summary>A provider on the given port, e.g. one started again where an earlier one was stopped.</summary>
        public static ProviderFixture On(int port) => new ProviderFixture(port);

        private ProviderFixture(int port)
        {
            var dir = ProviderDirectory();
            if (!Directory.Exists(Path.Combine(dir, "node_modules", "node-emberplus")))
                throw new InvalidOperationException("The provider is not installed: run `npm ci` in " + dir);
            Port = port;
            var start = new ProcessStartInfo("node", $"serve-sample.js sample-tree.json {Port} {Host}")
            {
                WorkingDirectory = dir, UseShellExecute = false, CreateNoWindow = true,
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    using (var probe = new TcpClient()) { probe.Connect(Host, Port); return; }
                }
                catch (SocketException) when (watch.ElapsedMilliseconds < 20000 && !process.HasExited) { Thread.Sleep(100); }
                catch (SocketException) { Dispose(); throw; }
            }
        }

        public string Host => "127.0.0.1";
        public int Port { get; }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited) process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>The element at the path ("/Studio/audio/gain") below the consumer's root.</summary>
        public static T Find<T>(Lawo.EmberPlusSharp.Model.INode root, string path) where T : class, Lawo.EmberPlusSharp.Model.IElement =>
            (T)path.Split('/').Skip(1).Aggregate((Lawo.EmberPlusSharp.Model.IElement)root,
                (n, id) => ((Lawo.EmberPlusSharp.Model.INode)n).Children.First(c => c.Identifier == id));

        /// <summary>stubs/provider, found from this source file's place in the repository.</summary>
        private static string ProviderDirectory([CallerFilePath] string source = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs", "provider"));

        /// <summary>A loopback port nobody listens on (just now).</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    [CollectionDefinition("Provider")]
    public sealed class ProviderCollection : ICollectionFixture<ProviderFixture> { }
}
