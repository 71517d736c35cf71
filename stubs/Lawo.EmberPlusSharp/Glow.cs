// Part of a small stand-in for Lawo's EmberPlusSharp (not the real library), written for this project.
// BER reading and writing (X.690, definite and indefinite lengths) and the Glow DTD elements it carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lawo.EmberPlusSharp.Glow
{
    /// <summary>The Glow DTD's type and command names, used by the S101 logger.</summary>
    public sealed class GlowTypes
    {
        public static readonly GlowTypes Instance = new GlowTypes();

        private static readonly string[] Names =
        {
            "Root", "Parameter", "Command", "Node", "ElementCollection", "StreamEntry", "StreamCollection",
            "StringIntegerPair", "StringIntegerCollection", "QualifiedParameter", "QualifiedNode",
            "RootElementCollection", "StreamDescription", "Matrix", "Target", "Source", "Connection",
            "QualifiedMatrix", "Label", "Function", "QualifiedFunction", "TupleItemDescription", "Invocation",
            "InvocationResult", "Template", "QualifiedTemplate"
        };

        private GlowTypes() { }

        internal string TypeName(int applicationTag) =>
            applicationTag >= 0 && applicationTag < Names.Length ? Names[applicationTag] : "Application" + applicationTag;

        internal string CommandName(int number) =>
            number == 30 ? "Subscribe" : number == 31 ? "Unsubscribe" : number == 32 ? "GetDirectory" : number == 33 ? "Invoke" : "Command" + number;

        /// <summary>One line per element (indented by depth): type, path, identifier and the main contents.</summary>
        internal void Describe(StringBuilder sb, GlowElement e, int depth)
        {
            sb.Append(' ', 2 * depth + 2).Append(TypeName(e.Type));
            if (e.Type == GlowElement.Command) sb.Append(' ').Append(CommandName(e.CommandNumber));
            if (e.Path != null) sb.Append(' ').Append(e.Path.Length == 0 ? "(root)" : string.Join(".", e.Path));
            var id = e.Field(0)?.Value() as string;
            if (id != null) sb.Append(" \"").Append(id).Append('"');
            if (e.IsParameter && e.Field(2) != null) sb.Append(" = ").Append(Format(e.Field(2).Value()));
            var online = e.Field(e.IsParameter ? 9 : 3);
            if ((e.IsNode || e.IsParameter) && online != null && !online.Bool()) sb.Append(" (offline)");
            if (e.Connections != null)
                sb.Append(" connections ").Append(e.Connections.Items.Count);
            sb.AppendLine();
            foreach (var c in e.Children) Describe(sb, c, depth + 1);
        }

        private static string Format(object value) =>
            value is string s ? "\"" + s.Replace("\n", "\\n") + "\""
            : value is byte[] b ? BitConverter.ToString(b)
            : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>One BER TLV; constructed ones are parsed into Items.</summary>
    internal sealed class Ber
    {
        public const int Application = 1 << 24, Context = 2 << 24;
        public int Tag; // (class << 24) | number
        public bool Constructed;
        public byte[] Data;
        public int Start, Length;
        public List<Ber> Items = new List<Ber>();

        public static int App(int n) => Application | n;
        public static int Ctx(int n) => Context | n;

        public static List<Ber> Parse(byte[] d)
        {
            int pos = 0;
            return ParseList(d, ref pos, d.Length, false);
        }

        private static List<Ber> ParseList(byte[] d, ref int pos, int end, bool indefinite)
        {
            var list = new List<Ber>();
            while (pos < end)
            {
                if (indefinite && d[pos] == 0 && pos + 1 < end && d[pos + 1] == 0) { pos += 2; return list; }
                byte b = d[pos++];
                int num = b & 0x1F;
                if (num == 0x1F)
                {
                    num = 0;
                    byte x;
                    do { x = d[pos++]; num = (num << 7) | (x & 0x7F); } while ((x & 0x80) != 0);
                }
                var node = new Ber { Tag = ((b >> 6) << 24) | num, Constructed = (b & 0x20) != 0, Data = d };
                int len = d[pos++];
                if (len == 0x80)
                {
                    node.Start = pos;
                    node.Items = ParseList(d, ref pos, end, true);
                    node.Length = pos - 2 - node.Start;
                }
                else
                {
                    if (len > 0x80)
                    {
                        int k = len & 0x7F;
                        for (len = 0; k > 0; k--) len = (len << 8) | d[pos++];
                    }
                    if (len < 0 || pos + len > end) throw new InvalidDataException("BER length beyond the end of the message.");
                    node.Start = pos;
                    node.Length = len;
                    if (node.Constructed)
                    {
                        int p = pos;
                        node.Items = ParseList(d, ref p, pos + len, false);
                    }
                    pos += len;
                }
                list.Add(node);
            }
            if (indefinite) throw new InvalidDataException("BER end-of-contents missing.");
            return list;
        }

        /// <summary>The content of the context-tagged field [n] of this constructed value.</summary>
        public Ber Field(int n) => Items.FirstOrDefault(i => i.Tag == Ctx(n))?.Items.FirstOrDefault();

        public long Int()
        {
            // Empty content gives 0 here, while X.690 requires at least one content octet for an
            // INTEGER.
            long v = Length > 0 && (Data[Start] & 0x80) != 0 ? -1 : 0;
            for (int i = 0; i < Length; i++) v = (v << 8) | Data[Start + i];
            return v;
        }

        public bool Bool() => Length > 0 && Data[Start] != 0;

        public string Str() => Encoding.UTF8.GetString(Data, Start, Length);

        public int[] Oid()
        {
            var r = new List<int>();
            int v = 0;
            for (int i = 0; i < Length; i++)
            {
                byte b = Data[Start + i];
                v = (v << 7) | (b & 0x7F);
                if ((b & 0x80) == 0) { r.Add(v); v = 0; }
            }
            return r.ToArray();
        }

        /// <summary>
        /// REAL as Ember+ peers write it: the exponent is the power of two of the mantissa's leading bit
        /// (the mantissa is normalised, as node-emberplus reads it).
        /// </summary>
        public double Real()
        {
            if (Length == 0) return 0;
            byte p = Data[Start];
            if (p == 0x40) return double.PositiveInfinity;
            if (p == 0x41) return double.NegativeInfinity;
            if (p == 0x42) return double.NaN;
            if (p == 0x43) return -0.0;
            if ((p & 0x80) == 0)
                return double.Parse(Encoding.ASCII.GetString(Data, Start + 1, Length - 1).Replace(',', '.'),
                    System.Globalization.CultureInfo.InvariantCulture);
            // The base bits (0x30) and the scale factor F (0x0C) of the first octet are never
            // read, so a base 8 or base 16 REAL is decoded as if it were base 2, unlike X.690.
            int i = Start + 1, el = (p & 3) + 1;
            if (el == 4) el = Data[i++];
            long e = (Data[i] & 0x80) != 0 ? -1 : 0;
            for (int k = 0; k < el; k++) e = (e << 8) | Data[i++];
            ulong n = 0;
            for (; i < Start + Length; i++) n = (n << 8) | Data[i];
            if (n == 0) return 0;
            int h = 63;
            while ((n >> h) == 0) h--;
            // Content 80 00 03 gives e = 0, n = 3 and h = 1, so the result is 3 / 2 × 1 = 1.5,
            // where X.690 reads the same octets as 3 × 2^0 = 3.
            double r = (double)n / Math.Pow(2, h) * Math.Pow(2, e);
            return (p & 0x40) != 0 ? -r : r;
        }

        /// <summary>A universal value: long, double, string, bool, byte[], int[] (relative OID) or null.</summary>
        public object Value()
        {
            switch (Tag)
            {
                case 1: return Bool();
                case 2: case 10: return Int();
                case 4: var b = new byte[Length]; Array.Copy(Data, Start, b, 0, Length); return b;
                case 9: return Real();
                case 12: return Str();
                case 13: return Oid();
                default: return null;
            }
        }

        // ---- writing (definite lengths) ----

        public static byte[] Tlv(int tag, bool constructed, byte[] content)
        {
            var o = new List<byte>(content.Length + 6);
            int num = tag & 0xFFFFFF, cls = tag >> 24, first = (cls << 6) | (constructed ? 0x20 : 0);
            if (num < 31) o.Add((byte)(first | num));
            else
            {
                o.Add((byte)(first | 0x1F));
                var t = new Stack<byte>();
                t.Push((byte)(num & 0x7F));
                for (num >>= 7; num > 0; num >>= 7) t.Push((byte)(0x80 | (num & 0x7F)));
                o.AddRange(t);
            }
            if (content.Length < 0x80) o.Add((byte)content.Length);
            else
            {
                var l = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(x => x == 0).ToArray();
                o.Add((byte)(0x80 | l.Length));
                o.AddRange(l);
            }
            o.AddRange(content);
            return o.ToArray();
        }

        public static byte[] Seq(int tag, params byte[][] parts) => Tlv(tag, true, parts.SelectMany(p => p).ToArray());

        public static byte[] Wrap(int n, byte[] inner) => Tlv(Ctx(n), true, inner);

        public static byte[] Int(long v) => Tlv(2, false, IntBytes(v));

        private static byte[] IntBytes(long v)
        {
            var b = BitConverter.GetBytes(v).Reverse().ToList();
            while (b.Count > 1 && ((b[0] == 0 && (b[1] & 0x80) == 0) || (b[0] == 0xFF && (b[1] & 0x80) != 0))) b.RemoveAt(0);
            return b.ToArray();
        }

        public static byte[] Oid(int[] path)
        {
            var o = new List<byte>();
            foreach (var v in path)
            {
                var t = new Stack<byte>();
                t.Push((byte)(v & 0x7F));
                for (int x = v >> 7; x > 0; x >>= 7) t.Push((byte)(0x80 | (x & 0x7F)));
                o.AddRange(t);
            }
            return Tlv(13, false, o.ToArray());
        }

        public static byte[] Real(double v)
        {
            // Minus zero equals 0, so it is written as empty content, which is plus zero, rather
            // than as X.690's 0x43, which Real() reads as -0.0.
            if (v == 0) return Tlv(9, false, new byte[0]);
            if (double.IsNaN(v)) return Tlv(9, false, new byte[] { 0x42 });
            if (double.IsInfinity(v)) return Tlv(9, false, new byte[] { (byte)(v > 0 ? 0x40 : 0x41) });
            long bits = BitConverter.DoubleToInt64Bits(v);
            int exp = (int)((bits >> 52) & 0x7FF) - 1023;
            long man = bits & 0xFFFFFFFFFFFFFL;
            if (exp == -1023) for (exp = -1022; (man & (1L << 52)) == 0; exp--) man <<= 1; // subnormal
            man |= 1L << 52;
            while ((man & 1) == 0) man >>= 1;
            // For 1.5 the exponent stays 0 and the mantissa shrinks to 3, so the content is 80 00
            // 03, where the X.690 form of 3 × 2^-1 would be 80 FF 03.
            var e = IntBytes(exp);
            var m = IntBytes(man).SkipWhile(x => x == 0).ToArray();
            var c = new List<byte> { (byte)(0x80 | (v < 0 ? 0x40 : 0) | (e.Length - 1)) };
            c.AddRange(e);
            c.AddRange(m);
            return Tlv(9, false, c.ToArray());
        }

        /// <summary>A Glow Value: long, int, double, bool, string or byte[].</summary>
        public static byte[] Value(object v)
        {
            switch (v)
            {
                case bool b: return Tlv(1, false, new[] { (byte)(b ? 0xFF : 0) });
                case double d: return Real(d);
                case float f: return Real(f);
                case string s: return Tlv(12, false, Encoding.UTF8.GetBytes(s));
                case byte[] o: return Tlv(4, false, o);
                case null: return Tlv(5, false, new byte[0]);
                default: return Int(Convert.ToInt64(v));
            }
        }
    }

    /// <summary>A Glow element of a received or sent message, with its full number path.</summary>
    internal sealed class GlowElement
    {
        public const int Parameter = 1, Command = 2, Node = 3, QualifiedParameter = 9, QualifiedNode = 10,
            Matrix = 13, QualifiedMatrix = 17, Function = 19, QualifiedFunction = 20;

        public int Type;
        public int[] Path;
        public int CommandNumber;
        public Ber Contents, Targets, Sources, Connections;
        public readonly List<GlowElement> Children = new List<GlowElement>();

        public bool IsNode => Type == Node || Type == QualifiedNode;
        public bool IsParameter => Type == Parameter || Type == QualifiedParameter;
        public bool IsMatrix => Type == Matrix || Type == QualifiedMatrix;
        public bool IsFunction => Type == Function || Type == QualifiedFunction;
        public bool IsQualified => Type == QualifiedParameter || Type == QualifiedNode || Type == QualifiedMatrix || Type == QualifiedFunction || Type == 25;

        public Ber Field(int n) => Contents?.Field(n);

        /// <summary>The root's elements (RootElementCollection), or the root's other content (e.g. InvocationResult).</summary>
        public static List<GlowElement> Decode(byte[] payload)
        {
            var result = new List<GlowElement>();
            foreach (var root in Ber.Parse(payload).Where(r => r.Tag == Ber.App(0)))
                foreach (var c in root.Items)
                {
                    if (c.Tag == Ber.App(11))
                    {
                        foreach (var w in c.Items.Where(w => w.Items.Count > 0)) result.Add(Element(w.Items[0], new int[0]));
                    }
                    else result.Add(new GlowElement { Type = c.Tag & 0xFFFFFF });
                }
            return result;
        }

        private static GlowElement Element(Ber b, int[] parentPath)
        {
            var e = new GlowElement { Type = b.Tag & 0xFFFFFF };
            foreach (var f in b.Items)
            {
                var v = f.Items.FirstOrDefault();
                if (v == null) continue;
                switch (f.Tag & 0xFFFFFF)
                {
                    case 0:
                        if (e.Type == Command) e.CommandNumber = (int)v.Int();
                        else e.Path = e.IsQualified ? v.Oid() : parentPath.Concat(new[] { (int)v.Int() }).ToArray();
                        break;
                    case 1: if (e.Type != Command) e.Contents = v; break;
                    case 2:
                        if (e.Type != Command)
                            foreach (var w in v.Items.Where(w => w.Items.Count > 0))
                                e.Children.Add(Element(w.Items[0], e.Path ?? parentPath));
                        break;
                    case 3: e.Targets = v; break;
                    case 4: e.Sources = v; break;
                    case 5: e.Connections = v; break;
                }
            }
            return e;
        }

        // ---- requests ----

        private static byte[] Message(byte[] element) => Ber.Seq(Ber.App(0), Ber.Seq(Ber.App(11), Ber.Wrap(0, element)));

        /// <summary>GetDirectory (all fields) for the root (empty path), a node or a matrix.</summary>
        public static byte[] GetDirectory(int[] path, bool matrix)
        {
            var cmd = Ber.Seq(Ber.App(Command), Ber.Wrap(0, Ber.Int(32)), Ber.Wrap(1, Ber.Int(-1)));
            if (path.Length == 0) return Message(cmd);
            return Message(Ber.Seq(Ber.App(matrix ? QualifiedMatrix : QualifiedNode), Ber.Wrap(0, Ber.Oid(path)),
                Ber.Wrap(2, Ber.Seq(Ber.App(4), Ber.Wrap(0, cmd)))));
        }

        public static byte[] SetValue(int[] path, object value) =>
            Message(Ber.Seq(Ber.App(QualifiedParameter), Ber.Wrap(0, Ber.Oid(path)),
                Ber.Wrap(1, Ber.Seq(17, Ber.Wrap(2, Ber.Value(value))))));
    }
}
