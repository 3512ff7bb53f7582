// Stand-in for Autodesk.Revit.DB.MEPCurve, MEPModel, MechanicalFitting, ConnectorManager,
// Connector, ConnectorSet and their enums (Revit API), with Pipe (DB.Plumbing), Duct
// (DB.Mechanical), CableTray and Conduit (DB.Electrical). A run is a straight location line with a
// round or rectangular section and a connector at each end; a fitting or equipment has the
// connectors its model-file node lists. Links between connectors are kept by the document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Physical = 19,
        Logical = 64,
        Reference = 128
    }

    public enum Domain
    {
        DomainUndefined = 0,
        DomainHvac = 1,
        DomainElectrical = 2,
        DomainPiping = 3,
        DomainCableTrayConduit = 4
    }

    public enum ConnectorProfileType
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2
    }

    /// <summary>A connector of a fitting or equipment as its model-file node gives it, in the
    /// instance's own coordinates.</summary>
    internal class ConnectorDef
    {
        public int Index;
        public XYZ Origin;
        public XYZ Direction;
        public ConnectorProfileType Shape;
        public double Radius, Width, Height;
        public Domain Domain;
    }

    public partial class Element
    {
        internal List<ConnectorDef> connectorDefs = new List<ConnectorDef>();

        /// <summary>Reads Connector nodes: their place (instances) and their links ("connectedTo":
        /// element:index pairs).</summary>
        internal void ReadConnectors(XElement node)
        {
            connectorDefs = new List<ConnectorDef>();
            foreach (var c in node.Elements("Connector"))
            {
                int index = (int?)c.Attribute("index") ?? connectorDefs.Count;
                if (c.Attribute("origin") != null)
                    connectorDefs.Add(new ConnectorDef
                    {
                        Index = index,
                        Origin = ModelFile.XYZAttr(c, "origin"),
                        Direction = ModelFile.XYZAttr(c, "direction", XYZ.BasisX).Normalize(),
                        Shape = (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), (string)c.Attribute("shape") ?? "Round"),
                        Radius = ModelFile.Attr(c, "radius", 0),
                        Width = ModelFile.Attr(c, "width", 0),
                        Height = ModelFile.Attr(c, "height", 0),
                        Domain = (Domain)Enum.Parse(typeof(Domain), (string)c.Attribute("domain") ?? "DomainPiping")
                    });
                if (Document == null || !Document.loading) continue;
                foreach (var link in ((string)c.Attribute("connectedTo") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = link.Split(':');
                    Document.connections.Add(Connector.Key(Id.IntegerValue, index, int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture)));
                }
            }
        }

        internal void WriteConnectors(XElement node)
        {
            var indexes = connectorDefs.Select(d => d.Index).ToList();
            int id = Id.IntegerValue;
            var live = Document.connections.Where(k => Document.elements.ContainsKey(k.Item1) && Document.elements.ContainsKey(k.Item3)).ToList();
            foreach (var k in live)
            {
                if (k.Item1 == id && !indexes.Contains(k.Item2)) indexes.Add(k.Item2);
                if (k.Item3 == id && !indexes.Contains(k.Item4)) indexes.Add(k.Item4);
            }
            foreach (int index in indexes.OrderBy(i => i))
            {
                var c = new XElement("Connector", new XAttribute("index", index));
                var def = connectorDefs.FirstOrDefault(d => d.Index == index);
                if (def != null)
                {
                    c.Add(new XAttribute("origin", ModelFile.F(def.Origin)), new XAttribute("direction", ModelFile.F(def.Direction)), new XAttribute("shape", def.Shape.ToString()), new XAttribute("domain", def.Domain.ToString()));
                    if (def.Radius > 0) c.Add(new XAttribute("radius", ModelFile.F(def.Radius)));
                    if (def.Width > 0) c.Add(new XAttribute("width", ModelFile.F(def.Width)));
                    if (def.Height > 0) c.Add(new XAttribute("height", ModelFile.F(def.Height)));
                }
                var links = live.Where(k => (k.Item1 == id && k.Item2 == index) || (k.Item3 == id && k.Item4 == index))
                    .Select(k => k.Item1 == id && k.Item2 == index ? $"{k.Item3}:{k.Item4}" : $"{k.Item1}:{k.Item2}").ToList();
                if (links.Count > 0) c.Add(new XAttribute("connectedTo", string.Join(",", links)));
                node.Add(c);
            }
        }
    }

    public class Connector
    {
        private readonly Func<Connector, XYZ> origin;
        private readonly Func<Connector, XYZ> direction;

        internal Connector(Element owner, int index, Func<Connector, XYZ> origin, Func<Connector, XYZ> direction)
        {
            Owner = owner;
            Id = index;
            this.origin = origin;
            this.direction = direction;
        }

        internal static (int, int, int, int) Key(int a, int ai, int b, int bi) =>
            a < b || (a == b && ai <= bi) ? (a, ai, b, bi) : (b, bi, a, ai);

        public Element Owner { get; }

        public int Id { get; }

        public ConnectorManager ConnectorManager => (Owner as MEPCurve)?.ConnectorManager ?? (Owner as FamilyInstance)?.MEPModel?.ConnectorManager;

        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;

        public Domain Domain { get; internal set; }

        public ConnectorProfileType Shape { get; internal set; }

        public double Radius { get; internal set; }

        public double Width { get; internal set; }

        public double Height { get; internal set; }

        public XYZ Origin => origin(this);

        /// <summary>At the origin; BasisZ points out of the element.</summary>
        public Transform CoordinateSystem
        {
            get
            {
                XYZ z = direction(this);
                var plane = Plane.CreateByNormalAndOrigin(z, Origin);
                return new Transform(Origin, plane.XVec, plane.YVec, z);
            }
        }

        public bool IsValidObject => Owner.IsValidObject;

        private IEnumerable<(int, int)> Links()
        {
            int id = Owner.Id.IntegerValue;
            foreach (var k in Owner.Document.connections)
            {
                if (k.Item1 == id && k.Item2 == Id) yield return (k.Item3, k.Item4);
                else if (k.Item3 == id && k.Item4 == Id) yield return (k.Item1, k.Item2);
            }
        }

        /// <summary>The connectors of other elements linked to this one.</summary>
        public ConnectorSet AllRefs
        {
            get
            {
                var set = new ConnectorSet();
                foreach (var (other, index) in Links())
                {
                    var c = ConnectorManager.Of(Owner.Document.GetElement(new ElementId(other)))?.Lookup(index);
                    if (c != null) set.Insert(c);
                }
                return set;
            }
        }

        public bool IsConnected => !AllRefs.IsEmpty;

        public bool IsConnectedTo(Connector other) => Links().Contains((other.Owner.Id.IntegerValue, other.Id));

        public void ConnectTo(Connector other)
        {
            if (IsConnectedTo(other)) throw new InvalidOperationException("The connectors are already connected.");
            var doc = Owner.Document;
            doc.ChangeRelation(doc.connections, Key(Owner.Id.IntegerValue, Id, other.Owner.Id.IntegerValue, other.Id), true, Owner, other.Owner);
        }

        public void DisconnectFrom(Connector other)
        {
            if (!IsConnectedTo(other)) throw new InvalidOperationException("The connectors are not connected.");
            var doc = Owner.Document;
            doc.ChangeRelation(doc.connections, Key(Owner.Id.IntegerValue, Id, other.Owner.Id.IntegerValue, other.Id), false, Owner, other.Owner);
        }

        public override bool Equals(object obj) => obj is Connector c && c.Owner.Id == Owner.Id && c.Id == Id;

        public override int GetHashCode() => Owner.Id.IntegerValue * 31 + Id;
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        public bool Contains(Connector item) => items.Contains(item);

        public bool Insert(Connector item)
        {
            if (items.Contains(item)) return false;
            items.Add(item);
            return true;
        }

        public int Erase(Connector item) => items.Remove(item) ? 1 : 0;

        public void Clear() => items.Clear();

        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(items);

        public ConnectorSetIterator ReverseIterator() => new ConnectorSetIterator(items.AsEnumerable().Reverse().ToList());

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ConnectorSetIterator : IEnumerator
    {
        private readonly List<Connector> items;
        private int position = -1;

        internal ConnectorSetIterator(List<Connector> items) { this.items = items; }

        public object Current => items[position];

        public bool MoveNext() => ++position < items.Count;

        public void Reset() => position = -1;
    }

    public class ConnectorManager
    {
        private readonly List<Connector> connectors;

        internal ConnectorManager(Element owner, List<Connector> connectors)
        {
            Owner = owner;
            this.connectors = connectors;
        }

        internal static ConnectorManager Of(Element element) =>
            (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;

        public Element Owner { get; }

        public ConnectorSet Connectors
        {
            get
            {
                var set = new ConnectorSet();
                foreach (var c in connectors) set.Insert(c);
                return set;
            }
        }

        public ConnectorSet UnusedConnectors
        {
            get
            {
                var set = new ConnectorSet();
                foreach (var c in connectors.Where(c => !c.IsConnected)) set.Insert(c);
                return set;
            }
        }

        public Connector Lookup(int index) => connectors.FirstOrDefault(c => c.Id == index);
    }

    /// <summary>The MEP side of a family instance: its connectors.</summary>
    public abstract class MEPModel
    {
        internal MEPModel(FamilyInstance owner)
        {
            var defs = owner.connectorDefs;
            if (defs.Count == 0) return;
            ConnectorManager = new ConnectorManager(owner, defs.Select(d => new Connector(owner, d.Index,
                c => owner.GetTotalTransform().OfPoint(d.Origin),
                c => owner.GetTotalTransform().OfVector(d.Direction).Normalize())
            {
                Domain = d.Domain,
                Shape = d.Shape,
                Radius = d.Radius,
                Width = d.Width,
                Height = d.Height
            }).ToList());
        }

        /// <summary>Null for an instance without connectors.</summary>
        public ConnectorManager ConnectorManager { get; }

        public ConnectorSet ConnectorSet => ConnectorManager?.Connectors ?? new ConnectorSet();
    }

    /// <summary>The MEP side of a pipe, duct, cable tray or conduit fitting.</summary>
    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(FamilyInstance owner) : base(owner) { }
    }

    internal class InstanceMEPModel : MEPModel
    {
        internal InstanceMEPModel(FamilyInstance owner) : base(owner) { }
    }

    public partial class FamilyInstance
    {
        private static readonly BuiltInCategory[] Fittings =
        {
            BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_ConduitFitting
        };

        /// <summary>The instance's MEP side (a fitting's for fitting categories).</summary>
        public MEPModel MEPModel =>
            Category != null && Fittings.Contains(Category.BuiltInCategory) ? new MechanicalFitting(this) : (MEPModel)new InstanceMEPModel(this);
    }

    /// <summary>A straight run (pipe, duct, cable tray, conduit) along its location line, with a
    /// connector at each end (0 at the start, 1 at the end).</summary>
    public abstract class MEPCurve : Element
    {
        /// <summary>The round size of the run (its diameter parameter), or 0.</summary>
        internal virtual double RoundSize => Size(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, 0);

        internal virtual Domain Domain => Domain.DomainHvac;

        public double Diameter => RoundSize;

        public double Width => Size(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 0);

        public double Height => Size(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 0);

        public Level ReferenceLevel => Document?.GetElement(levelId) as Level;

        public ConnectorManager ConnectorManager
        {
            get
            {
                if (!(location is LocationCurve)) return null;
                bool round = RoundSize > 0;
                var list = new List<Connector>();
                for (int end = 0; end < 2; end++)
                {
                    int e = end;
                    list.Add(new Connector(this, e,
                        c => ((LocationCurve)location).curve.GetEndPoint(e),
                        c =>
                        {
                            var curve = ((LocationCurve)location).curve;
                            XYZ t = curve.ComputeDerivatives(e, true).BasisX.Normalize();
                            return e == 0 ? t.Negate() : t;
                        })
                    {
                        Domain = Domain,
                        Shape = round ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular,
                        Radius = RoundSize / 2,
                        Width = round ? 0 : Width,
                        Height = round ? 0 : Height
                    });
                }
                return new ConnectorManager(this, list);
            }
        }

        /// <summary>A cylinder of the round size, else a box of the width (level) by the height.</summary>
        internal override List<Solid> BuildSolids()
        {
            var given = ExplicitSolids();
            if (given != null) return given;
            if (!((location as LocationCurve)?.curve is Line line)) return new List<Solid>();
            XYZ start = line.GetEndPoint(0), dir = line.Direction;
            if (RoundSize > 0)
            {
                var plane = Plane.CreateByNormalAndOrigin(dir, start);
                var loop = new List<ProfileCurve>
                {
                    new ProfileCurve(Arc.Create(plane, RoundSize / 2, 0, Math.PI)),
                    new ProfileCurve(Arc.Create(plane, RoundSize / 2, Math.PI, 2 * Math.PI))
                };
                return new List<Solid> { SolidBuilder.Extrude(new List<List<ProfileCurve>> { loop }, dir, line.Length) };
            }
            double w = Width, h = Height;
            if (w <= 0 || h <= 0) return new List<Solid>();
            XYZ side = XYZ.BasisZ.CrossProduct(dir);
            side = side.IsZeroLength() ? XYZ.BasisY : side.Normalize();
            var frame = new Transform(start, dir, side, dir.CrossProduct(side));
            return new List<Solid> { SolidBuilder.Box(frame, new XYZ(0, -w / 2, -h / 2), new XYZ(line.Length, w / 2, h / 2)) };
        }

        internal override void ReadData(XElement node) => ReadConnectors(node);

        internal override void WriteData(XElement node) => WriteConnectors(node);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    /// <summary>A pipe: round, its diameter from RBS_PIPE_DIAMETER_PARAM.</summary>
    public class Pipe : MEPCurve
    {
        internal override double RoundSize => Size(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, 0);

        internal override Domain Domain => Domain.DomainPiping;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    /// <summary>A duct: round (RBS_CURVE_DIAMETER_PARAM) or rectangular (width, height).</summary>
    public class Duct : MEPCurve
    {
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public abstract class CableTrayConduitBase : MEPCurve
    {
        internal override Domain Domain => Domain.DomainCableTrayConduit;
    }

    /// <summary>A cable tray: rectangular (width, height).</summary>
    public class CableTray : CableTrayConduitBase
    {
    }

    /// <summary>A conduit: round (RBS_CURVE_DIAMETER_PARAM).</summary>
    public class Conduit : CableTrayConduitBase
    {
    }
}
