// Stand-in for Autodesk.Revit.DB.GenericForm, Extrusion, Sketch and SketchPlane (Revit API): the
// forms of a family document. An extrusion is its sketch's profile swept along the sketch plane's
// normal from "start" to "end"; a void one ("isSolid" false) cuts instead of adding.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class GenericForm : Element
    {
        /// <summary>
        /// Revit lets callers set IsSolid to turn a form into a void or back; here the setter is
        /// internal, so only the file read in ReadData changes it.
        /// </summary>
        public bool IsSolid { get; internal set; } = true;

        internal override void ReadData(XElement node) => IsSolid = (bool?)node.Attribute("isSolid") ?? true;

        internal override void WriteData(XElement node)
        {
            if (!IsSolid) node.Add(new XAttribute("isSolid", "false"));
        }
    }

    /// <summary>A sketch: its profile loops on its plane ("SketchPlane" origin, xvec, yvec;
    /// "Profile" loops).</summary>
    public class Extrusion : GenericForm
    {
        private Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
        private List<List<Curve>> profile = new List<List<Curve>>();

        public Sketch Sketch => new Sketch(Document, plane, profile);

        /// <summary>
        /// In Revit, StartOffset and EndOffset can both be set on an extrusion; here both setters
        /// are private and only ReadData fills them.
        /// </summary>
        public double StartOffset { get; private set; }

        public double EndOffset { get; private set; }

        internal override List<Solid> BuildSolids()
        {
            var given = ExplicitSolids();
            if (given != null || profile.Count == 0 || EndOffset - StartOffset <= 0) return given ?? new List<Solid>();
            var shift = Transform.CreateTranslation(plane.Normal * StartOffset);
            var loops = profile.Select(l => l.Select(c => new ProfileCurve(c.CreateTransformed(shift))).ToList()).ToList();
            return new List<Solid> { SolidBuilder.Extrude(loops, plane.Normal, EndOffset - StartOffset) };
        }

        internal override void ReadData(XElement node)
        {
            base.ReadData(node);
            StartOffset = ModelFile.Attr(node, "start", 0);
            EndOffset = ModelFile.Attr(node, "end", 0);
            var sp = node.Element("SketchPlane");
            if (sp != null)
                plane = Plane.CreateByOriginAndBasis(ModelFile.XYZAttr(sp, "origin", XYZ.Zero), ModelFile.XYZAttr(sp, "xvec", XYZ.BasisX), ModelFile.XYZAttr(sp, "yvec", XYZ.BasisY));
            var p = node.Element("Profile");
            profile = p == null ? new List<List<Curve>>() : p.Elements("Loop").Select(l => ModelFile.ReadLoop(l).Select(c => c.Curve).ToList()).ToList();
        }

        internal override void WriteData(XElement node)
        {
            base.WriteData(node);
            node.Add(new XAttribute("start", ModelFile.F(StartOffset)), new XAttribute("end", ModelFile.F(EndOffset)));
            node.Add(new XElement("SketchPlane", new XAttribute("origin", ModelFile.F(plane.Origin)), new XAttribute("xvec", ModelFile.F(plane.XVec)), new XAttribute("yvec", ModelFile.F(plane.YVec))));
            if (profile.Count > 0) node.Add(new XElement("Profile", profile.Select(l => ModelFile.WriteLoop("Loop", l))));
        }
    }

    public class Sketch : Element
    {
        private readonly List<List<Curve>> profile;

        internal Sketch(Document document, Plane plane, List<List<Curve>> profile)
        {
            Document = document;
            this.profile = profile;
            SketchPlane = new SketchPlane(document, plane);
        }

        public SketchPlane SketchPlane { get; }

        public CurveArrArray Profile
        {
            get
            {
                var result = new CurveArrArray();
                foreach (var loop in profile)
                {
                    var array = new CurveArray();
                    foreach (var c in loop) array.Append(c.Clone());
                    result.Append(array);
                }
                return result;
            }
        }
    }

    public class SketchPlane : Element
    {
        private readonly Plane plane;

        internal SketchPlane(Document document, Plane plane)
        {
            Document = document;
            this.plane = plane;
        }

        public Plane GetPlane() => plane;
    }
}
