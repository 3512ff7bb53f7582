// Stand-in for Autodesk.Revit.DB.Solid, SolidUtils, GeometryElement, GeometryInstance and Options
// (Revit API): solids bounded by planar and cylindrical faces, with volume, splitting into lumps
// and transforms; the element geometry that get_Geometry returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// This stub offers only DetailLevel and IncludeNonVisibleObjects; Revit's Options also has
    /// ComputeReferences and View, which are absent here.
    /// </summary>
    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;

        public bool IncludeNonVisibleObjects { get; set; }
    }

    public class Solid : GeometryObject
    {
        internal readonly List<Face> faces;
        private List<XYZ[]> triangles;

        internal Solid(IEnumerable<Face> faces) { this.faces = faces.ToList(); }

        public FaceArray Faces => new FaceArray(faces);

        /// <summary>Each edge once (the two faces' copies of an edge count as one).</summary>
        public EdgeArray Edges
        {
            get
            {
                var result = new List<Edge>();
                foreach (var e in faces.SelectMany(f => f.AllEdges()))
                {
                    XYZ a = e.Curve.GetEndPoint(0), b = e.Curve.GetEndPoint(1), m = e.Curve.Evaluate(0.5, true);
                    if (!result.Any(r => r.Curve.Evaluate(0.5, true).IsAlmostEqualTo(m, 1e-6)
                        && ((r.Curve.GetEndPoint(0).IsAlmostEqualTo(a, 1e-6) && r.Curve.GetEndPoint(1).IsAlmostEqualTo(b, 1e-6))
                            || (r.Curve.GetEndPoint(0).IsAlmostEqualTo(b, 1e-6) && r.Curve.GetEndPoint(1).IsAlmostEqualTo(a, 1e-6)))))
                        result.Add(e);
                }
                return new EdgeArray(result);
            }
        }

        /// <summary>The faces' triangles, counter-clockwise about the outward normals.</summary>
        internal List<XYZ[]> Triangles
        {
            get
            {
                if (triangles == null)
                {
                    triangles = new List<XYZ[]>();
                    foreach (var f in faces)
                    {
                        var m = f.Triangulate();
                        for (int i = 0; i < m.NumTriangles; i++)
                        {
                            var t = m.get_Triangle(i);
                            triangles.Add(new[] { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) });
                        }
                    }
                }
                return triangles;
            }
        }

        /// <summary>The volume by the divergence theorem over the faces: exact for planar faces and
        /// cylinder pieces.</summary>
        public double Volume => Math.Abs(faces.Sum(f => f.PositionFlux)) / 3;

        internal IEnumerable<XYZ> Points() => faces.SelectMany(f => f.AllEdges()).SelectMany(e => e.Curve.Tessellate());

        public BoundingBoxXYZ GetBoundingBox() => BoundingBoxXYZ.Around(Points()) ?? new BoundingBoxXYZ();

        internal Solid Mapped(Transform transform) => new Solid(faces.Select(f => f.Mapped(transform)));

        internal Solid WithOwner(Element owner)
        {
            foreach (var f in faces)
            {
                f.Owner = owner;
                if (f.GeneratingId == null) f.GeneratingId = owner.Id;
            }
            return this;
        }
    }

    public static class SolidUtils
    {
        /// <summary>The lumps of a solid: faces joined through shared edges stay together.</summary>
        public static IList<Solid> SplitVolumes(Solid solid)
        {
            var faces = solid.faces;
            var parent = Enumerable.Range(0, faces.Count).ToArray();
            int Find(int i) => parent[i] == i ? i : parent[i] = Find(parent[i]);
            var byEdge = new Dictionary<string, int>();
            for (int i = 0; i < faces.Count; i++)
                foreach (var e in faces[i].AllEdges())
                {
                    var ends = new[] { Key(e.Curve.GetEndPoint(0)), Key(e.Curve.GetEndPoint(1)) }.OrderBy(k => k, StringComparer.Ordinal).ToArray();
                    string key = ends[0] + "|" + ends[1] + "|" + Key(e.Curve.Evaluate(0.5, true));
                    if (byEdge.TryGetValue(key, out int other)) parent[Find(i)] = Find(other);
                    else byEdge[key] = i;
                }
            return Enumerable.Range(0, faces.Count).GroupBy(Find)
                .Select(g => new Solid(g.Select(i => faces[i].Mapped(Transform.Identity))))
                .ToList();
        }

        private static string Key(XYZ p) => $"{Math.Round(p.X, 5)},{Math.Round(p.Y, 5)},{Math.Round(p.Z, 5)}";
    }

    /// <summary>The geometry of an element: solids, curves, meshes and instances of a symbol.</summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }

        public GeometryElement GetTransformed(Transform transform) =>
            new GeometryElement(objects.Select(o => Transformed(o, transform)));

        internal static GeometryObject Transformed(GeometryObject o, Transform transform)
        {
            switch (o)
            {
                case Solid s: return s.Mapped(transform);
                case Curve c: return c.CreateTransformed(transform);
                case Mesh m: return m.get_Transformed(transform);
                case GeometryInstance gi: return new GeometryInstance(gi.symbolGeometry, transform.Multiply(gi.Transform));
                default: return o;
            }
        }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }

    /// <summary>A symbol's geometry placed by a transform.</summary>
    public class GeometryInstance : GeometryObject
    {
        internal readonly GeometryElement symbolGeometry;

        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            this.symbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public Transform Transform { get; }

        public GeometryElement GetSymbolGeometry() => symbolGeometry.GetTransformed(Transform.Identity);

        public GeometryElement GetInstanceGeometry() => symbolGeometry.GetTransformed(Transform);
    }
}
