// Stand-in for the geometry side of Autodesk.Revit.DB.Element and for Location, LocationPoint and
// LocationCurve (Revit API): an element's location, its solids (built by its class from the model
// file's data, or given in the file), its box, references and materials.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        internal Location location;
        private XElement explicitGeometry;
        private int solidsVersion = -1;
        private List<Solid> solids;

        /// <summary>The element's location; a plain Location when it has no point or curve.</summary>
        public Location Location => location ?? new Location(this);

        /// <summary>The solids given in the model file (in the element's own coordinates for
        /// instances, else in model coordinates), or null.</summary>
        internal List<Solid> ExplicitSolids() => explicitGeometry == null ? null : ModelFile.ReadGeometry(explicitGeometry);

        /// <summary>The element's solids in model coordinates, built by its class.</summary>
        internal virtual List<Solid> BuildSolids() => ExplicitSolids() ?? new List<Solid>();

        /// <summary>The element's solids in model coordinates, rebuilt after any change to the document.</summary>
        internal List<Solid> Solids()
        {
            int version = Document?.geometryVersion ?? 0;
            if (solids == null || solidsVersion != version)
            {
                solids = BuildSolids().Select(s => s.WithOwner(this)).ToList();
                solidsVersion = version;
            }
            return solids;
        }

        /// <summary>What get_Geometry returns: the solids (instances wrap theirs in a GeometryInstance).</summary>
        internal virtual IEnumerable<GeometryObject> GeometryObjects(Options options) => Solids();

        /// <summary>The element's geometry; null for types, views and elements without a category.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (this is ElementType || this is View || Category == null) return null;
            return new GeometryElement(GeometryObjects(options ?? new Options()));
        }

        /// <summary>Points that bound an element without solids (its location).</summary>
        internal virtual IEnumerable<XYZ> ExtentPoints()
        {
            switch (location)
            {
                case LocationCurve lc: return lc.curve.Tessellate();
                default: return new XYZ[0];
            }
        }

        /// <summary>The box round the element's solids (or its curve); null when it has neither.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var pts = Solids().SelectMany(s => s.Points()).ToList();
            if (pts.Count == 0) pts = ExtentPoints().ToList();
            return BoundingBoxXYZ.Around(pts);
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            if (reference == null || reference.ElementId != Id) return null;
            return reference.Geometry;
        }

        /// <summary>The element that made a face of this element's geometry: an insert for the
        /// faces of its hole, else this element.</summary>
        public ICollection<ElementId> GetGeneratingElementIds(GeometryObject geometryObject)
        {
            var result = new List<ElementId>();
            switch (geometryObject)
            {
                case Face f: result.Add(f.GeneratingId ?? Id); break;
                case Edge e: result.Add(e.Face?.GeneratingId ?? Id); break;
                default: result.Add(Id); break;
            }
            return result;
        }

        /// <summary>Elements of a category can be hidden in a view; types and views cannot.</summary>
        public bool CanBeHidden(View view) => view != null && !(this is ElementType) && !(this is View) && Category != null;

        /// <summary>The layers' materials of the type, else the structural material of the element
        /// or its type.</summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            if (returnPaintMaterials) return new List<ElementId>();
            var type = Document?.GetElement(GetTypeId());
            if (type is HostObjAttributes hoa && hoa.structure != null)
                return hoa.structure.layers.Select(l => l.MaterialId).Where(id => id != ElementId.InvalidElementId).Distinct().ToList();
            var p = get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM) ?? type?.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM);
            if (p != null && p.AsElementId() != ElementId.InvalidElementId) return new List<ElementId> { p.AsElementId() };
            return new List<ElementId>();
        }

        /// <summary>A length parameter of the element, else of its type (the stand-in's way to
        /// read sizes for geometry).</summary>
        internal double Size(string paramName, double fallback)
        {
            var p = LookupParameter(paramName) ?? Document?.GetElement(GetTypeId())?.LookupParameter(paramName);
            return p != null && p.StorageType == StorageType.Double ? p.AsDouble() : fallback;
        }

        internal double Size(BuiltInParameter bip, double fallback)
        {
            var p = get_Parameter(bip) ?? Document?.GetElement(GetTypeId())?.get_Parameter(bip);
            return p != null && p.StorageType == StorageType.Double ? p.AsDouble() : fallback;
        }

        internal ElementId IdParam(BuiltInParameter bip)
        {
            var p = get_Parameter(bip);
            return p != null && p.StorageType == StorageType.ElementId ? p.AsElementId() : ElementId.InvalidElementId;
        }

        internal double LevelElevation(ElementId levelId) => (Document?.GetElement(levelId) as Level)?.Elevation ?? 0;

        /// <summary>Reads what every element may have: Location, Geometry, joins and cuts.</summary>
        internal void ReadCommon(XElement node)
        {
            var loc = node.Element("Location");
            if (loc != null)
            {
                var curveNode = loc.Elements().FirstOrDefault(ModelFile.IsCurveNode);
                if (curveNode != null) location = new LocationCurve(this, ModelFile.ReadCurve(curveNode));
                else location = new LocationPoint(this, ModelFile.XYZAttr(loc, "point", XYZ.Zero), ModelFile.Attr(loc, "rotation", 0));
            }
            explicitGeometry = node.Element("Geometry") is XElement g ? new XElement(g) : null;
            if (Document != null && Document.loading)
            {
                foreach (var other in ModelFile.IdList(node, "joined")) Document.joins.Add(Document.JoinKey(Id, other));
                foreach (var cutting in ModelFile.IdList(node, "cutBy")) Document.cuts.Add((cutting.IntegerValue, Id.IntegerValue));
            }
        }

        internal void WriteCommon(XElement node)
        {
            if (Document != null)
            {
                var joined = Document.JoinedWith(this);
                if (joined.Count > 0) node.Add(new XAttribute("joined", ModelFile.Ids(joined)));
                var cutBy = SolidSolidCutUtils.GetCuttingSolids(this);
                if (cutBy.Count > 0) node.Add(new XAttribute("cutBy", ModelFile.Ids(cutBy)));
            }
            switch (location)
            {
                case LocationCurve lc: node.Add(new XElement("Location", ModelFile.WriteCurve(lc.curve))); break;
                case LocationPoint lp: node.Add(new XElement("Location", new XAttribute("point", ModelFile.F(lp.point)), new XAttribute("rotation", ModelFile.F(lp.rotation)))); break;
            }
            if (explicitGeometry != null) node.Add(new XElement(explicitGeometry));
        }
    }

    /// <summary>Where an element is; this base kind stands for "no point or curve".</summary>
    public class Location
    {
        internal Location(Element owner) { Owner = owner; }

        internal Element Owner { get; }

        public virtual bool Move(XYZ translation) => false;
    }

    public class LocationPoint : Location
    {
        internal XYZ point;
        internal double rotation;

        internal LocationPoint(Element owner, XYZ point, double rotation) : base(owner)
        {
            this.point = point;
            this.rotation = rotation;
        }

        /// <summary>The rotation about the Z axis, in radians.</summary>
        public double Rotation => rotation;

        public override bool Move(XYZ translation)
        {
            var old = point;
            Owner.Document?.Change(Owner, () => point = old, "Location");
            point = point + translation;
            return true;
        }
    }

    public class LocationCurve : Location
    {
        internal Curve curve;

        internal LocationCurve(Element owner, Curve curve) : base(owner) { this.curve = curve; }

        /// <summary>A copy of the element's curve; setting it moves the element.</summary>
        public Curve Curve
        {
            get => curve.Clone();
            set
            {
                var old = curve;
                Owner.Document?.Change(Owner, () => curve = old, "Location");
                curve = value.Clone();
            }
        }

        public override bool Move(XYZ translation)
        {
            Curve = curve.CreateTransformed(Transform.CreateTranslation(translation));
            return true;
        }
    }
}
