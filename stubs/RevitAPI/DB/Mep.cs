// Stand-in for Autodesk.Revit.DB.MEPCurve, MEPModel, ConnectorManager, Connector and ConnectorSet
// (Revit API), with Pipe (DB.Plumbing), Duct (DB.Mechanical) and CableTray (DB.Electrical). A run is
// a straight location line with a round or rectangular section and a connector at each end; a
// fitting or equipment has the connectors its model-file node lists. Links between connectors are
// kept by the document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>The indexes of the connectors of a fitting or equipment.</summary>
        internal List<int> connectorIndexes = new List<int>();

        /// <summary>Reads Connector nodes: their indexes (instances) and their links ("connectedTo":
        /// element:index pairs).</summary>
        internal void ReadConnectors(XElement node)
        {
            connectorIndexes = new List<int>();
            foreach (var c in node.Elements("Connector"))
            {
                int index = (int?)c.Attribute("index") ?? connectorIndexes.Count;
                connectorIndexes.Add(index);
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
            var indexes = connectorIndexes.ToList();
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
                var links = live.Where(k => (k.Item1 == id && k.Item2 == index) || (k.Item3 == id && k.Item4 == index))
                    .Select(k => k.Item1 == id && k.Item2 == index ? $"{k.Item3}:{k.Item4}" : $"{k.Item1}:{k.Item2}").ToList();
                if (links.Count > 0) c.Add(new XAttribute("connectedTo", string.Join(",", links)));
                node.Add(c);
            }
        }
    }

    public class Connector
    {
        internal Connector(Element owner, int index)
        {
            Owner = owner;
            Id = index;
        }

        internal static (int, int, int, int) Key(int a, int ai, int b, int bi) =>
            a < b || (a == b && ai <= bi) ? (a, ai, b, bi) : (b, bi, a, ai);

        public Element Owner { get; }

        public int Id { get; }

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

        public override bool Equals(object obj) => obj is Connector c && c.Owner.Id == Owner.Id && c.Id == Id;

        public override int GetHashCode() => Owner.Id.IntegerValue * 31 + Id;
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();

        public bool Insert(Connector item)
        {
            if (items.Contains(item)) return false;
            items.Add(item);
            return true;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ConnectorManager
    {
        private readonly List<Connector> connectors;

        internal ConnectorManager(List<Connector> connectors) { this.connectors = connectors; }

        internal static ConnectorManager Of(Element element) =>
            (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;

        public ConnectorSet Connectors
        {
            get
            {
                var set = new ConnectorSet();
                foreach (var c in connectors) set.Insert(c);
                return set;
            }
        }

        public Connector Lookup(int index) => connectors.FirstOrDefault(c => c.Id == index);
    }

    /// <summary>The MEP side of a family instance: its connectors.</summary>
    public class MEPModel
    {
        internal MEPModel(FamilyInstance owner)
        {
            if (owner.connectorIndexes.Count > 0)
                ConnectorManager = new ConnectorManager(owner.connectorIndexes.Select(i => new Connector(owner, i)).ToList());
        }

        /// <summary>Null for an instance without connectors.</summary>
        public ConnectorManager ConnectorManager { get; }
    }

    public partial class FamilyInstance
    {
        public MEPModel MEPModel => new MEPModel(this);
    }

    /// <summary>A straight run (pipe, duct, cable tray) along its location line, with a
    /// connector at each end (0 at the start, 1 at the end).</summary>
    public abstract class MEPCurve : Element
    {
        /// <summary>The round size of the run (its diameter parameter), or 0.</summary>
        internal virtual double RoundSize => Size(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, 0);

        public double Width => Size(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 0);

        public double Height => Size(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 0);

        public ConnectorManager ConnectorManager =>
            location is LocationCurve ? new ConnectorManager(new List<Connector> { new Connector(this, 0), new Connector(this, 1) }) : null;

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
    /// <summary>A cable tray: rectangular (width, height). (The add-in imports this namespace.)</summary>
    public class CableTray : MEPCurve
    {
    }
}
