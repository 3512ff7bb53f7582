// Stand-in for Autodesk.Revit.DB.HostObject, HostObjAttributes, CompoundStructure(Layer),
// WallSweepInfo, HostObjectUtils, JoinGeometryUtils, SolidSolidCutUtils and WallUtils (Revit API):
// layered types, the inserts of hosts, the faces of hosts, and the joins and cuts the document keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The Revit enum also has None, Substrate, Membrane and StructuralDeck, which this stub lacks.
    /// A "function" attribute naming one of them makes Enum.Parse in CompoundStructure.Read throw.
    /// </summary>
    public enum MaterialFunctionAssignment
    {
        Structure = 1,
        Insulation = 3,
        Finish1 = 4,
        Finish2 = 5
    }

    public enum ShellLayerType
    {
        Exterior = 0,
        Interior = 1
    }

    public enum WallSweepType
    {
        Sweep = 0,
        Reveal = 1
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; set; }

        public MaterialFunctionAssignment Function { get; set; }

        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;

        internal CompoundStructureLayer Copy() => new CompoundStructureLayer(Width, Function, MaterialId);
    }

    /// <summary>A wall sweep or reveal of a layered wall type; only its kind is kept.</summary>
    public class WallSweepInfo
    {
        internal WallSweepInfo(WallSweepType wallSweepType) { WallSweepType = wallSweepType; }

        public WallSweepType WallSweepType { get; }
    }

    /// <summary>The layers of a wall, floor, roof or ceiling type, from the exterior (or top) side;
    /// the core is the run of layers from the first to the last core index.</summary>
    public class CompoundStructure
    {
        internal List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
        internal List<WallSweepInfo> sweeps = new List<WallSweepInfo>();
        private int firstCore, lastCore;

        private CompoundStructure() { }

        public static CompoundStructure CreateSingleLayerCompoundStructure(MaterialFunctionAssignment layerFunction, double width, ElementId materialId)
        {
            var cs = new CompoundStructure();
            cs.layers.Add(new CompoundStructureLayer(width, layerFunction, materialId));
            return cs;
        }

        public bool IsVerticallyCompound { get; internal set; }

        public IList<CompoundStructureLayer> GetLayers() => layers.Select(l => l.Copy()).ToList();

        public double GetWidth() => layers.Sum(l => l.Width);

        public double GetLayerWidth(int layerIdx) => layers[layerIdx].Width;

        public ElementId GetMaterialId(int layerIdx) =>
            layerIdx >= 0 && layerIdx < layers.Count ? layers[layerIdx].MaterialId : ElementId.InvalidElementId;

        public int GetFirstCoreLayerIndex() => firstCore;

        public int GetLastCoreLayerIndex() => lastCore;

        public IList<WallSweepInfo> GetWallSweepsInfo(WallSweepType sweepType) =>
            sweeps.Where(s => s.WallSweepType == sweepType).ToList();

        public void ClearWallSweeps(WallSweepType sweepType) => sweeps.RemoveAll(s => s.WallSweepType == sweepType);

        internal CompoundStructure Copy() => new CompoundStructure
        {
            layers = layers.Select(l => l.Copy()).ToList(),
            sweeps = sweeps.ToList(),
            firstCore = firstCore,
            lastCore = lastCore,
            IsVerticallyCompound = IsVerticallyCompound
        };

        internal static CompoundStructure Read(XElement node)
        {
            var cs = new CompoundStructure { IsVerticallyCompound = (bool?)node.Attribute("vertical") ?? false };
            var cores = new List<int>();
            foreach (var l in node.Elements("Layer"))
            {
                if ((bool?)l.Attribute("core") ?? false) cores.Add(cs.layers.Count);
                cs.layers.Add(new CompoundStructureLayer(
                    ModelFile.Attr(l, "width", 0),
                    (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), (string)l.Attribute("function") ?? "Structure"),
                    ModelFile.IdAttr(l, "material")));
            }
            cs.firstCore = cores.Count > 0 ? cores.Min() : 0;
            cs.lastCore = cores.Count > 0 ? cores.Max() : cs.layers.Count - 1;
            foreach (var s in node.Elements("Sweep"))
                cs.sweeps.Add(new WallSweepInfo((WallSweepType)Enum.Parse(typeof(WallSweepType), (string)s.Attribute("type") ?? "Sweep")));
            return cs;
        }

        internal XElement Write()
        {
            var node = new XElement("CompoundStructure");
            if (IsVerticallyCompound) node.Add(new XAttribute("vertical", "true"));
            for (int i = 0; i < layers.Count; i++)
            {
                var l = new XElement("Layer", new XAttribute("function", layers[i].Function.ToString()), new XAttribute("width", ModelFile.F(layers[i].Width)));
                if (layers[i].MaterialId != ElementId.InvalidElementId) l.Add(new XAttribute("material", layers[i].MaterialId.IntegerValue));
                if (i >= firstCore && i <= lastCore) l.Add(new XAttribute("core", "true"));
                node.Add(l);
            }
            foreach (var s in sweeps)
                node.Add(new XElement("Sweep", new XAttribute("type", s.WallSweepType.ToString())));
            return node;
        }
    }

    /// <summary>A type whose elements are layered: wall, floor, roof and ceiling types.</summary>
    public class HostObjAttributes : ElementType
    {
        internal CompoundStructure structure;

        /// <summary>A copy of the layers, or null (curtain types).</summary>
        public CompoundStructure GetCompoundStructure() => structure?.Copy();

        /// <summary>
        /// The stub accepts any structure, null included, and stores a copy without checking that
        /// it is valid for the type. Revit rejects a compound structure that is not valid.
        /// </summary>
        public void SetCompoundStructure(CompoundStructure structure)
        {
            var old = this.structure;
            Document?.Change(this, () => this.structure = old, "CompoundStructure");
            this.structure = structure?.Copy();
        }

        /// <summary>The total width of the layers, or the type's thickness parameter.</summary>
        internal double LayerWidth(BuiltInParameter thickness) =>
            structure != null ? structure.GetWidth() : Size(thickness, 0);

        internal override void ReadData(XElement node)
        {
            var cs = node.Element("CompoundStructure");
            structure = cs == null ? null : CompoundStructure.Read(cs);
        }

        internal override void WriteData(XElement node)
        {
            if (structure != null) node.Add(structure.Write());
        }
    }

    /// <summary>An element that hosts inserts: walls, floors, roofs, ceilings.</summary>
    public class HostObject : Element
    {
        /// <summary>The elements hosted here: doors, windows and other hosted instances, and openings.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            // Only addRectOpenings is used. includeShadows, includeEmbeddedWalls and
            // includeSharedEmbeddedInserts are ignored, so embedded walls are never returned even
            // when asked for, unlike Revit.
            return Document.elements.Values.Where(e =>
                    (e is FamilyInstance fi && !(e is Panel) && !(e is Mullion) && fi.hostId == Id)
                    || (e is Opening o && o.hostId == Id && (addRectOpenings || !o.IsRectBoundary)))
                .Select(e => e.Id).ToList();
        }

        /// <summary>The host's side of a face: +1 on the exterior side, -1 on the interior, 0 otherwise.</summary>
        internal virtual int SideOf(Face face) => 0;

        /// <summary>The sketched profile of a floor, roof or ceiling ("Profile" in the file): an
        /// outer loop and holes.</summary>
        internal List<List<Curve>> profile = new List<List<Curve>>();

        /// <summary>The height of the profile's plane.</summary>
        internal virtual double ProfileElevation => 0;

        /// <summary>How far the profile is swept (negative: down).</summary>
        internal virtual double Sweep => 0;

        /// <summary>The thickness: the type's layers (else its thickness parameter), else the
        /// thickness parameter of the element.</summary>
        internal double Thickness(BuiltInParameter thickness) =>
            (Document?.GetElement(GetTypeId()) as HostObjAttributes)?.LayerWidth(thickness) is double w && w > 0 ? w : Size(thickness, 0);

        internal static Curve Flatten(Curve c, double z)
        {
            if (c is Line) return Line.CreateBound(new XYZ(c.GetEndPoint(0).X, c.GetEndPoint(0).Y, z), new XYZ(c.GetEndPoint(1).X, c.GetEndPoint(1).Y, z));
            if (c is Arc arc) return arc.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, z - arc.Center.Z)));
            return c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, z - c.GetEndPoint(0).Z)));
        }

        /// <summary>The profile at its height swept by the thickness, less the holes of the
        /// openings hosted here.</summary>
        internal List<Solid> ProfileSolids()
        {
            double z = ProfileElevation, sweep = Sweep;
            if (profile.Count == 0 || Math.Abs(sweep) < 1e-9) return new List<Solid>();
            var loops = profile.Select(l => l.Select(c => new ProfileCurve(Flatten(c, z))).ToList()).ToList();
            foreach (var o in Document.elements.Values.OfType<Opening>().Where(o => o.hostId == Id && o.boundary.Count > 0))
                loops.Add(o.boundary.Select(c => new ProfileCurve(Flatten(c, z), o.Id)).ToList());
            return new List<Solid> { SolidBuilder.Extrude(loops, XYZ.BasisZ, sweep) };
        }

        internal IEnumerable<XYZ> ProfilePoints() => profile.SelectMany(l => l).SelectMany(c => c.Tessellate());

        internal void ReadProfile(XElement node)
        {
            var p = node.Element("Profile");
            profile = p == null ? new List<List<Curve>>() : p.Elements("Loop").Select(l => ModelFile.ReadLoop(l).Select(c => c.Curve).ToList()).ToList();
        }

        internal void WriteProfile(XElement node)
        {
            if (profile.Count > 0) node.Add(new XElement("Profile", profile.Select(l => ModelFile.WriteLoop("Loop", l))));
        }
    }

    public static class HostObjectUtils
    {
        private static IList<Reference> Faces(HostObject host, Func<Face, bool> pick) =>
            host.Solids().SelectMany(s => s.faces)
                .Where(f => (f.GeneratingId ?? host.Id) == host.Id && pick(f))
                .Select(f => f.Reference).ToList();

        private static double NormalZ(Face f)
        {
            var box = f.GetBoundingBox();
            return f.ComputeNormal((box.Min + box.Max) / 2).Z;
        }

        /// <summary>The wall's large faces on the exterior or the interior side.</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType sideType) =>
            Faces(hostObject, f => hostObject.SideOf(f) == (sideType == ShellLayerType.Exterior ? 1 : -1));

        /// <summary>The faces that look up.</summary>
        public static IList<Reference> GetTopFaces(HostObject hostObject) => Faces(hostObject, f => NormalZ(f) > 1e-3);

        /// <summary>The faces that look down.</summary>
        public static IList<Reference> GetBottomFaces(HostObject hostObject) => Faces(hostObject, f => NormalZ(f) < -1e-3);
    }

    public static class JoinGeometryUtils
    {
        public static ICollection<ElementId> GetJoinedElements(Document document, Element element) => document.JoinedWith(element);

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement) =>
            document.joins.Contains(document.JoinKey(firstElement.Id, secondElement.Id));

        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            if (!AreElementsJoined(document, firstElement, secondElement))
                throw new ArgumentException("The elements are not joined.");
            document.ChangeRelation(document.joins, document.JoinKey(firstElement.Id, secondElement.Id), false, firstElement, secondElement);
        }
    }

    public static class SolidSolidCutUtils
    {
        public static ICollection<ElementId> GetCuttingSolids(Element element) =>
            element.Document.cuts.Where(c => c.Item2 == element.Id.IntegerValue).Select(c => new ElementId(c.Item1)).Where(id => element.Document.GetElement(id) != null).ToList();

        /// <summary>Removes the cut between the two, whichever cuts the other.</summary>
        public static void RemoveCutBetweenSolids(Document document, Element first, Element second)
        {
            var a = (first.Id.IntegerValue, second.Id.IntegerValue);
            var b = (second.Id.IntegerValue, first.Id.IntegerValue);
            if (!document.cuts.Contains(a) && !document.cuts.Contains(b))
                throw new ArgumentException("There is no cut between the elements.");
            document.ChangeRelation(document.cuts, a, false, first, second);
            document.ChangeRelation(document.cuts, b, false, first, second);
        }
    }

    public static class WallUtils
    {
        public static void DisallowWallJoinAtEnd(Wall wall, int end) => wall.SetJoinAllowed(end, false);

        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) => wall.joinAllowed[CheckEnd(end)];

        internal static int CheckEnd(int end)
        {
            if (end != 0 && end != 1) throw new ArgumentOutOfRangeException(nameof(end), "The end is 0 or 1.");
            return end;
        }
    }
}
