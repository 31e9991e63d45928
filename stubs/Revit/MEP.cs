// Stand-in for Revit 2015's API: MEP parts of Autodesk.Revit.DB (connectors, MEP curves and models) and the
// Plumbing and Mechanical namespaces. Hosts build pipe networks with Pipe.Create and ConnectorManager.AddConnector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public class Connector
    {
        internal readonly List<Connector> Refs = new List<Connector>();
        private PipeSystemType _systemType;

        internal Connector(Element owner, XYZ origin, ConnectorType type, PipeSystemType systemType, FlowDirectionType direction)
        { Owner = owner; Origin = origin; ConnectorType = type; _systemType = systemType; Direction = direction; }

        public Element Owner { get; }
        public XYZ Origin { get; internal set; }
        public ConnectorType ConnectorType { get; }
        public FlowDirectionType Direction { get; }
        /// <summary>The stand-in only makes pipe connectors.</summary>
        public Domain Domain => Domain.DomainPiping;
        /// <summary>A pipe's connectors take the classification of the pipe's system type.</summary>
        public PipeSystemType PipeSystemType => ((Owner as Pipe)?.SystemType ?? null)?.SystemClassification ?? _systemType;
        public bool IsConnected => Refs.Count > 0;
        public ConnectorSet AllRefs => new ConnectorSet(Refs);
        public bool IsConnectedTo(Connector other) => Refs.Contains(other);
        public void ConnectTo(Connector other)
        {
            if (other == this || Refs.Contains(other)) throw new InvalidOperationException("The connectors cannot be connected.");
            Refs.Add(other); other.Refs.Add(this);
        }
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> _items;
        internal ConnectorSet(IEnumerable<Connector> items) { _items = items.ToList(); }
        public int Size => _items.Count;
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(_items);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class ConnectorSetIterator : IEnumerator
    {
        private readonly List<Connector> _items;
        private int _at = -1;
        internal ConnectorSetIterator(List<Connector> items) { _items = items; }
        public bool MoveNext() => ++_at < _items.Count;
        public void Reset() { _at = -1; }
        public object Current => _items[_at];
    }

    public class ConnectorManager
    {
        internal readonly List<Connector> Items = new List<Connector>();
        private readonly Element _owner;
        internal ConnectorManager(Element owner) { _owner = owner; }
        public ConnectorSet Connectors => new ConnectorSet(Items);
        public ConnectorSet UnusedConnectors => new ConnectorSet(Items.Where(c => !c.IsConnected));

        /// <summary>Adds a connector to a family's MEP model (host side; Revit takes them from the family).</summary>
        public Connector AddConnector(XYZ origin, ConnectorType type, PipeSystemType systemType, FlowDirectionType direction)
        {
            var c = new Connector(_owner, origin, type, systemType, direction);
            Items.Add(c);
            return c;
        }
    }

    public class MEPModel
    {
        /// <summary>The MEP model of a family instance (host side).</summary>
        public MEPModel(FamilyInstance owner) { ConnectorManager = new ConnectorManager(owner); }
        public ConnectorManager ConnectorManager { get; }
    }

    public class MEPCurve : Element
    {
        internal MEPCurve() { ConnectorManager = new ConnectorManager(this); }
        public ConnectorManager ConnectorManager { get; }
        public double Diameter
        {
            get { return get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM)?.AsDouble() ?? 0; }
            set { get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM)?.Set(value); }
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType { UndefinedSystemType, DomesticHotWater, DomesticColdWater, Sanitary, Vent, Storm, OtherPipe }

    public class PipingSystemType : ElementType
    {
        /// <summary>A piping system type (host side).</summary>
        public PipingSystemType(string name, PipeSystemType classification) { Name = name; SystemClassification = classification; }
        public PipeSystemType SystemClassification { get; }
    }

    public class Pipe : MEPCurve
    {
        private Pipe() { Category = Category.Of(BuiltInCategory.OST_PipeCurves); }
        public PipingSystemType SystemType => Document?.GetElement(get_Parameter(BuiltInParameter.RBS_SYSTEM_TYPE_PARAM).AsElementId()) as PipingSystemType;

        /// <summary>
        /// The pipe type id is never used by this stub, while Revit gives the new pipe that pipe
        /// type.
        /// </summary>
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var pipe = new Pipe { LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) };
            pipe.AddParameter(new InternalDefinition("System Type", ParameterType.Invalid), StorageType.ElementId, BuiltInParameter.RBS_SYSTEM_TYPE_PARAM).Value = systemTypeId;
            // The inside diameter starts at zero here, whereas in Revit a new pipe takes its size
            // from its pipe type.
            pipe.AddParameter(new InternalDefinition("Inside Diameter", ParameterType.PipeSize), StorageType.Double, BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).Value = 0.0;
            var length = pipe.AddParameter(new InternalDefinition("Length", ParameterType.Length), StorageType.Double, BuiltInParameter.CURVE_ELEM_LENGTH);
            length.IsReadOnly = true;
            length.Getter = () => { var c = ((LocationCurve)pipe.Location).Curve; return c.GetEndPoint(0).DistanceTo(c.GetEndPoint(1)); };
            pipe.ConnectorManager.AddConnector(startPoint, ConnectorType.End, PipeSystemType.UndefinedSystemType, FlowDirectionType.Bidirectional);
            pipe.ConnectorManager.AddConnector(endPoint, ConnectorType.End, PipeSystemType.UndefinedSystemType, FlowDirectionType.Bidirectional);
            return document.Add(pipe);
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalFitting : MEPModel
    {
        /// <summary>The fitting part of a family instance (host side).</summary>
        public MechanicalFitting(FamilyInstance owner, PartType partType) : base(owner) { PartType = partType; }
        public PartType PartType { get; }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>Revit's energy model kinds; here so that the add-in's using of this namespace resolves.</summary>
    public enum EnergyModelType { SpatialElement, BuildingElement }
}
