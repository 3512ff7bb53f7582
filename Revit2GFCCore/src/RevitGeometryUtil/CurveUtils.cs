using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitGeometryUtil
{
    /// <summary>
    /// Measures on curves: centre, direction, bounding box, overlap and distance of parallel
    /// curves in plan, and ordering of edges into a loop.
    /// </summary>
    public static class CurveUtils
    {
        /// <summary>
        /// Distance within which two end points count as one (feet).
        /// </summary>
        internal const double PointTolerance = 1e-4;

        /// <summary>
        /// The point halfway along the curve (on an arc, the middle of the arc, not its centre).
        /// </summary>
        public static XYZ GetCurveCenter(Curve curve)
        {
            return curve.Evaluate(0.5, true);
        }

        /// <summary>
        /// The unit direction of the curve: a line's direction; for another curve the direction
        /// from its start to its end, or, for a closed curve, its tangent at the start.
        /// </summary>
        public static XYZ GetCurveDirection(Curve curve)
        {
            if (curve is Line)
            {
                return (curve as Line).Direction.Normalize();
            }
            XYZ chord = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            if (chord.GetLength() > PointTolerance)
            {
                return chord.Normalize();
            }
            return curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX.Normalize();
        }

        /// <summary>
        /// The axis-aligned box around the tessellated points of the curves.
        /// </summary>
        public static BoundingBoxXYZ CalCurvesBoundingBox(CurveArray curves)
        {
            List<XYZ> points = new List<XYZ>();
            foreach (Curve curve in curves)
            {
                points.AddRange(curve.Tessellate());
            }
            return CalCurvesBoundingBox(points);
        }

        /// <summary>
        /// The axis-aligned box around the points.
        /// </summary>
        public static BoundingBoxXYZ CalCurvesBoundingBox(List<XYZ> points)
        {
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            box.Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
            box.Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z));
            return box;
        }

        /// <summary>
        /// Whether two lines run in parallel directions in plan, or two arcs are concentric in
        /// plan; Z is ignored. Curves of other kinds, or of different kinds, are not parallel.
        /// </summary>
        public static bool IsParallerCurveInXYPlane(Curve curve1, Curve curve2)
        {
            if (curve1 is Line && curve2 is Line)
            {
                XYZ dir1 = Flatten((curve1 as Line).Direction);
                XYZ dir2 = Flatten((curve2 as Line).Direction);
                return GeometryUtil.IsParallel(dir1, dir2);
            }
            if (curve1 is Arc && curve2 is Arc)
            {
                return Flatten((curve1 as Arc).Center).IsAlmostEqualTo(Flatten((curve2 as Arc).Center), PointTolerance);
            }
            return false;
        }

        /// <summary>
        /// The distance in plan between two parallel curves: for lines, from the second line's
        /// start to the first line extended; for concentric arcs, the difference of the radii
        /// (in general, of the second arc's start from the first arc's circle).
        /// </summary>
        public static double CalParallerCurveXYDistance(Curve curve1, Curve curve2)
        {
            XYZ point = Flatten(curve2.GetEndPoint(0));
            if (curve1 is Arc)
            {
                Arc arc = curve1 as Arc;
                return Math.Abs(point.DistanceTo(Flatten(arc.Center)) - arc.Radius);
            }
            XYZ start = Flatten(curve1.GetEndPoint(0));
            XYZ dir = Flatten(curve1.GetEndPoint(1)) - start;
            double length = dir.GetLength();
            if (length < PointTolerance)
            {
                return point.DistanceTo(start);
            }
            XYZ offset = point - start;
            return Math.Abs(dir.X * offset.Y - dir.Y * offset.X) / length;
        }

        /// <summary>
        /// The length over which the second curve, projected onto the first, overlaps it:
        /// negative when the two are apart (minus the gap), 0 when they only touch. Lines are
        /// compared along the first line; arcs by their angles about the first arc's centre,
        /// measured along the first arc.
        /// </summary>
        public static double CalCurveOverlayLength(Curve curve1, Curve curve2)
        {
            if (curve1 is Arc && curve2 is Arc)
            {
                return CalArcOverlayLength(curve1 as Arc, curve2 as Arc);
            }
            XYZ start = curve1.GetEndPoint(0);
            XYZ dir = curve1.GetEndPoint(1) - start;
            double length = dir.GetLength();
            dir = dir.Normalize();
            double t1 = (curve2.GetEndPoint(0) - start).DotProduct(dir);
            double t2 = (curve2.GetEndPoint(1) - start).DotProduct(dir);
            return Math.Min(length, Math.Max(t1, t2)) - Math.Max(0, Math.Min(t1, t2));
        }

        private static double CalArcOverlayLength(Arc arc1, Arc arc2)
        {
            double start1 = GetArcAngle(arc1, arc1.GetEndPoint(0));
            double sweep1 = arc1.Length / arc1.Radius;
            double sweep2 = arc2.Length / arc2.Radius;
            // The second arc's span, as the angle where it starts counter-clockwise about the
            // first arc's normal.
            XYZ from = arc2.Normal.DotProduct(arc1.Normal) > 0 ? arc2.GetEndPoint(0) : arc2.GetEndPoint(1);
            double start2 = GetArcAngle(arc1, from);
            while (start2 < start1)
            {
                start2 += 2 * Math.PI;
            }
            // The span may also reach the first arc when taken one turn earlier.
            double overlap = Math.Max(
                Math.Min(start1 + sweep1, start2 + sweep2) - Math.Max(start1, start2),
                Math.Min(start1 + sweep1, start2 - 2 * Math.PI + sweep2) - Math.Max(start1, start2 - 2 * Math.PI));
            return overlap * arc1.Radius;
        }

        /// <summary>
        /// The angle of the point about the arc's centre, from its X direction towards its Y
        /// direction.
        /// </summary>
        private static double GetArcAngle(Arc arc, XYZ point)
        {
            XYZ offset = point - arc.Center;
            return Math.Atan2(offset.DotProduct(arc.YDirection), offset.DotProduct(arc.XDirection));
        }

        /// <summary>
        /// The point of the curve straight above or below the given point (the same X and Y),
        /// found in plan; null when the curve does not pass there within its ends. A curve that
        /// is neither a line nor a level arc gives its point closest to the given one.
        /// </summary>
        public static XYZ GetProjectIntersectPt(XYZ point, Curve curve)
        {
            if (curve is Line)
            {
                XYZ start = curve.GetEndPoint(0);
                XYZ chord = curve.GetEndPoint(1) - start;
                XYZ chordXY = Flatten(chord);
                double lengthXY = chordXY.GetLength();
                if (lengthXY < PointTolerance)
                {
                    return null;
                }
                double t = Flatten(point - start).DotProduct(chordXY) / (lengthXY * lengthXY);
                if (t < -PointTolerance / lengthXY || t > 1 + PointTolerance / lengthXY)
                {
                    return null;
                }
                return start + chord * t;
            }
            if (curve is Arc && GeometryUtil.IsHorizontalArc(curve as Arc))
            {
                Arc arc = curve as Arc;
                double angle = GetArcAngle(arc, new XYZ(point.X, point.Y, arc.Center.Z));
                double start = GetArcAngle(arc, arc.GetEndPoint(0));
                double sweep = arc.Length / arc.Radius;
                while (angle < start - MathUtil.Epsilon)
                {
                    angle += 2 * Math.PI;
                }
                if (angle - start > sweep + MathUtil.Epsilon)
                {
                    return null;
                }
                return arc.Center + arc.XDirection * (arc.Radius * Math.Cos(angle)) + arc.YDirection * (arc.Radius * Math.Sin(angle));
            }
            IntersectionResult result = curve.Project(point);
            return result == null ? null : result.XYZPoint;
        }

        /// <summary>
        /// The curves ordered head to tail, each turned where needed so that it starts where the
        /// previous one ends. Curves that do not continue the chain start a new one.
        /// </summary>
        public static CurveArray ConnectLoop(CurveArray curves)
        {
            List<Curve> list = curves.Cast<Curve>().ToList();
            CurveArray result = new CurveArray();
            foreach (int index in GetChainOrder(list))
            {
                Curve curve = list[Math.Abs(index) - 1];
                result.Append(index > 0 ? curve : curve.CreateReversed());
            }
            return result;
        }

        /// <summary>
        /// The head-to-tail order of the curves as 1-based indexes, negative for a curve taken
        /// from its end to its start.
        /// </summary>
        internal static List<int> GetChainOrder(IList<Curve> curves)
        {
            List<int> order = new List<int>();
            List<int> remaining = Enumerable.Range(0, curves.Count).ToList();
            while (remaining.Count > 0)
            {
                int first = remaining[0];
                remaining.RemoveAt(0);
                order.Add(first + 1);
                XYZ end = curves[first].GetEndPoint(1);
                bool found = true;
                while (found)
                {
                    found = false;
                    foreach (int i in remaining)
                    {
                        if (curves[i].GetEndPoint(0).IsAlmostEqualTo(end, PointTolerance))
                        {
                            order.Add(i + 1);
                            end = curves[i].GetEndPoint(1);
                        }
                        else if (curves[i].GetEndPoint(1).IsAlmostEqualTo(end, PointTolerance))
                        {
                            order.Add(-(i + 1));
                            end = curves[i].GetEndPoint(0);
                        }
                        else
                        {
                            continue;
                        }
                        remaining.Remove(i);
                        found = true;
                        break;
                    }
                }
            }
            return order;
        }

        private static XYZ Flatten(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }
    }
}
