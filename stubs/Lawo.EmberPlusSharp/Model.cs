// Part of a small stand-in for Lawo's EmberPlusSharp (not the real library), written for this project.
// The consumer's dynamic model of the provider's tree.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lawo.EmberPlusSharp.Glow;

namespace Lawo.EmberPlusSharp.Model
{
    /// <summary>Parameter types in Glow order.</summary>
    public enum ParameterType { Integer = 1, Real = 2, String = 3, Boolean = 4, Trigger = 5, Enum = 6, Octets = 7 }

    [Flags]
    public enum ParameterAccess { None = 0, Read = 1, Write = 2, ReadWrite = 3 }

    /// <summary>Which children of a node the consumer asks for: none, the direct ones, or the whole subtree.</summary>
    public enum ChildrenRetrievalPolicy { None = 0, DirectOnly = 1, All = 2 }

    public static class EmberOption
    {
        /// <summary>When set, matrix contents (targets, sources, connections) are not asked for.</summary>
        public static bool IgnoreMatrices;
    }

    public interface IElement
    {
        string Identifier { get; }
        string Description { get; }
        bool IsOnline { get; }
        /// <summary>"/" plus the identifiers from the top element down, e.g. "/Studio/audio/gain".</summary>
        string GetPath();
    }

    public interface INode : IElement
    {
        /// <summary>A live read-only list, which is also a System.Collections.IList.</summary>
        IReadOnlyList<IElement> Children { get; }
        /// <summary>Raise it from None and call Consumer.SendAsync to get the children.</summary>
        ChildrenRetrievalPolicy ChildrenRetrievalPolicy { get; set; }
    }

    public interface IParameter : IElement
    {
        /// <summary>long (Integer, Enum), double, string, bool or byte[]; a set value reaches the provider by itself.</summary>
        object Value { get; set; }
        ParameterType Type { get; }
        ParameterAccess Access { get; }
        object Minimum { get; }
        object Maximum { get; }
        object DefaultValue { get; }
        string Format { get; }
        int? Factor { get; }
        string Formula { get; }
        IReadOnlyList<KeyValuePair<string, int>> EnumMap { get; }
        IReadOnlyList<string> SchemaIdentifiers { get; }
    }

    public interface IMatrix : IElement
    {
        IReadOnlyList<int> Targets { get; }
        IReadOnlyList<int> Sources { get; }
        /// <summary>Each connected target with its sources.</summary>
        IReadOnlyDictionary<int, IReadOnlyList<int>> Connections { get; }
        /// <summary>Base path (numbers joined by '.') and description of each label set.</summary>
        IReadOnlyList<KeyValuePair<string, string>> Labels { get; }
        IReadOnlyList<int> ParametersLocation { get; }
        int? MaximumTotalConnects { get; }
        int? MaximumConnectsPerTarget { get; }
        int? GainParameterNumber { get; }
    }

    public interface IFunction : IElement
    {
        IReadOnlyList<KeyValuePair<string, ParameterType>> Arguments { get; }
        IReadOnlyList<KeyValuePair<string, ParameterType>> Result { get; }
    }

    /// <summary>The root of a consumer's tree, whose elements are all discovered at run time.</summary>
    public abstract class DynamicRoot<TRoot> : INode where TRoot : DynamicRoot<TRoot>
    {
        internal readonly NodeElement Node = new NodeElement(null, 0);

        public string Identifier => Node.Identifier ?? string.Empty;
        public string Description => Node.Description;
        public bool IsOnline => Node.IsOnline;
        public IReadOnlyList<IElement> Children => Node.Children;

        public ChildrenRetrievalPolicy ChildrenRetrievalPolicy
        {
            get => Node.ChildrenRetrievalPolicy;
            set => Node.ChildrenRetrievalPolicy = value;
        }

        public string GetPath() => "/";
    }

    internal abstract class Element : IElement
    {
        protected Element(NodeElement parent, int number)
        {
            Parent = parent;
            Number = number;
            Core = parent?.Core;
            NumberPath = parent == null ? new int[0] : parent.NumberPath.Concat(new[] { number }).ToArray();
        }

        internal ConsumerCore Core;
        internal readonly NodeElement Parent;
        internal readonly int Number;
        internal readonly int[] NumberPath;
        internal bool Requested;

        public string Identifier { get; private set; }
        public string Description { get; private set; }
        public bool IsOnline { get; protected set; } = true;

