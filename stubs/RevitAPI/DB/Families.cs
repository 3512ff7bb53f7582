// Stand-in for Autodesk.Revit.DB.Instance, FamilyInstance, FamilySymbol, Family, Panel, Mullion and
// Opening (Revit API). An instance is placed by a point (with a rotation) or a curve; its solids
// come from its kind and sizes (beam, column, footing, door or window in a wall) or from the model
// file in its own coordinates; get_Geometry gives them as a GeometryInstance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
        /// <summary>The map from the instance's own coordinates to the model's.</summary>
        public virtual Transform GetTotalTransform() => Transform.Identity;
    }

    public class Family : Element
    {
        /// <summary>The family document written inside the family's node.</summary>
        internal XElement InlineDocument { get; private set; }

        /// <summary>As in Revit, a family's own Category is null; its category is FamilyCategory.</summary>
        public Category FamilyCategory { get; private set; }

        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));

        internal override void ReadData(XElement node)
        {
            FamilyCategory = Category;
            Category = null;
            InlineDocument = node.Element("RevitModel") is XElement m ? new XElement(m) : null;
        }

        internal override void WriteData(XElement node)
        {
            if (FamilyCategory != null) node.SetAttributeValue("category", FamilyCategory.BuiltInCategory.ToString());
            if (InlineDocument != null) node.Add(new XElement(InlineDocument));
        }
    }

    public class FamilySymbol : ElementType
    {
        private ElementId familyId = ElementId.InvalidElementId;

        /// <summary>The family named by "familyId", else the family of the symbol's family name.</summary>
        public Family Family =>
            Document?.GetElement(familyId) as Family ?? Document?.elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == FamilyName);

        internal override bool DependsOn(ElementId id) => base.DependsOn(id) || familyId == id;

        internal override void ReadData(XElement node)
        {
            familyId = ModelFile.IdAttr(node, "familyId");
            if (string.IsNullOrEmpty(FamilyName) && Family != null) FamilyName = Family.Name;
        }

        internal override void WriteData(XElement node)
        {
            if (familyId != ElementId.InvalidElementId) node.Add(new XAttribute("familyId", familyId.IntegerValue));
        }
    }

    public partial class FamilyInstance : Instance
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        private StructuralType structuralType = StructuralType.NonStructural;

        public FamilySymbol Symbol
        {
            get => Document?.GetElement(GetTypeId()) as FamilySymbol;
            set => ChangeTypeId(value.Id);
        }

        public Element Host => Document?.GetElement(hostId);

        public StructuralType StructuralType => structuralType;

        internal override bool DependsOn(ElementId id) => base.DependsOn(id) || hostId == id;

        private bool IsKind(params BuiltInCategory[] categories) => Category != null && categories.Contains(Category.BuiltInCategory);

        /// <summary>A point instance: at its point, turned by its rotation (a door or window in a
        /// straight wall: X along the wall, Y its exterior side). A curve instance: at the curve's
        /// start, X along it, Y level and to its left.</summary>
        public override Transform GetTotalTransform()
        {
            switch (location)
            {
                case LocationPoint lp:
                    if (Host is Wall wall && wall.location is LocationCurve wl && wl.curve is Line line)
                    {
                        XYZ x = new XYZ(line.Direction.X, line.Direction.Y, 0).Normalize();
                        XYZ y = wall.Orientation;
                        return new Transform(lp.point, x, y, x.CrossProduct(y));
                    }
                    var t = Transform.CreateRotation(XYZ.BasisZ, lp.rotation);
                    t.Origin = lp.point;
                    return t;
                case LocationCurve lc:
                    XYZ start = lc.curve.GetEndPoint(0);
                    XYZ dir = lc.curve.ComputeDerivatives(0, true).BasisX.Normalize();
                    XYZ side = XYZ.BasisZ.CrossProduct(dir);
                    side = side.IsZeroLength() ? XYZ.BasisY : side.Normalize();
                    return new Transform(start, dir, side, dir.CrossProduct(side));
                default:
                    return Transform.Identity;
            }
        }

        /// <summary>The bottom of a door's or window's opening: its level (else the host's base)
        /// plus INSTANCE_SILL_HEIGHT_PARAM.</summary>
        internal double SillElevation
        {
            get
            {
                double z = levelId != ElementId.InvalidElementId ? LevelElevation(levelId)
                    : Host is Wall w ? w.BaseElevation
                    : (location as LocationPoint)?.point.Z ?? 0;
                return z + Size(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, 0);
            }
        }

        internal override List<Solid> BuildSolids()
        {
            var t = GetTotalTransform();
            var given = ExplicitSolids();
            if (given != null) return given.Select(s => s.Mapped(t)).ToList();
            var local = LocalSolid(t);
            return local == null ? new List<Solid>() : new List<Solid> { local };
        }

        /// <summary>The solid made from the instance's kind and sizes, in model coordinates.</summary>
        private Solid LocalSolid(Transform t)
        {
            if (location is LocationCurve lc && (structuralType == StructuralType.Beam || structuralType == StructuralType.Brace || IsKind(BuiltInCategory.OST_StructuralFraming)))
            {
                double b = Size("b", 0), h = Size("h", 0);
                if (b <= 0 || h <= 0) return null;
                if (lc.curve is Arc arc) return Wall.ArcWall(arc, b, arc.Center.Z - h, arc.Center.Z);
                SectionPlace(b, h, out double y0, out double z0);
                // A straight beam is lengthened at its ends by START_EXTENSION and END_EXTENSION.
                double x0 = -Size(BuiltInParameter.START_EXTENSION, 0), x1 = lc.curve.Length + Size(BuiltInParameter.END_EXTENSION, 0);
                return SolidBuilder.Box(t, new XYZ(x0, y0, z0), new XYZ(x1, y0 + b, z0 + h));
            }
            if (!(location is LocationPoint lp)) return null;
            if (structuralType == StructuralType.Column || IsKind(BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns))
            {
                var baseLevel = IdParam(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                if (baseLevel == ElementId.InvalidElementId) baseLevel = levelId;
                double z0 = LevelElevation(baseLevel) + Size(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 0);
                var topLevel = IdParam(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                if (topLevel == ElementId.InvalidElementId) return null;
                double z1 = LevelElevation(topLevel) + Size(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, 0);
                if (z1 - z0 <= 0) return null;
                double d = Size("d", 0);
                if (d > 0)
                {
                    var circle = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(lp.point.X, lp.point.Y, z0));
                    var loop = new List<ProfileCurve>
                    {
                        new ProfileCurve(Arc.Create(circle, d / 2, 0, Math.PI)),
                        new ProfileCurve(Arc.Create(circle, d / 2, Math.PI, 2 * Math.PI))
                    };
                    return SolidBuilder.Extrude(new List<List<ProfileCurve>> { loop }, XYZ.BasisZ, z1 - z0);
                }
                double b = Size("b", 0), h = Size("h", 0);
                if (b <= 0 || h <= 0) return null;
                return SolidBuilder.Box(t, new XYZ(-b / 2, -h / 2, z0 - lp.point.Z), new XYZ(b / 2, h / 2, z1 - lp.point.Z));
            }
            if (structuralType == StructuralType.Footing)
            {
                double w = Size("宽度", 0), l = Size("长度", 0), th = Size("厚度", 0);
                if (w <= 0 || l <= 0 || th <= 0) return null;
                return SolidBuilder.Box(t, new XYZ(-w / 2, -l / 2, -th), new XYZ(w / 2, l / 2, 0));
            }
            if (IsKind(BuiltInCategory.OST_Doors, BuiltInCategory.OST_Windows) && Host is Wall wall)
            {
                double w = Size("宽度", 0), h = Size("高度", 0), th = wall.Width;
                if (w <= 0 || h <= 0 || th <= 0) return null;
                double z0 = SillElevation - lp.point.Z;
                return SolidBuilder.Box(t, new XYZ(-w / 2, -th / 2, z0), new XYZ(w / 2, th / 2, z0 + h));
            }
            return null;
        }

        /// <summary>Where a framing section of width b and height h sits about the location line
        /// (Y to its left, Z up): Y_JUSTIFICATION and Z_JUSTIFICATION (default Center and Top) plus
        /// Y_OFFSET_VALUE and Z_OFFSET_VALUE.</summary>
        private void SectionPlace(double b, double h, out double y0, out double z0)
        {
            var yj = (YJustification)(get_Parameter(BuiltInParameter.Y_JUSTIFICATION)?.AsInteger() ?? (int)YJustification.Center);
            var zj = (ZJustification)(get_Parameter(BuiltInParameter.Z_JUSTIFICATION)?.AsInteger() ?? (int)ZJustification.Top);
            y0 = yj == YJustification.Left ? -b : yj == YJustification.Right ? 0 : -b / 2;
            z0 = zj == ZJustification.Top ? -h : zj == ZJustification.Bottom ? 0 : -h / 2;
            y0 += Size(BuiltInParameter.Y_OFFSET_VALUE, 0);
            z0 += Size(BuiltInParameter.Z_OFFSET_VALUE, 0);
        }

        /// <summary>The solids in the instance's own coordinates, placed by its transform.</summary>
        internal override IEnumerable<GeometryObject> GeometryObjects(Options options)
        {
            var world = Solids();
            if (world.Count == 0) yield break;
            var t = GetTotalTransform();
            var inverse = t.Inverse;
            var symbolGeometry = new GeometryElement(world.Select(s => (GeometryObject)s.Mapped(inverse)));
            yield return new GeometryInstance(symbolGeometry, t);
        }

        internal override IEnumerable<XYZ> ExtentPoints() =>
            location is LocationPoint lp ? new[] { lp.point } : base.ExtentPoints();

        internal override void ReadData(XElement node)
        {
            hostId = ModelFile.IdAttr(node, "host");
            structuralType = (StructuralType)Enum.Parse(typeof(StructuralType), (string)node.Attribute("structuralType") ?? "NonStructural");
            ReadConnectors(node);
        }

        internal override void WriteData(XElement node)
        {
            if (hostId != ElementId.InvalidElementId) node.Add(new XAttribute("host", hostId.IntegerValue));
            if (structuralType != StructuralType.NonStructural) node.Add(new XAttribute("structuralType", structuralType.ToString()));
            WriteConnectors(node);
        }
    }

    /// <summary>A curtain panel on a wall; "hostPanel" names the panel it stands in for.</summary>
    public class Panel : FamilyInstance
    {
        private ElementId hostPanel = ElementId.InvalidElementId;

        public ElementId FindHostPanel() => Document.GetElement(hostPanel) != null ? hostPanel : ElementId.InvalidElementId;

        internal override void ReadData(XElement node)
        {
            base.ReadData(node);
            hostPanel = ModelFile.IdAttr(node, "hostPanel");
        }

        internal override void WriteData(XElement node)
        {
            base.WriteData(node);
            if (hostPanel != ElementId.InvalidElementId) node.Add(new XAttribute("hostPanel", hostPanel.IntegerValue));
        }
    }

    public class Mullion : FamilyInstance
    {
    }

    /// <summary>An opening cut in a host: a rectangle between two corners in a wall ("Rect"), or
    /// a boundary loop ("Boundary", a floor, roof or ceiling opening or a shaft).</summary>
    public class Opening : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal List<Curve> boundary = new List<Curve>();
        private List<XYZ> rect;

        public Element Host => Document?.GetElement(hostId);

        public bool IsRectBoundary => rect != null;

        /// <summary>The two opposite corners of a rectangular opening.</summary>
        public IList<XYZ> BoundaryRect => rect?.ToList() ?? new List<XYZ>();

        /// <summary>The boundary; for a rectangle its four sides between the corners.</summary>
        public CurveArray BoundaryCurves
        {
            get
            {
                var result = new CurveArray();
                IEnumerable<Curve> curves = boundary;
                if (rect != null)
                {
                    XYZ a = rect[0], c = rect[1], b = new XYZ(c.X, c.Y, a.Z), d = new XYZ(a.X, a.Y, c.Z);
                    curves = new[] { Line.CreateBound(a, b), Line.CreateBound(b, c), Line.CreateBound(c, d), Line.CreateBound(d, a) };
                }
                foreach (var curve in curves) result.Append(curve.Clone());
                return result;
            }
        }

        internal override bool DependsOn(ElementId id) => base.DependsOn(id) || hostId == id;

        /// <summary>The opening has no solid: its box spans its boundary through its host.</summary>
        internal override IEnumerable<XYZ> ExtentPoints()
        {
            var pts = rect?.ToList() ?? boundary.SelectMany(c => c.Tessellate()).ToList();
            switch (Host)
            {
                case Wall wall:
                    XYZ across = wall.Orientation * (wall.Width / 2);
                    return pts.Select(p => p + across).Concat(pts.Select(p => p - across));
                case HostObject host when host.profile.Count > 0:
                    double z0 = host.ProfileElevation, z1 = z0 + host.Sweep;
                    return pts.Select(p => new XYZ(p.X, p.Y, z0)).Concat(pts.Select(p => new XYZ(p.X, p.Y, z1)));
                default:
                    return pts;
            }
        }

        internal override void ReadData(XElement node)
        {
            hostId = ModelFile.IdAttr(node, "host");
            var r = node.Element("Rect");
            rect = r == null ? null : new List<XYZ> { ModelFile.XYZAttr(r, "min"), ModelFile.XYZAttr(r, "max") };
            var b = node.Element("Boundary");
            boundary = b == null ? new List<Curve>() : ModelFile.ReadLoop(b).Select(c => c.Curve).ToList();
        }

        internal override void WriteData(XElement node)
        {
            if (hostId != ElementId.InvalidElementId) node.Add(new XAttribute("host", hostId.IntegerValue));
            if (rect != null) node.Add(new XElement("Rect", new XAttribute("min", ModelFile.F(rect[0])), new XAttribute("max", ModelFile.F(rect[1]))));
            if (boundary.Count > 0) node.Add(ModelFile.WriteLoop("Boundary", boundary));
        }
    }
}
