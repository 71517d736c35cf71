// Part of a small stand-in for Lawo's EmberPlusSharp (not the real library), written for this project.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lawo.IO
{
    /// <summary>Reads from the connection, e.g. the method group NetworkStream.ReadAsync.</summary>
    public delegate Task<int> ReadAsyncCallback(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

    /// <summary>Writes to the connection, e.g. the method group NetworkStream.WriteAsync.</summary>
    public delegate Task WriteAsyncCallback(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

    /// <summary>Tells why a connection was lost.</summary>
    public sealed class ConnectionLostEventArgs : EventArgs
    {
        public ConnectionLostEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; }
    }
}