        public string GetPath() => Parent == null ? "/" : Parent.Parent == null ? "/" + Identifier : Parent.GetPath() + "/" + Identifier;

        /// <summary>Takes the fields present in a received element.</summary>
        internal virtual void Apply(GlowElement e)
        {
            Identifier = e.Field(0)?.Str() ?? Identifier;
            Description = e.Field(1)?.Str() ?? Description;
        }

        protected static IReadOnlyList<string> Lines(Ber b) => b?.Str().Split('\n');

        public override string ToString() => GetPath();
    }

    internal sealed class NodeElement : Element, INode
    {
        private readonly List<IElement> list = new List<IElement>();
        private ChildrenRetrievalPolicy policy;

        internal NodeElement(NodeElement parent, int number) : base(parent, number)
        {
            Children = new ReadOnlyCollection<IElement>(list);
        }

        public IReadOnlyList<IElement> Children { get; }

        public ChildrenRetrievalPolicy ChildrenRetrievalPolicy
        {
            get => policy;
            set
            {
                if (value <= policy) return;
                policy = value;
                Core?.PolicyRaised(this);
            }
        }

        internal void SetPolicySilently(ChildrenRetrievalPolicy value) => policy = value;

        internal Element Find(int number) => list.Cast<Element>().FirstOrDefault(c => c.Number == number);

        internal void Add(Element child) => list.Add(child);

        internal override void Apply(GlowElement e)
        {
            base.Apply(e);
            IsOnline = e.Field(3)?.Bool() ?? IsOnline;
        }
    }

    internal sealed class ParameterElement : Element, IParameter
    {
        private object value;

        internal ParameterElement(NodeElement parent, int number) : base(parent, number) { }

        public object Value
        {
            get => value;
            set
            {
                this.value = Coerce(value);
                Core?.ValueSet(this);
            }
        }

        internal object WireValue => value;
        public ParameterType Type { get; private set; } = ParameterType.Integer;
        public ParameterAccess Access { get; private set; } = ParameterAccess.Read;
        public object Minimum { get; private set; }
        public object Maximum { get; private set; }
        public object DefaultValue { get; private set; }
        public string Format { get; private set; }
        public int? Factor { get; private set; }
        public string Formula { get; private set; }
        public IReadOnlyList<KeyValuePair<string, int>> EnumMap { get; private set; }
        public IReadOnlyList<string> SchemaIdentifiers { get; private set; }
        private bool typeKnown;

        internal override void Apply(GlowElement e)
        {
            base.Apply(e);
            var v = e.Field(2);
            if (e.Field(13) != null) { Type = (ParameterType)e.Field(13).Int(); typeKnown = true; }
            else if (!typeKnown && v != null)
            {
                Type = v.Tag == 9 ? ParameterType.Real : v.Tag == 12 ? ParameterType.String : v.Tag == 1 ? ParameterType.Boolean
                    : v.Tag == 4 ? ParameterType.Octets : e.Field(7) != null || e.Field(15) != null ? ParameterType.Enum : ParameterType.Integer;
            }
            if (e.Field(5) != null) Access = (ParameterAccess)e.Field(5).Int();
            if (e.Field(9) != null) IsOnline = e.Field(9).Bool();
            if (e.Field(6) != null) Format = e.Field(6).Str();
            if (e.Field(8) != null) Factor = (int)e.Field(8).Int();
            if (e.Field(10) != null) Formula = e.Field(10).Str();
            if (e.Field(17) != null) SchemaIdentifiers = Lines(e.Field(17));
            if (e.Field(7) != null) EnumMap = Lines(e.Field(7)).Select((k, i) => new KeyValuePair<string, int>(k, i)).ToList();
            if (e.Field(15) != null)
                EnumMap = e.Field(15).Items.Select(w => w.Items.FirstOrDefault()).Where(p => p != null)
                    .Select(p => new KeyValuePair<string, int>(p.Field(0)?.Str(), (int)(p.Field(1)?.Int() ?? 0))).ToList();
            if (e.Field(3) != null) Minimum = Coerce(e.Field(3).Value());
            if (e.Field(4) != null) Maximum = Coerce(e.Field(4).Value());
            if (e.Field(12) != null) DefaultValue = Coerce(e.Field(12).Value());
            if (v != null) value = Coerce(v.Value());
        }

