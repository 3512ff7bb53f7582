// Stand-in for Autodesk.Revit.DB.Edge, EdgeArray, EdgeArrayArray, Face, PlanarFace, CylindricalFace,
// FaceArray, Mesh and MeshTriangle (Revit API): the bounded faces of solids. A face's edge loops run
// counter-clockwise about its outward normal (outer loop) and clockwise (holes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly Curve curve;

        internal Edge(Curve curve, Face face)
        {
            this.curve = curve;
            Face = face;
        }

        internal Face Face { get; set; }

        internal Curve Curve => curve;

        public Curve AsCurve() => curve.Clone();

        internal Edge Mapped(Transform t, Face face) => new Edge(curve.CreateTransformed(t), face);
    }

    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> items;

        internal EdgeArray(IEnumerable<Edge> edges) { items = edges.ToList(); }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        private readonly List<EdgeArray> items;

        internal EdgeArrayArray(IEnumerable<EdgeArray> loops) { items = loops.ToList(); }

        public int Size => items.Count;

        public EdgeArray this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Face : GeometryObject
    {
        internal List<List<Edge>> loops = new List<List<Edge>>();

        /// <summary>The element whose geometry holds the face.</summary>
        internal Element Owner { get; set; }

        /// <summary>The element that made the face (an insert for the faces of its hole).</summary>
        internal ElementId GeneratingId { get; set; }

        internal IEnumerable<Edge> AllEdges() => loops.SelectMany(l => l);

        public EdgeArrayArray EdgeLoops => new EdgeArrayArray(loops.Select(l => new EdgeArray(l)));

        /// <summary>
        /// This stub gives a reference whenever the face has an owner, while Revit gives null
        /// unless the geometry was fetched with ComputeReferences set in its Options.
        /// </summary>
        public Reference Reference => Owner == null ? null : new Reference(Owner.Id, this);

        public abstract double Area { get; }

        /// <summary>The flux of the position vector through the face (its integral of p·n).</summary>
        internal abstract double PositionFlux { get; }

        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            var result = new List<CurveLoop>();
            foreach (var loop in loops)
            {
                var cl = new CurveLoop();
                foreach (var e in loop) cl.Append(e.AsCurve());
                result.Add(cl);
            }
            return result;
        }

        /// <summary>The point at the face's UV.</summary>
        public abstract XYZ Evaluate(UV @params);

        /// <summary>The outward unit normal at the UV.</summary>
        public abstract XYZ ComputeNormal(UV point);

        /// <summary>The UV of a point on the face's surface.</summary>
        internal abstract UV ToUV(XYZ point);

        /// <summary>The edge loops tessellated into UV polygons.</summary>
        internal List<List<UV>> UVLoops()
        {
            return loops.Select(loop =>
            {
                var pts = new List<UV>();
                foreach (var e in loop)
                {
                    var t = e.Curve.Tessellate();
                    for (int i = 0; i < t.Count - 1; i++) pts.Add(ToUV(t[i]));
                }
                return pts;
            }).ToList();
        }

        public bool IsInside(UV point)
        {
            var uv = UVLoops();
            return Polygon.Inside(point, uv) || Polygon.DistanceToBoundary(point, uv) < 1e-9;
        }

        /// <summary>The surface point nearest to the point (no bounds).</summary>
        internal abstract XYZ Nearest(XYZ point);

        /// <summary>The nearest point of the face when the point's foot on the surface lies
        /// within the face's bounds; otherwise null.</summary>
        public IntersectionResult Project(XYZ point)
        {
            XYZ q = Nearest(point);
            if (q == null) return null;
            UV uv = ToUV(q);
            if (!IsInside(uv)) return null;
            return new IntersectionResult(q, 0, q.DistanceTo(point), uv);
        }

        public BoundingBoxUV GetBoundingBox()
        {
            var uv = UVLoops().SelectMany(l => l).ToList();
            return new BoundingBoxUV(uv.Min(p => p.U), uv.Min(p => p.V), uv.Max(p => p.U), uv.Max(p => p.V));
        }

        public Mesh Triangulate() => Triangulate(0.5);

        public abstract Mesh Triangulate(double levelOfDetail);

        internal abstract Face Mapped(Transform transform);

        /// <summary>Copies the bookkeeping and the mapped edge loops onto a mapped face.</summary>
        internal T MapInto<T>(T face, Transform transform) where T : Face
        {
            face.Owner = Owner;
            face.GeneratingId = GeneratingId;
            face.loops = loops.Select(l => l.Select(e => e.Mapped(transform, face)).ToList()).ToList();
            // A mirror turns the loops round; reversing them keeps them counter-clockwise.
            if (transform.HasReflection)
                face.loops = face.loops.Select(l => l.AsEnumerable().Reverse().Select(e => new Edge(e.Curve.CreateReversed(), face)).ToList()).ToList();
            return face;
        }

        internal void SetLoops(IEnumerable<IEnumerable<Curve>> curveLoops)
        {
            loops = curveLoops.Select(l => l.Select(c => new Edge(c, this)).ToList()).ToList();
        }

        /// <summary>The face reversed: loops run the other way round the opposite normal.</summary>
        internal abstract Face Flipped();

        protected List<List<Curve>> ReversedLoops() =>
            loops.Select(l => l.AsEnumerable().Reverse().Select(e => e.Curve.CreateReversed()).ToList()).ToList();
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ origin, XYZ xVector, XYZ normal)
        {
            Origin = origin;
            FaceNormal = normal.Normalize();
            XVector = (xVector - FaceNormal * xVector.DotProduct(FaceNormal)).Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
        }

        /// <summary>A planar face bounded by curve loops; the normal is the outer loop's
        /// (counter-clockwise) one.</summary>
        internal static PlanarFace Create(IList<List<Curve>> curveLoops, XYZ normal)
        {
            var first = curveLoops[0][0];
            XYZ origin = first.GetEndPoint(0);
            XYZ x = first.GetEndPoint(1) - origin;
            if (x.CrossProduct(normal).GetLength() < 1e-9 * Math.Max(1, x.GetLength())) x = first.ComputeDerivatives(0, true).BasisX;
            if (x.CrossProduct(normal).GetLength() < 1e-9) x = Plane.CreateByNormalAndOrigin(normal, origin).XVec;
            var face = new PlanarFace(origin, x, normal);
            face.SetLoops(curveLoops);
            return face;
        }

        public XYZ Origin { get; }

        public XYZ XVector { get; }

        public XYZ YVector { get; }

        public XYZ FaceNormal { get; }

        public override XYZ Evaluate(UV @params) => Origin + XVector * @params.U + YVector * @params.V;

        public override XYZ ComputeNormal(UV point) => FaceNormal;

        internal override UV ToUV(XYZ point)
        {
            XYZ d = point - Origin;
            return new UV(d.DotProduct(XVector), d.DotProduct(YVector));
        }

        internal override XYZ Nearest(XYZ point) => point - FaceNormal * (point - Origin).DotProduct(FaceNormal);

        /// <summary>The area: the polygon of the edge ends plus the circular segments of arcs.</summary>
        public override double Area
        {
            get
            {
                double area = 0;
                foreach (var loop in loops)
                {
                    var pts = new List<UV>();
                    foreach (var e in loop)
                    {
                        var c = e.Curve;
                        if (c is Line || c is Arc) pts.Add(ToUV(c.GetEndPoint(0)));
                        else
                        {
                            var t = c.Tessellate();
                            for (int i = 0; i < t.Count - 1; i++) pts.Add(ToUV(t[i]));
                        }
                        if (c is Arc arc)
                        {
                            double theta = arc.p1 - arc.p0;
                            double segment = arc.Radius * arc.Radius / 2 * (theta - Math.Sin(theta));
                            area += arc.Normal.DotProduct(FaceNormal) > 0 ? segment : -segment;
                        }
                    }
                    area += Polygon.SignedArea(pts);
                }
                return Math.Abs(area);
            }
        }

        internal override double PositionFlux => Origin.DotProduct(FaceNormal) * Area;

        /// <summary>
        /// The level of detail is ignored here and the mesh comes from the tessellated edge loops
        /// alone, while Revit uses the level to set how fine the triangulation is.
        /// </summary>
        public override Mesh Triangulate(double levelOfDetail)
        {
            var uv = UVLoops();
            var all = uv.SelectMany(l => l).ToList();
            var tris = Polygon.Triangulate(uv);
            return new Mesh(all.Select(p => Evaluate(p)).ToList(), tris);
        }

        internal override Face Mapped(Transform transform)
        {
            return MapInto(new PlanarFace(transform.OfPoint(Origin), transform.OfVector(XVector), transform.OfVector(FaceNormal)), transform);
        }

        internal override Face Flipped()
        {
            var face = new PlanarFace(Origin, XVector, FaceNormal.Negate()) { Owner = Owner, GeneratingId = GeneratingId };
            face.SetLoops(ReversedLoops());
            return face;
        }
    }

    /// <summary>A piece of a cylinder: an arc (centre, radius, X/Y directions, angles) swept
    /// along the axis by a height. The normal points away from the axis (or towards it).</summary>
    public class CylindricalFace : Face
    {
        private readonly XYZ xDir, yDir;
        private readonly double a0, a1, height;
        private readonly int sign;

        internal CylindricalFace(Arc arc, XYZ axis, double height, bool outward)
        {
            Origin = arc.Center;
            Radius = arc.Radius;
            xDir = arc.XDirection;
            yDir = arc.YDirection;
            Axis = axis.Normalize();
            a0 = arc.p0;
            a1 = arc.p1;
            this.height = height;
            sign = outward ? 1 : -1;
        }

        private CylindricalFace(XYZ origin, double radius, XYZ x, XYZ y, XYZ axis, double a0, double a1, double height, int sign)
        {
            Origin = origin;
            Radius = radius;
            xDir = x;
            yDir = y;
            Axis = axis;
            this.a0 = a0;
            this.a1 = a1;
            this.height = height;
            this.sign = sign;
        }

        public XYZ Origin { get; }

        public XYZ Axis { get; }

        internal double Radius { get; }

        public override double Area => Radius * (a1 - a0) * height;

        /// <summary>p·n is the radius plus the origin's part along the radial direction.</summary>
        internal override double PositionFlux =>
            sign * Radius * height * (Origin.DotProduct(xDir) * (Math.Sin(a1) - Math.Sin(a0)) - Origin.DotProduct(yDir) * (Math.Cos(a1) - Math.Cos(a0)) + Radius * (a1 - a0));

        private double AngleOf(XYZ v)
        {
            double a = Arc.Angle(v, xDir, yDir);
            while (a < a0 - 1e-9) a += 2 * Math.PI;
            return a;
        }

        public override XYZ Evaluate(UV @params) =>
            Origin + xDir * (Radius * Math.Cos(@params.U)) + yDir * (Radius * Math.Sin(@params.U)) + Axis * @params.V;

        public override XYZ ComputeNormal(UV point) => (xDir * Math.Cos(point.U) + yDir * Math.Sin(point.U)) * sign;

        internal override UV ToUV(XYZ point)
        {
            XYZ w = point - Origin;
            return new UV(AngleOf(w - Axis * w.DotProduct(Axis)), w.DotProduct(Axis));
        }

        internal override XYZ Nearest(XYZ point)
        {
            XYZ w = point - Origin;
            double s = w.DotProduct(Axis);
            XYZ radial = w - Axis * s;
            if (radial.IsZeroLength()) return null;
            return Origin + Axis * s + radial.Normalize() * Radius;
        }

        public override Mesh Triangulate(double levelOfDetail)
        {
            // The level of detail is ignored here too: the arc is cut into equal steps of at most
            // five degrees (π/36), so the number of strips depends only on the swept angle, while
            // Revit varies the density with the level.
            int n = Math.Max(2, (int)Math.Ceiling((a1 - a0) / (Math.PI / 36)));
            var pts = new List<XYZ>();
            for (int i = 0; i <= n; i++)
            {
                double t = a0 + (a1 - a0) * i / n;
                pts.Add(Evaluate(new UV(t, 0)));
                pts.Add(Evaluate(new UV(t, height)));
            }
            var tris = new List<int[]>();
            for (int i = 0; i < n; i++)
            {
                int b0 = 2 * i, t0 = 2 * i + 1, b1 = 2 * i + 2, t1 = 2 * i + 3;
                // (b0, b1, t1) turns about (X × Y)·Axis times the radial direction; the triangles
                // turn counter-clockwise about the face's normal.
                bool reverse = (sign > 0) != (xDir.CrossProduct(yDir).DotProduct(Axis) > 0);
                if (!reverse) { tris.Add(new[] { b0, b1, t1 }); tris.Add(new[] { b0, t1, t0 }); }
                else { tris.Add(new[] { b0, t1, b1 }); tris.Add(new[] { b0, t0, t1 }); }
            }
            return new Mesh(pts, tris);
        }

        internal override Face Mapped(Transform transform)
        {
            XYZ x = transform.OfVector(xDir), y = transform.OfVector(yDir), z = transform.OfVector(Axis);
            double s = x.GetLength();
            return MapInto(new CylindricalFace(transform.OfPoint(Origin), Radius * s, x / s, y / s, z.Normalize(), a0, a1, height * z.GetLength(), sign), transform);
        }

        internal override Face Flipped()
        {
            var face = new CylindricalFace(Origin, Radius, xDir, yDir, Axis, a0, a1, height, -sign) { Owner = Owner, GeneratingId = GeneratingId };
            face.SetLoops(ReversedLoops());
            return face;
        }
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> items;

        internal FaceArray(IEnumerable<Face> faces) { items = faces.ToList(); }

        public int Size => items.Count;

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Triangles over a list of vertices.</summary>
    public class Mesh : GeometryObject
    {
        private readonly List<XYZ> vertices;
        private readonly List<int[]> triangles;

        internal Mesh(List<XYZ> vertices, List<int[]> triangles)
        {
            this.vertices = vertices;
            this.triangles = triangles;
        }

        public IList<XYZ> Vertices => vertices.ToList();

        public int NumTriangles => triangles.Count;

        public MeshTriangle get_Triangle(int index) => new MeshTriangle(this, triangles[index]);

        public double SurfaceArea => triangles.Sum(t => (vertices[t[1]] - vertices[t[0]]).CrossProduct(vertices[t[2]] - vertices[t[0]]).GetLength() / 2);

        public Mesh get_Transformed(Transform transform) => new Mesh(vertices.Select(transform.OfPoint).ToList(), triangles);

        internal XYZ Vertex(int index) => vertices[index];
    }

    public class MeshTriangle
    {
        private readonly Mesh mesh;
        private readonly int[] indices;

        internal MeshTriangle(Mesh mesh, int[] indices)
        {
            this.mesh = mesh;
            this.indices = indices;
        }

        public XYZ get_Vertex(int index) => mesh.Vertex(indices[index]);
    }
}
