// Part of the stand-in's own model format (not a Revit format): how points, curves, loops and
// explicit geometry are written in a model file (README, "The model file format").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    internal static partial class ModelFile
    {
        /// <summary>"x,y,z" (or "x,y" with z = 0).</summary>
        internal static XYZ ParseXYZ(string text)
        {
            var parts = text.Split(',').Select(p => D(p.Trim())).ToArray();
            if (parts.Length < 2 || parts.Length > 3) throw new FormatException($"'{text}' is not a point x,y,z.");
            return new XYZ(parts[0], parts[1], parts.Length == 3 ? parts[2] : 0);
        }

        internal static XYZ XYZAttr(XElement node, string name, XYZ fallback = null)
        {
            var a = node.Attribute(name);
            return a == null ? fallback : ParseXYZ(a.Value);
        }

        internal static string F(XYZ p) => $"{F(p.X)},{F(p.Y)},{F(p.Z)}";

        /// <summary>Points separated by blanks.</summary>
        internal static List<XYZ> ParsePoints(string text) =>
            text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseXYZ).ToList();

        internal static List<ElementId> IdList(XElement node, string name)
        {
            var a = (string)node.Attribute(name);
            if (string.IsNullOrWhiteSpace(a)) return new List<ElementId>();
            return a.Split(',').Select(s => new ElementId(int.Parse(s.Trim(), CultureInfo.InvariantCulture))).ToList();
        }

        internal static string Ids(IEnumerable<ElementId> ids) => string.Join(",", ids.Select(i => i.IntegerValue.ToString(CultureInfo.InvariantCulture)));

        /// <summary>A curve node: Line (start, end) or Arc (start, end, mid).</summary>
        internal static Curve ReadCurve(XElement node)
        {
            switch (node.Name.LocalName)
            {
                case "Line":
                    return Line.CreateBound(XYZAttr(node, "start"), XYZAttr(node, "end"));
                case "Arc":
                    return Arc.Create(XYZAttr(node, "start"), XYZAttr(node, "end"), XYZAttr(node, "mid"));
                default:
                    throw new FormatException($"'{node.Name}' is not a curve of the model format (Line, Arc).");
            }
        }

        internal static bool IsCurveNode(XElement node) => node.Name.LocalName == "Line" || node.Name.LocalName == "Arc";

        internal static XElement WriteCurve(Curve curve)
        {
            if (curve is Line)
                return new XElement("Line", new XAttribute("start", F(curve.GetEndPoint(0))), new XAttribute("end", F(curve.GetEndPoint(1))));
            if (curve is Arc arc)
                return new XElement("Arc", new XAttribute("start", F(arc.GetEndPoint(0))), new XAttribute("end", F(arc.GetEndPoint(1))), new XAttribute("mid", F(arc.Evaluate(0.5, true))));
            throw new NotSupportedException($"The model format has no {curve.GetType().Name}.");
        }

        /// <summary>A loop: points as text (a closed polygon), or curve nodes.</summary>
        internal static List<ProfileCurve> ReadLoop(XElement loop, ElementId source = null)
        {
            var curves = loop.Elements().Where(IsCurveNode).Select(ReadCurve).ToList();
            if (curves.Count > 0) return curves.Select(c => new ProfileCurve(c, source)).ToList();
            return SolidBuilder.PolyLoop(ParsePoints(loop.Value), source);
        }

        internal static XElement WriteLoop(string name, IEnumerable<Curve> curves) =>
            new XElement(name, curves.Select(WriteCurve));

        /// <summary>The solids of a Geometry node: Solid (faces given by point loops) and
        /// Extrusion (loops swept along direction by depth).</summary>
        internal static List<Solid> ReadGeometry(XElement geometry)
        {
            var solids = new List<Solid>();
            foreach (var node in geometry.Elements())
            {
                switch (node.Name.LocalName)
                {
                    case "Solid":
                        var faces = node.Elements("Face").Select(f =>
                        {
                            var loops = f.Elements("Loop").Select(l => ParsePoints(l.Value)).ToList();
                            return loops.Count > 0 ? loops : new List<List<XYZ>> { ParsePoints(f.Value) };
                        }).ToList();
                        solids.Add(SolidBuilder.Polyhedron(faces));
                        break;
                    case "Extrusion":
                        var profile = node.Elements("Loop").Select(l => ReadLoop(l)).ToList();
                        solids.Add(SolidBuilder.Extrude(profile, XYZAttr(node, "direction", XYZ.BasisZ), Attr(node, "depth", 0)));
                        break;
                    default:
                        throw new FormatException($"'{node.Name}' is not a geometry of the model format (Solid, Extrusion).");
                }
            }
            return solids;
        }
    }
}