        private object Coerce(object v)
        {
            if (v == null) return null;
            switch (Type)
            {
                case ParameterType.Integer: case ParameterType.Enum: return Convert.ToInt64(v);
                case ParameterType.Real: return Convert.ToDouble(v);
                case ParameterType.Boolean: return Convert.ToBoolean(v);
                case ParameterType.String: return Convert.ToString(v);
                default: return v;
            }
        }
    }

    internal sealed class MatrixElement : Element, IMatrix
    {
        private readonly Dictionary<int, IReadOnlyList<int>> connections = new Dictionary<int, IReadOnlyList<int>>();
        private List<int> targets, sources;
        private int targetCount, sourceCount;

        internal MatrixElement(NodeElement parent, int number) : base(parent, number) { }

        public IReadOnlyList<int> Targets => targets ?? Enumerable.Range(0, targetCount).ToList();
        public IReadOnlyList<int> Sources => sources ?? Enumerable.Range(0, sourceCount).ToList();
        public IReadOnlyDictionary<int, IReadOnlyList<int>> Connections => connections;
        public IReadOnlyList<KeyValuePair<string, string>> Labels { get; private set; } = new KeyValuePair<string, string>[0];
        public IReadOnlyList<int> ParametersLocation { get; private set; }
        public int? MaximumTotalConnects { get; private set; }
        public int? MaximumConnectsPerTarget { get; private set; }
        public int? GainParameterNumber { get; private set; }

        internal override void Apply(GlowElement e)
        {
            base.Apply(e);
            if (e.Field(4) != null) targetCount = (int)e.Field(4).Int();
            if (e.Field(5) != null) sourceCount = (int)e.Field(5).Int();
            if (e.Field(6) != null) MaximumTotalConnects = (int)e.Field(6).Int();
            if (e.Field(7) != null) MaximumConnectsPerTarget = (int)e.Field(7).Int();
            if (e.Field(8) != null) ParametersLocation = e.Field(8).Tag == 13 ? e.Field(8).Oid() : new[] { (int)e.Field(8).Int() };
            if (e.Field(9) != null) GainParameterNumber = (int)e.Field(9).Int();
            if (e.Field(10) != null)
                Labels = e.Field(10).Items.Select(w => w.Items.FirstOrDefault()).Where(l => l != null)
                    .Select(l => new KeyValuePair<string, string>(string.Join(".", l.Field(0)?.Oid() ?? new int[0]), l.Field(1)?.Str())).ToList();
            if (e.Targets != null) targets = Signals(e.Targets);
            if (e.Sources != null) sources = Signals(e.Sources);
            // A Connection's operation [2] and disposition [3] from the Glow DTD are not read, so
            // each entry replaces the target's whole source list and an empty one removes the
            // target, even for a connect or disconnect operation.
            foreach (var c in e.Connections?.Items.Select(w => w.Items.FirstOrDefault()).Where(c => c != null) ?? new Ber[0])
            {
                int target = (int)(c.Field(0)?.Int() ?? 0);
                var src = c.Field(1)?.Oid() ?? new int[0];
                if (src.Length == 0) connections.Remove(target);
                else connections[target] = src;
            }
        }

        // SEQUENCE OF [0] Target/Source, each { number [0] Integer32 }
        private static List<int> Signals(Ber b) =>
            b.Items.Select(w => w.Items.FirstOrDefault()?.Field(0)).Where(n => n != null).Select(n => (int)n.Int()).ToList();
    }

    internal sealed class FunctionElement : Element, IFunction
    {
        internal FunctionElement(NodeElement parent, int number) : base(parent, number) { }

        public IReadOnlyList<KeyValuePair<string, ParameterType>> Arguments { get; private set; } = new KeyValuePair<string, ParameterType>[0];
        public IReadOnlyList<KeyValuePair<string, ParameterType>> Result { get; private set; } = new KeyValuePair<string, ParameterType>[0];

        internal override void Apply(GlowElement e)
        {
            base.Apply(e);
            if (e.Field(2) != null) Arguments = Tuple(e.Field(2));
            if (e.Field(3) != null) Result = Tuple(e.Field(3));
        }

        // SEQUENCE OF [0] TupleItemDescription { type [0], name [1] }
        private static List<KeyValuePair<string, ParameterType>> Tuple(Ber b) =>
            b.Items.Select(w => w.Items.FirstOrDefault()).Where(t => t != null)
                .Select(t => new KeyValuePair<string, ParameterType>(t.Field(1)?.Str(), (ParameterType)(t.Field(0)?.Int() ?? 0))).ToList();
    }
}
