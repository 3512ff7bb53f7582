// Stand-in for Autodesk.Revit.DB.Wall, WallType, WallKind, CurtainGrid, FaceWall and WallSweep
// (Revit API). A basic wall is its location line (or arc) swept up from its base to its top and
// across its type's width, with the holes of its doors, windows and openings cut through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum WallKind
    {
        Basic = 0,
        Curtain = 1,
        Stacked = 2
    }

    public class WallType : HostObjAttributes
    {
        public WallKind Kind { get; internal set; } = WallKind.Basic;

        /// <summary>The layers' total width, else the WALL_ATTR_WIDTH_PARAM of the type.</summary>
        public double Width => LayerWidth(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);

        internal override void ReadData(XElement node)
        {
            base.ReadData(node);
            Kind = (WallKind)Enum.Parse(typeof(WallKind), (string)node.Attribute("kind") ?? "Basic");
        }

        internal override void WriteData(XElement node)
        {
            node.Add(new XAttribute("kind", Kind.ToString()));
            base.WriteData(node);
        }
    }

    public class Wall : HostObject
    {
        internal bool[] joinAllowed = { true, true };
        private List<ElementId> members = new List<ElementId>();

        public WallType WallType
        {
            get => Document?.GetElement(GetTypeId()) as WallType;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                ChangeTypeId(value.Id);
            }
        }

        public double Width => WallType?.Width ?? 0;

        /// <summary>The direction the exterior faces: the left of the location curve's run at its
        /// middle.</summary>
        public XYZ Orientation
        {
            get
            {
                var curve = (location as LocationCurve)?.curve;
                if (curve == null) return XYZ.BasisY;
                return OrientationAt((curve.p0 + curve.p1) / 2, curve);
            }
        }

        private XYZ OrientationAt(double t, Curve curve)
        {
            XYZ d = curve.D1(t);
            return XYZ.BasisZ.CrossProduct(new XYZ(d.X, d.Y, 0)).Normalize();
        }

        public CurtainGrid CurtainGrid => WallType?.Kind == WallKind.Curtain ? new CurtainGrid(this) : null;

        public IList<ElementId> GetStackedWallMemberIds() => members.Where(id => Document.GetElement(id) != null).ToList();

        internal void SetJoinAllowed(int end, bool allowed)
        {
            WallUtils.CheckEnd(end);
            bool old = joinAllowed[end];
            if (old == allowed) return;
            Document?.Change(this, () => joinAllowed[end] = old, "JoinAtEnd");
            joinAllowed[end] = allowed;
        }

        /// <summary>The base: the level's elevation (else the curve's height) plus the base offset.</summary>
        internal double BaseElevation
        {
            get
            {
                var curve = (location as LocationCurve)?.curve;
                double z = levelId != ElementId.InvalidElementId ? LevelElevation(levelId) : curve?.GetEndPoint(0).Z ?? 0;
                return z + Size(BuiltInParameter.WALL_BASE_OFFSET, 0);
            }
        }

        /// <summary>The top: the top level (WALL_HEIGHT_TYPE) plus the top offset, else the base
        /// plus the unconnected height (WALL_USER_HEIGHT_PARAM).</summary>
        internal double TopElevation
        {
            get
            {
                var top = IdParam(BuiltInParameter.WALL_HEIGHT_TYPE);
                if (top != ElementId.InvalidElementId && Document.GetElement(top) is Level)
                    return LevelElevation(top) + Size(BuiltInParameter.WALL_TOP_OFFSET, 0);
                return BaseElevation + Size(BuiltInParameter.WALL_USER_HEIGHT_PARAM, 0);
            }
        }

        internal override List<Solid> BuildSolids()
        {
            var given = ExplicitSolids();
            if (given != null) return given;
            var curve = (location as LocationCurve)?.curve;
            double width = Width, z0 = BaseElevation, z1 = TopElevation;
            if (curve == null || WallType?.Kind != WallKind.Basic || width <= 0 || z1 - z0 <= 0) return new List<Solid>();
            if (curve is Arc arc) return new List<Solid> { ArcWall(arc, width, z0, z1) };
            if (!(curve is Line line)) return new List<Solid>();
            return new List<Solid> { LineWall(line, width, z0, z1) };
        }

        /// <summary>The wall's elevation (along the line, up from the base) less the holes of its
        /// inserts, swept across the width. A hole on the base or the top makes a notch.</summary>
        private Solid LineWall(Line line, double width, double z0, double z1)
        {
            XYZ start = line.GetEndPoint(0), end = line.GetEndPoint(1);
            XYZ dir = new XYZ(end.X - start.X, end.Y - start.Y, 0);
            double length = dir.GetLength();
            dir = dir / length;
            double height = z1 - z0;
            XYZ side = XYZ.BasisZ.CrossProduct(dir);
            XYZ origin = new XYZ(start.X, start.Y, z0) + side * (width / 2);
            XYZ P(double u, double v) => origin + dir * u + XYZ.BasisZ * v;
            const double eps = 1e-6;

            var holes = new List<(double u0, double u1, double v0, double v1, ElementId id)>();
            foreach (var id in FindInserts(true, false, false, false))
            {
                var insert = Document.GetElement(id);
                if (!WallHole(insert, start, dir, out double a0, out double a1, out double b0, out double b1)) continue;
                a0 = Math.Max(a0, eps); a1 = Math.Min(a1, length - eps);
                b0 = Math.Max(b0 - z0, 0); b1 = Math.Min(b1 - z0, height);
                if (a1 - a0 > eps && b1 - b0 > eps) holes.Add((a0, a1, b0, b1, id));
            }

            // Outline: along the base (with notches of holes on it), up the end, back along the top.
            var outer = new List<(XYZ, ElementId)> { (P(0, 0), null) };
            foreach (var h in holes.Where(h => h.v0 <= eps && h.v1 < height - eps).OrderBy(h => h.u0))
            {
                outer.Add((P(h.u0, 0), h.id)); outer.Add((P(h.u0, h.v1), h.id)); outer.Add((P(h.u1, h.v1), h.id)); outer.Add((P(h.u1, 0), null));
            }
            outer.Add((P(length, 0), null));
            outer.Add((P(length, height), null));
            foreach (var h in holes.Where(h => h.v1 >= height - eps && h.v0 > eps).OrderByDescending(h => h.u1))
            {
                outer.Add((P(h.u1, height), h.id)); outer.Add((P(h.u1, h.v0), h.id)); outer.Add((P(h.u0, h.v0), h.id)); outer.Add((P(h.u0, height), null));
            }
            outer.Add((P(0, height), null));
            var loops = new List<List<ProfileCurve>> { Tagged(outer) };
            foreach (var h in holes.Where(h => h.v0 > eps && h.v1 < height - eps))
                loops.Add(SolidBuilder.PolyLoop(new[] { P(h.u0, h.v0), P(h.u0, h.v1), P(h.u1, h.v1), P(h.u1, h.v0) }, h.id));
            var solid = SolidBuilder.Extrude(loops, side.Negate(), width);
            // Ends joined to other walls are cut along the join (moved along the wall).
            var ends = new[] { EndCut(start, dir, side, 0), EndCut(end, dir.Negate(), side, 1) };
            if (ends[0] == null && ends[1] == null) return solid;
            return SolidBuilder.MapPoints(solid, p =>
            {
                double u = (p - origin).DotProduct(dir), v = (p - start).DotProduct(side);
                if (Math.Abs(u) < 1e-6 && ends[0] != null) return p + dir * ends[0](v);
                if (Math.Abs(u - length) < 1e-6 && ends[1] != null) return p - dir * ends[1](v);
                return p;
            });
        }

        /// <summary>How far (into the wall, along a) the end at e moves at the offset v along side
        /// (across the wall), when it is joined to another straight basic wall: at a corner (the other wall ends
        /// there too) the end is mitred; at a tee (e lies along the other wall) it stops at the
        /// other wall's face. Null when the end is free or its join is disallowed.</summary>
        private Func<double, double> EndCut(XYZ e, XYZ a, XYZ side, int endIndex)
        {
            if (!joinAllowed[endIndex]) return null;
            double Cross(XYZ p, XYZ q) => p.X * q.Y - p.Y * q.X;
            foreach (var other in Document.elements.Values.OfType<Wall>())
            {
                if (other == this || other.WallType?.Kind != WallKind.Basic || !((other.location as LocationCurve)?.curve is Line ol)) continue;
                if (other.TopElevation <= BaseElevation || other.BaseElevation >= TopElevation) continue;
                XYZ o0 = Flat(ol.GetEndPoint(0)), o1 = Flat(ol.GetEndPoint(1)), ef = Flat(e);
                XYZ od = (o1 - o0).Normalize();
                for (int k = 0; k < 2; k++)
                {
                    XYZ oe = k == 0 ? o0 : o1;
                    if (oe.DistanceTo(ef) > 1e-4 || !other.joinAllowed[k]) continue;
                    XYZ b = k == 0 ? od : od.Negate();
                    XYZ m = new XYZ(a.X + b.X, a.Y + b.Y, 0);
                    if (m.GetLength() < 1e-6 || Math.Abs(Cross(a, b)) < 1e-6) return null;
                    m = m.Normalize();
                    return v => -v * Cross(side, m) / Cross(a, m);
                }
                double along = (ef - o0).DotProduct(od);
                XYZ n2 = XYZ.BasisZ.CrossProduct(od);
                double across = (ef - o0).DotProduct(n2);
                if (along <= 1e-4 || along >= o0.DistanceTo(o1) - 1e-4 || Math.Abs(across) > other.Width / 2 + 1e-4) continue;
                double an = a.DotProduct(n2);
                if (Math.Abs(an) < 1e-6) continue;
                double face = (an > 0 ? 1 : -1) * other.Width / 2;
                return v => (face - across - v * side.DotProduct(n2)) / an;
            }
            return null;
        }

        private static XYZ Flat(XYZ p) => new XYZ(p.X, p.Y, 0);

        /// <summary>Lines between the points; each line made by the element noted at its start.</summary>
        private static List<ProfileCurve> Tagged(List<(XYZ p, ElementId id)> pts)
        {
            var result = new List<ProfileCurve>();
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i]; var b = pts[(i + 1) % pts.Count];
                if (a.p.DistanceTo(b.p) > 1e-6) result.Add(new ProfileCurve(Line.CreateBound(a.p, b.p), a.id));
            }
            return result;
        }

        /// <summary>The hole an insert cuts: along the wall from u0 to u1, heights z0 to z1.</summary>
        private static bool WallHole(Element insert, XYZ start, XYZ dir, out double u0, out double u1, out double z0, out double z1)
        {
            u0 = u1 = z0 = z1 = 0;
            switch (insert)
            {
                case FamilyInstance fi when fi.location is LocationPoint lp:
                    double w = fi.Size("宽度", 0), h = fi.Size("高度", 0);
                    if (w <= 0 || h <= 0) return false;
                    double u = (lp.point - start).DotProduct(dir);
                    u0 = u - w / 2; u1 = u + w / 2;
                    z0 = fi.SillElevation; z1 = z0 + h;
                    return true;
                case Opening o when o.IsRectBoundary:
                    var r = o.BoundaryRect;
                    double ua = (r[0] - start).DotProduct(dir), ub = (r[1] - start).DotProduct(dir);
                    u0 = Math.Min(ua, ub); u1 = Math.Max(ua, ub);
                    z0 = Math.Min(r[0].Z, r[1].Z); z1 = Math.Max(r[0].Z, r[1].Z);
                    return true;
                case Opening o:
                    var pts = o.boundary.SelectMany(c => c.Tessellate()).ToList();
                    if (pts.Count == 0) return false;
                    u0 = pts.Min(p => (p - start).DotProduct(dir)); u1 = pts.Max(p => (p - start).DotProduct(dir));
                    z0 = pts.Min(p => p.Z); z1 = pts.Max(p => p.Z);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>An arc wall (or an arc beam): the ring between the arc offset by half the width
        /// both ways, swept up from z0 to z1.</summary>
        internal static Solid ArcWall(Arc arc, double width, double z0, double z1)
        {
            var flat = (Arc)Flatten(arc, z0);
            var outerArc = flat.CreateOffset(width / 2, flat.Normal);
            var innerArc = flat.CreateOffset(-width / 2, flat.Normal).CreateReversed();
            var loop = new List<ProfileCurve>
            {
                new ProfileCurve(outerArc),
                new ProfileCurve(Line.CreateBound(outerArc.GetEndPoint(1), innerArc.GetEndPoint(0))),
                new ProfileCurve(innerArc),
                new ProfileCurve(Line.CreateBound(innerArc.GetEndPoint(1), outerArc.GetEndPoint(0)))
            };
            return SolidBuilder.Extrude(new List<List<ProfileCurve>> { loop }, XYZ.BasisZ, z1 - z0);
        }

        /// <summary>A wall without a solid (a curtain wall) spans its curve from base to top.</summary>
        internal override IEnumerable<XYZ> ExtentPoints()
        {
            var pts = base.ExtentPoints().ToList();
            double z0 = BaseElevation, z1 = TopElevation;
            return pts.Select(p => new XYZ(p.X, p.Y, z0)).Concat(pts.Select(p => new XYZ(p.X, p.Y, z1)));
        }

        /// <summary>A face of the wall is on the exterior side when it looks along the wall's
        /// orientation where it lies, on the interior side when it looks against it.</summary>
        internal override int SideOf(Face face)
        {
            var curve = (location as LocationCurve)?.curve;
            if (curve == null) return 0;
            var box = face.GetBoundingBox();
            UV mid = (box.Min + box.Max) / 2;
            XYZ n = face.ComputeNormal(mid);
            double t = curve.Project(face.Evaluate(mid)).Parameter;
            double d = n.DotProduct(OrientationAt(t, curve));
            return d > 0.9 ? 1 : d < -0.9 ? -1 : 0;
        }

        internal override void ReadData(XElement node)
        {
            members = ModelFile.IdList(node, "members");
            var disallowed = ModelFile.IdList(node, "disallowJoin").Select(i => i.IntegerValue).ToList();
            joinAllowed = new[] { !disallowed.Contains(0), !disallowed.Contains(1) };
        }

        internal override void WriteData(XElement node)
        {
            if (members.Count > 0) node.Add(new XAttribute("members", ModelFile.Ids(members)));
            var disallowed = new[] { 0, 1 }.Where(i => !joinAllowed[i]).ToList();
            if (disallowed.Count > 0) node.Add(new XAttribute("disallowJoin", string.Join(",", disallowed)));
        }
    }

    /// <summary>The grid of a curtain wall: the panels and mullions hosted on the wall.</summary>
    public class CurtainGrid
    {
        private readonly Wall wall;

        internal CurtainGrid(Wall wall) { this.wall = wall; }

        public ICollection<ElementId> GetMullionIds() =>
            wall.Document.elements.Values.OfType<Mullion>().Where(m => m.hostId == wall.Id).Select(m => m.Id).ToList();

        public ICollection<ElementId> GetPanelIds() =>
            wall.Document.elements.Values.OfType<Panel>().Where(p => p.hostId == wall.Id).Select(p => p.Id).ToList();
    }

    /// <summary>A wall made on a face; its geometry comes from the model file.</summary>
    public class FaceWall : HostObject
    {
    }

    /// <summary>A sweep or reveal along walls (attribute "hosts"); geometry from the model file.</summary>
    public class WallSweep : Element
    {
        private List<ElementId> hosts = new List<ElementId>();

        public IList<ElementId> GetHostIds() => hosts.Where(id => Document.GetElement(id) != null).ToList();

        internal override void ReadData(XElement node) => hosts = ModelFile.IdList(node, "hosts");

        internal override void WriteData(XElement node)
        {
            if (hosts.Count > 0) node.Add(new XAttribute("hosts", ModelFile.Ids(hosts)));
        }
    }
}
