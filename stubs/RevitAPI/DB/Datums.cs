// Stand-in for Autodesk.Revit.DB.Grid, GridType, DatumPlane, Material, ImportInstance and
// RevitLinkInstance (Revit API): grid lines and arcs, materials, and links to other model files that
// open as linked documents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class DatumPlane : Element
    {
    }

    /// <summary>A grid: a line or an arc (its Line or Arc node).</summary>
    public class Grid : DatumPlane
    {
        private Curve curve;

        public Curve Curve => curve?.Clone();

        internal override IEnumerable<XYZ> ExtentPoints() => curve?.Tessellate() ?? new List<XYZ>();

        internal override void ReadData(XElement node)
        {
            var c = node.Elements().FirstOrDefault(ModelFile.IsCurveNode);
            curve = c == null ? null : ModelFile.ReadCurve(c);
        }

        internal override void WriteData(XElement node)
        {
            if (curve != null) node.Add(ModelFile.WriteCurve(curve));
        }
    }

    public class GridType : ElementType
    {
    }

    /// <summary>A material: its name, and its class ("materialClass").</summary>
    public class Material : Element
    {
        public string MaterialClass { get; private set; } = "";

        internal override void ReadData(XElement node) => MaterialClass = (string)node.Attribute("materialClass") ?? "";

        internal override void WriteData(XElement node)
        {
            if (!string.IsNullOrEmpty(MaterialClass)) node.Add(new XAttribute("materialClass", MaterialClass));
        }
    }

    /// <summary>An imported or linked CAD drawing; the stand-in holds no drawing, only the element.</summary>
    public class ImportInstance : Instance
    {
    }

    /// <summary>A link to another model file ("path", relative to this one), placed at "origin"
    /// turned by "rotation" about Z; its document opens as a linked (read-only) document.</summary>
    public class RevitLinkInstance : Instance
    {
        private string path;
        private XYZ origin = XYZ.Zero;
        private double rotation;

        public Document GetLinkDocument()
        {
            if (string.IsNullOrEmpty(path) || Document?.Application == null) return null;
            string full = Path.Combine(Path.GetDirectoryName(Document.PathName) ?? "", path);
            return File.Exists(full) ? Document.Application.Load(full, true) : null;
        }

        public override Transform GetTotalTransform()
        {
            var t = Transform.CreateRotation(XYZ.BasisZ, rotation);
            t.Origin = origin;
            return t;
        }

        internal override void ReadData(XElement node)
        {
            path = (string)node.Attribute("path");
            origin = ModelFile.XYZAttr(node, "origin", XYZ.Zero);
            rotation = ModelFile.Attr(node, "rotation", 0);
        }

        internal override void WriteData(XElement node)
        {
            if (path != null) node.Add(new XAttribute("path", path));
            node.Add(new XAttribute("origin", ModelFile.F(origin)), new XAttribute("rotation", ModelFile.F(rotation)));
        }
    }
}
