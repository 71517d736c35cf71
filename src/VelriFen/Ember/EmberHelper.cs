/*
 * Opens a TCP connection and wraps it in an S101 client for Ember+ consumers, and walks a
 * consumer's element tree so that the children of every online node are requested. The static
 * settings feed client creation and tree walking, and LastErrorMessage keeps the message of the
 * last caught exception.
 */
using DevExpress.XtraTreeList;
using Lawo.EmberPlusSharp.Glow;
using Lawo.EmberPlusSharp.Model;
using Lawo.EmberPlusSharp.S101;
using Lawo.IO;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace VelriFen.Ember {
    public class EmberHelper {
        /// <summary>
        /// ConnectAsync clears this at its start, but RetrieveAllChildrenAsync only ever sets it,
        /// so an older walk error can remain.
        /// </summary>
        public static string LastErrorMessage = string.Empty;
        /// <summary>
        /// Read only when a client is created, so changing it affects later connections only.
        /// </summary>
        public static int EmberTimeout = 15000;
        public static int BufferSize = 8192;
        public static byte Slot = 0;
        public static int DynamicLoading = 1;
        public static bool ShowDescription = false;
        public static bool IgnoreMatrices = false;

        /// <summary>
        /// Returns null instead of throwing; the socket is closed on failure, and on success it is
        /// passed to the client and not closed here.
        /// </summary>
        public static async Task<S101Client> ConnectAsync(string host, int port, Action<string> addLogText) {
            LastErrorMessage = string.Empty;
            TcpClient tcp = null;
            try {
                tcp = new TcpClient();
                await tcp.ConnectAsync(host, port);
                var strm = tcp.GetStream();
                return new S101Client(tcp, strm.ReadAsync, strm.WriteAsync, new S101Logger(GlowTypes.Instance, Console.Out), EmberTimeout, BufferSize);
            }
            catch (Exception ex) {
                tcp?.Close();
                LastErrorMessage = ex.Message;
                addLogText?.Invoke("Connect Exception: " + ex.Message + Environment.NewLine);
            }
            return null;
        }

        /// <summary>
        /// Depth-first. Each online child node is set to DirectOnly and sent once, so the consumer
        /// fetches its direct children, then the walk recurses into it. An error in one subtree is
        /// logged, and the walk goes on with the next sibling.
        /// </summary>
        public static async Task RetrieveAllChildrenAsync(Consumer<MyRoot> consumer, INode node, Action<string> addLogText) {
            foreach (var child in node.Children) {
                if (IgnoreMatrices == true && child is IMatrix) continue;
                var childNode = child as INode;
                if (childNode != null && childNode.IsOnline == false) continue;
                if (childNode != null) {
                    try {
                        childNode.ChildrenRetrievalPolicy = ChildrenRetrievalPolicy.DirectOnly;
                        await consumer.SendAsync();
                        await RetrieveAllChildrenAsync(consumer, childNode, addLogText);
                    }
                    catch (Exception ex) {
                        LastErrorMessage = ex.Message;
                        addLogText?.Invoke("RetrieveAllChildren Exception: " + ex.Message + Environment.NewLine);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empty dynamic root, used as the model type of the consumer.
    /// </summary>
    public sealed class MyRoot : DynamicRoot<MyRoot> { }
}
