// Part of the Revit API stand-in (Autodesk.Revit.DB): how the stand-in makes solids (extrusions of
// curve profiles, polyhedra from face loops) and judges two solids against each other (not part of
// the API). Intersections are judged on faces and boxes: exactly by separating axes when both solids
// are convex, otherwise by points inside and edges crossing faces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A profile curve and the element whose faces it makes (null: the owner itself).</summary>
    internal class ProfileCurve
    {
        public ProfileCurve(Curve curve, ElementId source = null)
        {
            Curve = curve;
            Source = source;
        }

        public Curve Curve { get; }

        public ElementId Source { get; }
    }

    internal static class SolidBuilder
    {
        /// <summary>Loops of points as lines (closed; repeated points dropped).</summary>
        public static List<ProfileCurve> PolyLoop(IList<XYZ> points, ElementId source = null)
        {
            var pts = new List<XYZ>();
            foreach (var p in points)
                if (pts.Count == 0 || !pts[pts.Count - 1].IsAlmostEqualTo(p, 1e-6)) pts.Add(p);
            if (pts.Count > 1 && pts[0].IsAlmostEqualTo(pts[pts.Count - 1], 1e-6)) pts.RemoveAt(pts.Count - 1);
            return pts.Select((p, i) => new ProfileCurve(Line.CreateBound(p, pts[(i + 1) % pts.Count]), source)).ToList();
        }

        private static List<XYZ> LoopPoints(IEnumerable<ProfileCurve> loop) =>
            loop.SelectMany(c => { var t = c.Curve.Tessellate(); return t.Take(t.Count - 1); }).ToList();

        private static List<ProfileCurve> Reverse(List<ProfileCurve> loop) =>
            loop.AsEnumerable().Reverse().Select(c => new ProfileCurve(c.Curve.CreateReversed(), c.Source)).ToList();

        /// <summary>A prism: the planar profile (an outer loop and holes) swept along a direction
        /// by a distance. The profile is the bottom face, its copy the top face; each profile curve
        /// makes a side face (planar for lines, cylindrical for arcs round the direction).</summary>
        public static Solid Extrude(IList<List<ProfileCurve>> loops, XYZ direction, double distance)
        {
            XYZ dir = direction.Normalize();
            if (distance < 0) { dir = dir.Negate(); distance = -distance; }
            var ordered = loops.OrderByDescending(l => Polygon.Newell(LoopPoints(l)).GetLength()).ToList();
            var oriented = new List<List<ProfileCurve>>();
            for (int i = 0; i < ordered.Count; i++)
            {
                bool ccw = Polygon.Newell(LoopPoints(ordered[i])).DotProduct(dir) > 0;
                // The outer loop runs counter-clockwise about the direction, holes clockwise.
                oriented.Add(ccw == (i == 0) ? ordered[i] : Reverse(ordered[i]));
            }
            var faces = new List<Face>();
            Transform shift = Transform.CreateTranslation(dir * distance);
            faces.Add(PlanarFace.Create(oriented.Select(l => Reverse(l).Select(c => c.Curve).ToList()).ToList(), dir.Negate()));
            faces.Add(PlanarFace.Create(oriented.Select(l => l.Select(c => c.Curve.CreateTransformed(shift)).ToList()).ToList(), dir));
            foreach (var loop in oriented)
                foreach (var pc in loop)
                    faces.AddRange(SideFaces(pc, dir, distance, shift));
            return new Solid(faces);
        }

        private static IEnumerable<Face> SideFaces(ProfileCurve pc, XYZ dir, double distance, Transform shift)
        {
            var c = pc.Curve;
            if (c is Arc arc && arc.Normal.CrossProduct(dir).GetLength() < 1e-9)
            {
                XYZ a = c.GetEndPoint(0), b = c.GetEndPoint(1);
                var face = new CylindricalFace(arc, dir, distance, arc.Normal.DotProduct(dir) > 0) { GeneratingId = pc.Source };
                face.SetLoops(new[] { new List<Curve> { c, Line.CreateBound(b, shift.OfPoint(b)), c.CreateTransformed(shift).CreateReversed(), Line.CreateBound(shift.OfPoint(a), a) } });
                yield return face;
                yield break;
            }
            var pts = c is Line ? new List<XYZ> { c.GetEndPoint(0), c.GetEndPoint(1) } : c.Tessellate().ToList();
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                XYZ a = pts[i], b = pts[i + 1];
                XYZ normal = (b - a).CrossProduct(dir).Normalize();
                var face = PlanarFace.Create(new[] { new List<Curve> { Line.CreateBound(a, b), Line.CreateBound(b, shift.OfPoint(b)), Line.CreateBound(shift.OfPoint(b), shift.OfPoint(a)), Line.CreateBound(shift.OfPoint(a), a) } }, normal);
                face.GeneratingId = pc.Source;
                yield return face;
            }
        }

        /// <summary>The solid with its points moved (planar faces of lines; faces stay planar when
        /// the points of each move within its plane or the face's shape allows).</summary>
        public static Solid MapPoints(Solid solid, Func<XYZ, XYZ> map)
        {
            var faces = solid.faces.Select(f =>
            {
                var loops = f.loops.Select(l => l.Select(e => (Curve)Line.CreateBound(map(e.Curve.GetEndPoint(0)), map(e.Curve.GetEndPoint(1)))).ToList()).ToList();
                var face = PlanarFace.Create(loops, Polygon.Newell(loops[0].Select(c => c.GetEndPoint(0)).ToList()).Normalize());
                face.GeneratingId = f.GeneratingId;
                return (Face)face;
            });
            return new Solid(faces);
        }

        /// <summary>A box from its corners in a frame.</summary>
        public static Solid Box(Transform frame, XYZ min, XYZ max)
        {
            var loop = new[] { new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) }
                .Select(frame.OfPoint).ToList();
            return Extrude(new List<List<ProfileCurve>> { PolyLoop(loop) }, frame.BasisZ, (max.Z - min.Z) * frame.BasisZ.GetLength());
        }

        /// <summary>A polyhedron from its faces, each an outer loop of points and holes; the faces
        /// are turned so that their normals point out of the solid.</summary>
        public static Solid Polyhedron(IList<List<List<XYZ>>> faceLoops)
        {
            var faces = new List<Face>();
            foreach (var loops in faceLoops)
            {
                var curveLoops = loops.Select(l => PolyLoop(l).Select(c => c.Curve).ToList()).Where(l => l.Count >= 3).ToList();
                if (curveLoops.Count == 0) continue;
                XYZ n = Polygon.Newell(loops[0]).Normalize();
                // Holes run the other way round the outer loop's normal.
                for (int i = 1; i < curveLoops.Count; i++)
                    if (Polygon.Newell(loops[i]).DotProduct(n) > 0) curveLoops[i] = curveLoops[i].AsEnumerable().Reverse().Select(c => c.CreateReversed()).ToList();
                faces.Add(PlanarFace.Create(curveLoops, n));
            }
            var probe = new Solid(faces);
            var tris = probe.Triangles;
            var result = new List<Face>();
            foreach (var f in faces)
            {
                var m = f.Triangulate();
                if (m.NumTriangles == 0) { result.Add(f); continue; }
                var t = m.get_Triangle(0);
                XYZ centre = (t.get_Vertex(0) + t.get_Vertex(1) + t.get_Vertex(2)) / 3;
                XYZ normal = f.ComputeNormal(UV.Zero);
                double size = Math.Max(1e-4, Math.Sqrt(m.SurfaceArea) * 1e-3);
                result.Add(SolidMath.Inside(centre + normal * size, tris) ? f.Flipped() : f);
            }
            return new Solid(result);
        }
    }

    internal static class SolidMath
    {
        private static readonly XYZ Ray = new XYZ(0.5773502691896258, 0.5773891, 0.5772998).Normalize();

        /// <summary>Parity of the crossings of a ray from the point with the triangles.</summary>
        public static bool Inside(XYZ point, List<XYZ[]> triangles)
        {
            int count = 0;
            foreach (var t in triangles)
                if (RayHits(point, Ray, t)) count++;
            return count % 2 == 1;
        }

        private static bool RayHits(XYZ o, XYZ d, XYZ[] t)
        {
            XYZ e1 = t[1] - t[0], e2 = t[2] - t[0];
            XYZ p = d.CrossProduct(e2);
            double det = e1.DotProduct(p);
            if (Math.Abs(det) < 1e-15) return false;
            XYZ s = o - t[0];
            double u = s.DotProduct(p) / det;
            if (u < 0 || u > 1) return false;
            XYZ q = s.CrossProduct(e1);
            double v = d.DotProduct(q) / det;
            if (v < 0 || u + v > 1) return false;
            return e2.DotProduct(q) / det > 0;
        }

        private static double DistanceToTriangle(XYZ p, XYZ[] t)
        {
            XYZ n = (t[1] - t[0]).CrossProduct(t[2] - t[0]);
            double len = n.GetLength();
            if (len > 1e-15)
            {
                n = n / len;
                XYZ q = p - n * (p - t[0]).DotProduct(n);
                bool inside = true;
                for (int i = 0; i < 3 && inside; i++)
                    if ((t[(i + 1) % 3] - t[i]).CrossProduct(q - t[i]).DotProduct(n) < 0) inside = false;
                if (inside) return p.DistanceTo(q);
            }
            double best = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                XYZ a = t[i], b = t[(i + 1) % 3], ab = b - a;
                double l2 = ab.DotProduct(ab);
                double s = l2 < 1e-300 ? 0 : Math.Max(0, Math.Min(1, (p - a).DotProduct(ab) / l2));
                best = Math.Min(best, p.DistanceTo(a + ab * s));
            }
            return best;
        }

        /// <summary>Inside the solid and farther than the tolerance from its boundary.</summary>
        public static bool StrictlyInside(XYZ point, Solid solid, double tol) =>
            Inside(point, solid.Triangles) && solid.Triangles.All(t => DistanceToTriangle(point, t) > tol);

        private static bool IsConvex(Solid s, double tol)
        {
            var pts = s.Triangles.SelectMany(t => t).ToList();
            foreach (var t in s.Triangles)
            {
                XYZ n = (t[1] - t[0]).CrossProduct(t[2] - t[0]).Normalize();
                if (n.IsZeroLength()) continue;
                if (pts.Any(p => (p - t[0]).DotProduct(n) > tol)) return false;
            }
            return true;
        }

        /// <summary>True when the solids share volume (more than touching).</summary>
        public static bool Intersects(Solid a, Solid b, double tol = 1e-6)
        {
            if (a.Triangles.Count == 0 || b.Triangles.Count == 0) return false;
            BoundingBoxXYZ ba = a.GetBoundingBox(), bb = b.GetBoundingBox();
            if (!new Outline(ba.Min, ba.Max).Intersects(new Outline(bb.Min, bb.Max), -tol)) return false;
            if (IsConvex(a, tol) && IsConvex(b, tol)) return SeparatingAxes(a, b, tol);
            return Crosses(a, b, tol) || Crosses(b, a, tol);
        }

        private static bool SeparatingAxes(Solid a, Solid b, double tol)
        {
            var pa = a.Triangles.SelectMany(t => t).ToList();
            var pb = b.Triangles.SelectMany(t => t).ToList();
            var axes = new List<XYZ>();
            void AddAxis(XYZ v)
            {
                v = v.Normalize();
                if (v.IsZeroLength() || axes.Any(x => Math.Abs(Math.Abs(x.DotProduct(v)) - 1) < 1e-9)) return;
                axes.Add(v);
            }
            foreach (var t in a.Triangles.Concat(b.Triangles)) AddAxis((t[1] - t[0]).CrossProduct(t[2] - t[0]));
            var ea = a.faces.SelectMany(f => f.AllEdges()).Where(e => e.Curve is Line).Select(e => ((Line)e.Curve).Direction).ToList();
            var eb = b.faces.SelectMany(f => f.AllEdges()).Where(e => e.Curve is Line).Select(e => ((Line)e.Curve).Direction).ToList();
            foreach (var da in ea) foreach (var db in eb) AddAxis(da.CrossProduct(db));
            foreach (var axis in axes)
            {
                double a0 = pa.Min(p => p.DotProduct(axis)), a1 = pa.Max(p => p.DotProduct(axis));
                double b0 = pb.Min(p => p.DotProduct(axis)), b1 = pb.Max(p => p.DotProduct(axis));
                if (a1 <= b0 + tol || b1 <= a0 + tol) return false;
            }
            return true;
        }

        /// <summary>Some vertex of a lies strictly inside b, or an edge of a, moved a little into
        /// a (so that edges lying on b's faces count too), has an end inside b or passes through a
        /// face of b.</summary>
        private static bool Crosses(Solid a, Solid b, double tol)
        {
            foreach (var p in a.Triangles.SelectMany(t => t).Distinct())
                if (StrictlyInside(p, b, tol)) return true;
            double nudge = tol * 20;
            foreach (var f in a.faces)
                foreach (var e in f.AllEdges())
                {
                    var pts = e.Curve.Tessellate();
                    for (int i = 0; i + 1 < pts.Count; i++)
                    {
                        XYZ n = f.ComputeNormal(f.ToUV(pts[i]));
                        XYZ inward = (n.CrossProduct(pts[i + 1] - pts[i]).Normalize() - n) * nudge;
                        XYZ p = pts[i] + inward, q = pts[i + 1] + inward;
                        if (StrictlyInside(p, b, tol) || StrictlyInside(q, b, tol)) return true;
                        if (b.faces.Any(g => SegmentThroughFace(p, q, g, tol))) return true;
                    }
                }
            return false;
        }

        private static bool SegmentThroughFace(XYZ p, XYZ q, Face face, double tol)
        {
            if (face is PlanarFace pf)
            {
                double dp = (p - pf.Origin).DotProduct(pf.FaceNormal), dq = (q - pf.Origin).DotProduct(pf.FaceNormal);
                if (!((dp > tol && dq < -tol) || (dp < -tol && dq > tol))) return false;
                UV uv = pf.ToUV(p + (q - p) * (dp / (dp - dq)));
                var loops = pf.UVLoops();
                return Polygon.Inside(uv, loops) && Polygon.DistanceToBoundary(uv, loops) > tol;
            }
            var m = face.Triangulate();
            for (int i = 0; i < m.NumTriangles; i++)
            {
                var t = m.get_Triangle(i);
                if (SegmentThroughTriangle(p, q, new[] { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) }, tol)) return true;
            }
            return false;
        }

        private static bool SegmentThroughTriangle(XYZ p, XYZ q, XYZ[] t, double tol)
        {
            XYZ n = (t[1] - t[0]).CrossProduct(t[2] - t[0]);
            double len = n.GetLength();
            if (len < 1e-15) return false;
            n = n / len;
            double dp = (p - t[0]).DotProduct(n), dq = (q - t[0]).DotProduct(n);
            if (!((dp > tol && dq < -tol) || (dp < -tol && dq > tol))) return false;
            XYZ x = p + (q - p) * (dp / (dp - dq));
            for (int i = 0; i < 3; i++)
                if ((x - t[i]).DotProduct(n.CrossProduct(t[(i + 1) % 3] - t[i]).Normalize()) < 0) return false;
            return true;
        }
    }
}
