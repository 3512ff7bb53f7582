// Part of the Revit API stand-in (Autodesk.Revit.DB): the plane-polygon and curve-intersection
// arithmetic behind the geometry classes (not part of the API).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Polygons in a plane: normals, areas, point tests and triangulation.</summary>
    internal static class Polygon
    {
        /// <summary>Newell's normal of a closed polygon: its length is twice the area, and the
        /// polygon runs counter-clockwise about it.</summary>
        public static XYZ Newell(IList<XYZ> pts)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ a = pts[i], b = pts[(i + 1) % pts.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z);
        }

        public static double SignedArea(IList<UV> loop)
        {
            double a = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                UV p = loop[i], q = loop[(i + 1) % loop.Count];
                a += p.U * q.V - q.U * p.V;
            }
            return a / 2;
        }

        /// <summary>Even-odd test over all loops (outer and holes).</summary>
        public static bool Inside(UV p, IList<List<UV>> loops)
        {
            bool inside = false;
            foreach (var loop in loops)
                for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
                {
                    UV a = loop[i], b = loop[j];
                    if ((a.V > p.V) != (b.V > p.V) && p.U < (b.U - a.U) * (p.V - a.V) / (b.V - a.V) + a.U)
                        inside = !inside;
                }
            return inside;
        }

        public static double DistanceToSegment(UV p, UV a, UV b)
        {
            UV ab = b - a;
            double len2 = ab.DotProduct(ab);
            double t = len2 < 1e-300 ? 0 : Math.Max(0, Math.Min(1, (p - a).DotProduct(ab) / len2));
            return (a + ab * t).DistanceTo(p);
        }

        public static double DistanceToBoundary(UV p, IList<List<UV>> loops)
        {
            double best = double.MaxValue;
            foreach (var loop in loops)
                for (int i = 0; i < loop.Count; i++)
                    best = Math.Min(best, DistanceToSegment(p, loop[i], loop[(i + 1) % loop.Count]));
            return best;
        }

        /// <summary>Triangles (index triples into the loops' points taken in order) of a region
        /// bounded by an outer loop (counter-clockwise) and holes (clockwise), by ear clipping
        /// after bridging each hole to the outer loop.</summary>
        public static List<int[]> Triangulate(IList<List<UV>> loops)
        {
            var pts = new List<UV>();
            var indexLoops = new List<List<int>>();
            foreach (var loop in loops)
            {
                var idx = new List<int>();
                foreach (var p in loop) { idx.Add(pts.Count); pts.Add(p); }
                indexLoops.Add(idx);
            }
            if (indexLoops.Count == 0) return new List<int[]>();
            var outer = indexLoops.OrderByDescending(l => Math.Abs(SignedArea(l.Select(i => pts[i]).ToList()))).First();
            var ring = new List<int>(outer);
            if (SignedArea(ring.Select(i => pts[i]).ToList()) < 0) ring.Reverse();
            var holes = indexLoops.Where(l => l != outer).Select(l =>
            {
                var h = new List<int>(l);
                if (SignedArea(h.Select(i => pts[i]).ToList()) > 0) h.Reverse();
                return h;
            }).OrderByDescending(h => h.Max(i => pts[i].U)).ToList();
            for (int i = 0; i < holes.Count; i++) Bridge(ring, holes[i], holes.Skip(i + 1).ToList(), pts);
            return EarClip(ring, pts);
        }

        /// <summary>Joins a hole to the ring by a cut from the hole's rightmost point to the
        /// nearest ring point it sees, preferring points to its right.</summary>
        private static void Bridge(List<int> ring, List<int> hole, List<List<int>> others, List<UV> pts)
        {
            int hi = 0;
            for (int i = 1; i < hole.Count; i++) if (pts[hole[i]].U > pts[hole[hi]].U) hi = i;
            UV h = pts[hole[hi]];
            var loops = new List<List<int>> { ring, hole };
            loops.AddRange(others);
            int best = Enumerable.Range(0, ring.Count)
                .Where(i => Visible(h, pts[ring[i]], loops, pts))
                .OrderBy(i => pts[ring[i]].U >= h.U ? 0 : 1)
                .ThenBy(i => pts[ring[i]].DistanceTo(h))
                .DefaultIfEmpty(-1).First();
            if (best < 0) best = Enumerable.Range(0, ring.Count).OrderBy(i => pts[ring[i]].DistanceTo(h)).First();
            var insert = new List<int>();
            for (int k = 0; k <= hole.Count; k++) insert.Add(hole[(hi + k) % hole.Count]);
            insert.Add(ring[best]);
            ring.InsertRange(best + 1, insert);
        }

        /// <summary>The segment meets no edge and passes through no other point of the loops.</summary>
        private static bool Visible(UV a, UV b, List<List<int>> loops, List<UV> pts)
        {
            foreach (var loop in loops)
                for (int i = 0; i < loop.Count; i++)
                {
                    UV p = pts[loop[i]], q = pts[loop[(i + 1) % loop.Count]];
                    if (!p.IsAlmostEqualTo(a) && !p.IsAlmostEqualTo(b) && DistanceToSegment(p, a, b) < 1e-9) return false;
                    if (p.IsAlmostEqualTo(a) || p.IsAlmostEqualTo(b) || q.IsAlmostEqualTo(a) || q.IsAlmostEqualTo(b)) continue;
                    if (SegmentsCross(a, b, p, q)) return false;
                }
            return true;
        }

        private static double Cross(UV o, UV a, UV b) => (a.U - o.U) * (b.V - o.V) - (a.V - o.V) * (b.U - o.U);

        private static bool SegmentsCross(UV a, UV b, UV c, UV d)
        {
            double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        private static List<int[]> EarClip(List<int> ring, List<UV> pts)
        {
            var tris = new List<int[]>();
            var v = new List<int>(ring);
            int guard = 0;
            while (v.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < v.Count; i++)
                {
                    int a = v[(i + v.Count - 1) % v.Count], b = v[i], c = v[(i + 1) % v.Count];
                    double cr = Cross(pts[a], pts[b], pts[c]);
                    if (cr <= 1e-14) continue;
                    bool ear = true;
                    for (int k = 0; k < v.Count && ear; k++)
                    {
                        int p = v[k];
                        if (p == a || p == b || p == c) continue;
                        if (pts[p].IsAlmostEqualTo(pts[a]) || pts[p].IsAlmostEqualTo(pts[b]) || pts[p].IsAlmostEqualTo(pts[c])) continue;
                        if (Cross(pts[a], pts[b], pts[p]) >= 0 && Cross(pts[b], pts[c], pts[p]) >= 0 && Cross(pts[c], pts[a], pts[p]) >= 0) ear = false;
                    }
                    if (!ear) continue;
                    tris.Add(new[] { a, b, c });
                    v.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    // Degenerate rest (collinear points): drop the flattest vertex.
                    int worst = Enumerable.Range(0, v.Count).OrderBy(i => Math.Abs(Cross(pts[v[(i + v.Count - 1) % v.Count]], pts[v[i]], pts[v[(i + 1) % v.Count]]))).First();
                    v.RemoveAt(worst);
                }
            }
            if (v.Count == 3 && Cross(pts[v[0]], pts[v[1]], pts[v[2]]) > 1e-14) tris.Add(new[] { v[0], v[1], v[2] });
            return tris;
        }
    }

    /// <summary>Curve-curve intersection: exact for lines and arcs, by polylines otherwise.</summary>
    internal static class CurveIntersection
    {
        private const double Tol = Curve.Tol;

        public static SetComparisonResult Intersect(Curve a, Curve b, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            if (a is Line la && b is Line lb) return LineLine(la, lb, results);
            if (a is Line l1 && b is Arc a1) return LineArc(l1, a1, results, false);
            if (a is Arc a2 && b is Line l2) return LineArc(l2, a2, results, true);
            if (a is Arc a3 && b is Arc a4 && a3.Normal.CrossProduct(a4.Normal).GetLength() < 1e-9) return ArcArc(a3, a4, results);
            // For every pair other than line-line, line-arc and coplanar arc-arc (for example
            // non-coplanar arcs or any other curve type), crossings come from 128-segment
            // polylines refined by projection onto the second curve. Two crossings that fall
            // within one pair of segments give one hit, and a crossing whose polylines pass
            // farther apart than the tolerance is dropped. Revit intersects the curves themselves.
            return Generic(a, b, results);
        }

        private static bool InRange(Curve c, double t, double tol) => !c.IsBound || (t >= c.p0 - tol && t <= c.p1 + tol);

        private static void Add(IntersectionResultArray results, Curve a, double ta, double tb)
        {
            XYZ p = a.At(ta);
            for (int i = 0; i < results.Size; i++) if (results[i].XYZPoint.IsAlmostEqualTo(p, Tol)) return;
            results.Append(new IntersectionResult(p, ta, 0, new UV(ta, tb)));
        }

        private static SetComparisonResult LineLine(Line a, Line b, IntersectionResultArray results)
        {
            XYZ d1 = a.Direction, d2 = b.Direction, w = b.Origin - a.Origin;
            XYZ cross = d1.CrossProduct(d2);
            double c2 = cross.DotProduct(cross);
            if (c2 < 1e-18)
            {
                if ((w - d1 * w.DotProduct(d1)).GetLength() > Tol) return SetComparisonResult.Disjoint;
                if (!a.IsBound && !b.IsBound) return SetComparisonResult.Equal;
                double a0 = a.IsBound ? a.p0 : double.NegativeInfinity, a1 = a.IsBound ? a.p1 : double.PositiveInfinity;
                double b0 = double.NegativeInfinity, b1 = double.PositiveInfinity;
                if (b.IsBound)
                {
                    double s0 = (b.GetEndPoint(0) - a.Origin).DotProduct(d1), s1 = (b.GetEndPoint(1) - a.Origin).DotProduct(d1);
                    b0 = Math.Min(s0, s1);
                    b1 = Math.Max(s0, s1);
                }
                double lo = Math.Max(a0, b0), hi = Math.Min(a1, b1);
                if (hi < lo - Tol) return SetComparisonResult.Disjoint;
                double ToB(double s) => (a.At(s) - b.Origin).DotProduct(d2);
                if (hi - lo <= Tol)
                {
                    Add(results, a, lo, ToB(lo));
                    return SetComparisonResult.Overlap;
                }
                bool aInB = a0 >= b0 - Tol && a1 <= b1 + Tol, bInA = b0 >= a0 - Tol && b1 <= a1 + Tol;
                if (!double.IsInfinity(lo)) Add(results, a, lo, ToB(lo));
                if (!double.IsInfinity(hi)) Add(results, a, hi, ToB(hi));
                if (aInB && bInA) return SetComparisonResult.Equal;
                if (aInB) return SetComparisonResult.Subset;
                if (bInA) return SetComparisonResult.Superset;
                return SetComparisonResult.Overlap;
            }
            double s = w.CrossProduct(d2).DotProduct(cross) / c2;
            double t = w.CrossProduct(d1).DotProduct(cross) / c2;
            if (a.At(s).DistanceTo(b.At(t)) > Tol || !InRange(a, s, Tol) || !InRange(b, t, Tol)) return SetComparisonResult.Disjoint;
            if (a.IsBound) s = Math.Max(a.p0, Math.Min(a.p1, s));
            if (b.IsBound) t = Math.Max(b.p0, Math.Min(b.p1, t));
            Add(results, a, s, t);
            return SetComparisonResult.Overlap;
        }

        private static SetComparisonResult LineArc(Line line, Arc arc, IntersectionResultArray results, bool arcFirst)
        {
            XYZ n = arc.Normal, d = line.Direction, w = line.Origin - arc.Center;
            var ts = new List<double>();
            double dn = d.DotProduct(n);
            if (Math.Abs(dn) < 1e-9)
            {
                if (Math.Abs(w.DotProduct(n)) > Tol) return SetComparisonResult.Disjoint;
                double b = w.DotProduct(d), c = w.DotProduct(w) - arc.Radius * arc.Radius;
                double disc = b * b - c;
                if (disc < -2 * Tol * arc.Radius) return SetComparisonResult.Disjoint;
                if (disc <= 2 * Tol * arc.Radius) ts.Add(-b);
                else { ts.Add(-b - Math.Sqrt(disc)); ts.Add(-b + Math.Sqrt(disc)); }
            }
            else
            {
                double t = -w.DotProduct(n) / dn;
                if (Math.Abs(line.At(t).DistanceTo(arc.Center) - arc.Radius) > Tol) return SetComparisonResult.Disjoint;
                ts.Add(t);
            }
            foreach (double t in ts)
            {
                if (!InRange(line, t, Tol)) continue;
                double angle = arc.AngleOf(line.At(t));
                if (!InRange(arc, angle, Tol / arc.Radius)) continue;
                if (arcFirst) Add(results, arc, angle, t); else Add(results, line, t, angle);
            }
            return results.IsEmpty ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }

        private static SetComparisonResult ArcArc(Arc a, Arc b, IntersectionResultArray results)
        {
            XYZ n = a.Normal;
            XYZ dc = b.Center - a.Center;
            if (Math.Abs(dc.DotProduct(n)) > Tol) return SetComparisonResult.Disjoint;
            double d = dc.GetLength();
            if (d < Tol && Math.Abs(a.Radius - b.Radius) < Tol)
            {
                if (!a.IsBound && !b.IsBound) return SetComparisonResult.Equal;
                bool OnArc(Arc arc, XYZ p) => InRange(arc, arc.AngleOf(p), Tol / arc.Radius);
                var aEnds = a.IsBound ? new[] { a.GetEndPoint(0), a.GetEndPoint(1), a.Evaluate(0.5, true) } : new XYZ[0];
                var bEnds = b.IsBound ? new[] { b.GetEndPoint(0), b.GetEndPoint(1), b.Evaluate(0.5, true) } : new XYZ[0];
                bool aInB = aEnds.All(p => OnArc(b, p)) && (a.IsBound || !b.IsBound);
                bool bInA = bEnds.All(p => OnArc(a, p)) && (b.IsBound || !a.IsBound);
                foreach (var p in aEnds.Take(2).Where(p => OnArc(b, p)).Concat(bEnds.Take(2).Where(p => OnArc(a, p))))
                    Add(results, a, a.AngleOf(p), b.AngleOf(p));
                if (aInB && bInA) return SetComparisonResult.Equal;
                if (aInB) return SetComparisonResult.Subset;
                if (bInA) return SetComparisonResult.Superset;
                return results.IsEmpty ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
            }
            double r1 = a.Radius, r2 = b.Radius;
            if (d < 1e-12 || d > r1 + r2 + Tol || d < Math.Abs(r1 - r2) - Tol) return SetComparisonResult.Disjoint;
            double along = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, r1 * r1 - along * along));
            XYZ u = dc / d, side = n.CrossProduct(u);
            XYZ mid = a.Center + u * along;
            var candidates = h < Tol ? new[] { mid } : new[] { mid + side * h, mid - side * h };
            foreach (var p in candidates)
            {
                double ta = a.AngleOf(p), tb = b.AngleOf(p);
                if (InRange(a, ta, Tol / r1) && InRange(b, tb, Tol / r2)) Add(results, a, ta, tb);
            }
            return results.IsEmpty ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }

        /// <summary>Crossings of the two curves' polylines, refined by projection.</summary>
        private static SetComparisonResult Generic(Curve a, Curve b, IntersectionResultArray results)
        {
            var pa = Sample(a);
            var pb = Sample(b);
            for (int i = 0; i + 1 < pa.Count; i++)
                for (int j = 0; j + 1 < pb.Count; j++)
                {
                    SegmentClosest(pa[i].Item2, pa[i + 1].Item2, pb[j].Item2, pb[j + 1].Item2, out double s, out double t, out double dist);
                    double chord = Math.Max(pa[i].Item2.DistanceTo(pa[i + 1].Item2), pb[j].Item2.DistanceTo(pb[j + 1].Item2));
                    if (dist > Math.Max(Tol, chord * 0.01)) continue;
                    double ta = pa[i].Item1 + (pa[i + 1].Item1 - pa[i].Item1) * s;
                    XYZ p = a.At(ta);
                    var onB = b.Project(p);
                    if (onB.Distance > Math.Max(Tol * 100, chord * 0.01)) continue;
                    Add(results, a, ta, onB.Parameter);
                }
            return results.IsEmpty ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }

        private static List<Tuple<double, XYZ>> Sample(Curve c)
        {
            double a0, a1;
            if (c.IsBound) { a0 = c.p0; a1 = c.p1; } else c.UnboundRange(out a0, out a1);
            const int n = 128;
            return Enumerable.Range(0, n + 1).Select(i => { double t = a0 + (a1 - a0) * i / n; return Tuple.Create(t, c.At(t)); }).ToList();
        }

        private static void SegmentClosest(XYZ p1, XYZ q1, XYZ p2, XYZ q2, out double s, out double t, out double dist)
        {
            XYZ d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            double a = d1.DotProduct(d1), e = d2.DotProduct(d2), f = d2.DotProduct(r), c = d1.DotProduct(r), b = d1.DotProduct(d2);
            double den = a * e - b * b;
            s = den > 1e-18 ? Math.Max(0, Math.Min(1, (b * f - c * e) / den)) : 0;
            t = e > 1e-18 ? (b * s + f) / e : 0;
            if (t < 0) { t = 0; s = a > 1e-18 ? Math.Max(0, Math.Min(1, -c / a)) : 0; }
            else if (t > 1) { t = 1; s = a > 1e-18 ? Math.Max(0, Math.Min(1, (b - c) / a)) : 0; }
            dist = (p1 + d1 * s).DistanceTo(p2 + d2 * t);
        }
    }
}
