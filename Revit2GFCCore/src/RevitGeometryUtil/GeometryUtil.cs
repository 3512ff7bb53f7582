using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitGeometryUtil
{
    /// <summary>
    /// Geometry of elements, faces, loops and directions: solids of an element, loops and edges
    /// of planar faces, shape tests (rectangle, circle), parallel and perpendicular tests and
    /// loop orientation.
    /// </summary>
    public static class GeometryUtil
    {
        /// <summary>
        /// Angle (radians) within which two directions count as parallel or perpendicular when
        /// no tolerance is given.
        /// </summary>
        private const double AngleTolerance = 1e-6;

        private const string Millimeters = "Millimeters";

        #region Solids

        /// <summary>
        /// Adds the element's solids and meshes, in model coordinates (the geometry of family
        /// instances is taken as placed). Solids without faces are left out.
        /// </summary>
        /// <param name="includeNonVisible"> whether geometry that is not visible is read too </param>
        public static void GetSolidsAndMeshs(Element element, ref List<Solid> solids, ref List<Mesh> meshs, bool includeNonVisible = true)
        {
            Options options = new Options();
            options.IncludeNonVisibleObjects = includeNonVisible;
            GeometryElement geometry = element.get_Geometry(options);
            if (geometry != null)
            {
                AddSolidsAndMeshs(geometry, solids, meshs);
            }
        }

        private static void AddSolidsAndMeshs(GeometryElement geometry, List<Solid> solids, List<Mesh> meshs)
        {
            foreach (GeometryObject geometryObject in geometry)
            {
                if (geometryObject is Solid)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid.Faces.Size > 0)
                    {
                        solids.Add(solid);
                    }
                }
                else if (geometryObject is Mesh)
                {
                    meshs.Add(geometryObject as Mesh);
                }
                else if (geometryObject is GeometryInstance)
                {
                    AddSolidsAndMeshs((geometryObject as GeometryInstance).GetInstanceGeometry(), solids, meshs);
                }
            }
        }

        #endregion

        #region Loops of planar faces

        /// <summary>
        /// The face's outer edge loop, taken as the loop of greatest perimeter; the perimeter
        /// (feet) is written to <paramref name="length"/>. Null (and 0) for a face without edges.
        /// </summary>
        public static EdgeArray GetOutLoop(PlanarFace face, ref double length)
        {
            return GetLongestLoop(face, 0, ref length);
        }

        /// <summary>
        /// The face's innermost edge loop, taken as the loop of least perimeter: a hole, or the
        /// outer loop of a face without holes (the lower face of a footing's band is a ring round
        /// it or the band's own base); its perimeter (feet) is written to
        /// <paramref name="length"/>. Null (and 0) for a face without edges.
        /// </summary>
        public static EdgeArray GetInLoop(PlanarFace face, ref double length)
        {
            return GetLongestLoop(face, face.EdgeLoops.Size - 1, ref length);
        }

        /// <summary>
        /// The face's edge loop of the given rank when ordered by perimeter, longest first, and
        /// its perimeter; null and 0 when the face has no loop of that rank.
        /// </summary>
        private static EdgeArray GetLongestLoop(PlanarFace face, int rank, ref double length)
        {
            List<KeyValuePair<EdgeArray, double>> loops = new List<KeyValuePair<EdgeArray, double>>();
            foreach (EdgeArray loop in face.EdgeLoops)
            {
                double loopLength = 0;
                foreach (Edge edge in loop)
                {
                    loopLength += edge.AsCurve().Length;
                }
                loops.Add(new KeyValuePair<EdgeArray, double>(loop, loopLength));
            }
            KeyValuePair<EdgeArray, double> found = loops.OrderByDescending(loop => loop.Value).Skip(rank).FirstOrDefault();
            length = found.Value;
            return found.Key;
        }

        /// <summary>
        /// Appends the curves of the face's outer loop to <paramref name="curves"/> and tells
        /// whether the loop has a curved edge (an arc or another curve that is not a line). A loop
        /// made of arcs of one circle is appended as that whole circle, a single arc.
        /// </summary>
        public static bool GetFaceCurves(PlanarFace face, ref CurveArray curves)
        {
            double length = 0;
            EdgeArray loop = GetOutLoop(face, ref length);
            if (loop == null)
            {
                return false;
            }
            CurveArray loopCurves = new CurveArray();
            foreach (Edge edge in loop)
            {
                loopCurves.Append(edge.AsCurve());
            }
            double radius = 0;
            if (loopCurves.Size > 1 && IsCircle(loopCurves, ref radius))
            {
                Arc arc = loopCurves[0] as Arc;
                curves.Append(Arc.Create(arc.Center, arc.Radius, 0, 2 * Math.PI, arc.XDirection, arc.YDirection));
                return true;
            }
            bool curved = false;
            foreach (Curve curve in loopCurves)
            {
                curves.Append(curve);
                curved |= !(curve is Line);
            }
            return curved;
        }

        /// <summary>
        /// The loop ordered head to tail (see CurveUtils.ConnectLoop), with each run of
        /// neighbouring collinear lines merged into one line and each run of neighbouring arcs of
        /// one circle merged into one arc, across the loop's closing point too.
        /// </summary>
        public static CurveArray CombainLoop(CurveArray curves)
        {
            List<Curve> merged = new List<Curve>();
            foreach (Curve curve in CurveUtils.ConnectLoop(curves))
            {
                Curve joined = merged.Count > 0 ? MergeCurves(merged[merged.Count - 1], curve) : null;
                if (joined != null)
                {
                    merged[merged.Count - 1] = joined;
                }
                else
                {
                    merged.Add(curve);
                }
            }
            while (merged.Count > 1)
            {
                Curve joined = MergeCurves(merged[merged.Count - 1], merged[0]);
                if (joined == null)
                {
                    break;
                }
                merged[0] = joined;
                merged.RemoveAt(merged.Count - 1);
            }
            CurveArray result = new CurveArray();
            foreach (Curve curve in merged)
            {
                result.Append(curve);
            }
            return result;
        }

        /// <summary>
        /// One curve for two that follow each other (the first ends where the second starts):
        /// two lines going on in the same direction, or two arcs of one circle turning the same
        /// way. Null when they cannot be merged.
        /// </summary>
        private static Curve MergeCurves(Curve first, Curve second)
        {
            if (!first.GetEndPoint(1).IsAlmostEqualTo(second.GetEndPoint(0), CurveUtils.PointTolerance))
            {
                return null;
            }
            if (first is Line && second is Line)
            {
                XYZ dir1 = (first as Line).Direction;
                XYZ dir2 = (second as Line).Direction;
                if (dir1.DotProduct(dir2) > 0 && IsParallel(dir1, dir2))
                {
                    return Line.CreateBound(first.GetEndPoint(0), second.GetEndPoint(1));
                }
                return null;
            }
            if (first is Arc && second is Arc)
            {
                Arc arc1 = first as Arc;
                Arc arc2 = second as Arc;
                if (!IsSameCircle(arc1, arc2) || arc1.Normal.DotProduct(arc2.Normal) <= 0)
                {
                    return null;
                }
                double sweep = arc1.Length / arc1.Radius + arc2.Length / arc2.Radius;
                if (MathUtil.IsAlmostEqual(sweep, 2 * Math.PI, 1e-4))
                {
                    return Arc.Create(arc1.Center, arc1.Radius, 0, 2 * Math.PI, arc1.XDirection, arc1.YDirection);
                }
                return Arc.Create(arc1.GetEndPoint(0), arc2.GetEndPoint(1), arc1.GetEndPoint(1));
            }
            return null;
        }

        private static bool IsSameCircle(Arc arc1, Arc arc2)
        {
            return arc1.Center.IsAlmostEqualTo(arc2.Center, CurveUtils.PointTolerance)
                && MathUtil.IsAlmostEqual(arc1.Radius, arc2.Radius, CurveUtils.PointTolerance)
                && IsParallel(arc1.Normal, arc2.Normal);
        }

        /// <summary>
        /// Fills <paramref name="orders"/> with the head-to-tail order of the curves as 1-based
        /// indexes, negative for a curve to be run from its end to its start, such that the loop,
        /// mapped by <paramref name="transform"/>, runs counter-clockwise in its XY plane.
        /// </summary>
        public static void OrderCurves(CurveArray curves, List<int> orders, Transform transform)
        {
            List<Curve> list = curves.Cast<Curve>().ToList();
            List<int> chain = CurveUtils.GetChainOrder(list);
            List<UV> points = new List<UV>();
            foreach (int index in chain)
            {
                IList<XYZ> curvePoints = list[Math.Abs(index) - 1].CreateTransformed(transform).Tessellate();
                IEnumerable<XYZ> ordered = index > 0 ? curvePoints : curvePoints.Reverse();
                points.AddRange(ordered.Select(p => new UV(p.X, p.Y)));
            }
            if (ClockWise(points) == 1)
            {
                chain.Reverse();
                chain = chain.Select(index => -index).ToList();
            }
            orders.Clear();
            orders.AddRange(chain);
        }

        #endregion

        #region Edges of planar faces

        /// <summary>
        /// The edge of the face's outer loop whose middle is highest; null for a face without
        /// edges.
        /// </summary>
        public static Curve GetTopCurve(PlanarFace face)
        {
            return GetOutLoopCurves(face).OrderByDescending(curve => curve.Evaluate(0.5, true).Z).FirstOrDefault();
        }

        /// <summary>
        /// The edge of the face's outer loop whose middle is lowest; null for a face without
        /// edges.
        /// </summary>
        public static Curve GetBottomCurve(PlanarFace face)
        {
            return GetOutLoopCurves(face).OrderBy(curve => curve.Evaluate(0.5, true).Z).FirstOrDefault();
        }

        /// <summary>
        /// The middle of the face's top edge (see GetTopCurve); null for a face without edges.
        /// </summary>
        public static XYZ GetTopEdgeCenter(PlanarFace face)
        {
            Curve curve = GetTopCurve(face);
            return curve == null ? null : curve.Evaluate(0.5, true);
        }

        /// <summary>
        /// The middle of the face's bottom edge (see GetBottomCurve); null for a face without
        /// edges.
        /// </summary>
        public static XYZ GetBottomEdgeCenter(this PlanarFace face)
        {
            Curve curve = GetBottomCurve(face);
            return curve == null ? null : curve.Evaluate(0.5, true);
        }

        private static List<Curve> GetOutLoopCurves(PlanarFace face)
        {
            double length = 0;
            EdgeArray loop = GetOutLoop(face, ref length);
            List<Curve> curves = new List<Curve>();
            if (loop != null)
            {
                foreach (Edge edge in loop)
                {
                    curves.Add(edge.AsCurve());
                }
            }
            return curves;
        }

        #endregion

        #region Shapes

        /// <summary>
        /// Whether the face is a rectangle: a single loop of four lines, each at a right angle to
        /// the next (collinear pieces of a side count as one side).
        /// </summary>
        public static bool IsRect(this PlanarFace face)
        {
            int width = 0;
            int height = 0;
            return IsRect(face, ref width, ref height);
        }

        /// <summary>
        /// Whether the face is a rectangle (see IsRect(PlanarFace)); if so its sides are written
        /// in whole millimetres: <paramref name="width"/> is the side nearer the horizontal and
        /// <paramref name="height"/> the other (for a vertical face, the horizontal and the
        /// vertical side); on a level face, where both are horizontal, width is the shorter side.
        /// </summary>
        public static bool IsRect(PlanarFace face, ref int width, ref int height)
        {
            if (face == null || face.EdgeLoops.Size != 1)
            {
                return false;
            }
            CurveArray curves = new CurveArray();
            foreach (Edge edge in face.EdgeLoops[0])
            {
                curves.Append(edge.AsCurve());
            }
            return IsRect(curves, ref width, ref height);
        }

        /// <summary>
        /// Whether the curves form a rectangle (after merging collinear pieces, see CombainLoop);
        /// if so its sides are written in whole millimetres, the side nearer the horizontal first
        /// (the shorter one first when both are horizontal).
        /// </summary>
        public static bool IsRect(CurveArray curves, ref int length, ref int width)
        {
            Line[] sides = GetRectSides(curves);
            if (sides == null)
            {
                return false;
            }
            double slope1 = Math.Abs(sides[0].Direction.Normalize().Z);
            double slope2 = Math.Abs(sides[1].Direction.Normalize().Z);
            bool side1First = MathUtil.IsAlmostEqual(slope1, slope2)
                ? sides[0].Length <= sides[1].Length
                : slope1 < slope2;
            length = Convert.ToInt32(UnitConverter.CovertFromAPI((side1First ? sides[0] : sides[1]).Length, Millimeters));
            width = Convert.ToInt32(UnitConverter.CovertFromAPI((side1First ? sides[1] : sides[0]).Length, Millimeters));
            return true;
        }

        /// <summary>
        /// Whether the curves form a rectangle (after merging collinear pieces, see CombainLoop).
        /// </summary>
        public static bool IsRect(this CurveArray curves)
        {
            int length = 0;
            int width = 0;
            return IsRect(curves, ref length, ref width);
        }

        /// <summary>
        /// Whether the curves form a rectangle lying level (in plan); if so its sides are written
        /// in feet, the shorter as <paramref name="width"/> and the longer as
        /// <paramref name="length"/>.
        /// </summary>
        public static bool IsPlaneRect(CurveArray curves, ref double width, ref double length)
        {
            Line[] sides = GetRectSides(curves);
            if (sides == null)
            {
                return false;
            }
            if (!IsPerpendicular(sides[0].Direction, XYZ.BasisZ) || !IsPerpendicular(sides[1].Direction, XYZ.BasisZ))
            {
                return false;
            }
            width = Math.Min(sides[0].Length, sides[1].Length);
            length = Math.Max(sides[0].Length, sides[1].Length);
            return true;
        }

        /// <summary>
        /// Whether the curves form a rectangle whose sides run along the coordinate axes; if so
        /// its sides are written in feet: <paramref name="width"/> is the side along the earlier
        /// axis (X before Y before Z) and <paramref name="height"/> the other, so a rectangle in
        /// the XY plane gives its X and Y sizes and one in the XZ or YZ plane its horizontal and
        /// vertical sizes.
        /// </summary>
        public static bool IsStrictRect(CurveArray curves, ref double width, ref double height)
        {
            Line[] sides = GetRectSides(curves);
            if (sides == null)
            {
                return false;
            }
            int axis1 = GetAxisIndex(sides[0].Direction);
            int axis2 = GetAxisIndex(sides[1].Direction);
            if (axis1 < 0 || axis2 < 0)
            {
                return false;
            }
            width = axis1 < axis2 ? sides[0].Length : sides[1].Length;
            height = axis1 < axis2 ? sides[1].Length : sides[0].Length;
            return true;
        }

        /// <summary>
        /// 0, 1 or 2 for a direction along X, Y or Z; -1 for any other.
        /// </summary>
        private static int GetAxisIndex(XYZ direction)
        {
            XYZ[] axes = { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };
            for (int i = 0; i < axes.Length; i++)
            {
                if (IsParallel(direction, axes[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Two neighbouring sides of the rectangle the curves form when, ordered and merged by
        /// CombainLoop, they are four lines closing a loop with a right angle at every corner and
        /// equal opposite sides; null when they do not.
        /// </summary>
        private static Line[] GetRectSides(CurveArray curves)
        {
            if (curves.Size < 4)
            {
                return null;
            }
            List<Curve> loop = CombainLoop(curves).Cast<Curve>().ToList();
            if (loop.Count != 4 || loop.Any(curve => !(curve is Line)))
            {
                return null;
            }
            for (int i = 0; i < 4; i++)
            {
                Line line = loop[i] as Line;
                Line next = loop[(i + 1) % 4] as Line;
                if (!line.GetEndPoint(1).IsAlmostEqualTo(next.GetEndPoint(0), CurveUtils.PointTolerance)
                    || !IsPerpendicular(line.Direction, next.Direction))
                {
                    return null;
                }
            }
            if (!MathUtil.IsAlmostEqual(loop[0].Length, loop[2].Length, CurveUtils.PointTolerance)
                || !MathUtil.IsAlmostEqual(loop[1].Length, loop[3].Length, CurveUtils.PointTolerance))
            {
                return null;
            }
            return new Line[] { loop[0] as Line, loop[1] as Line };
        }

        /// <summary>
        /// Whether the curves are arcs of one circle (same centre, radius and plane) that go
        /// round it once; if so the circle's radius (feet) is written to
        /// <paramref name="radius"/>.
        /// </summary>
        public static bool IsCircle(CurveArray curves, ref double radius)
        {
            if (curves.Size == 0)
            {
                return false;
            }
            List<Curve> list = curves.Cast<Curve>().ToList();
            if (list.Any(curve => !(curve is Arc)))
            {
                return false;
            }
            Arc first = list[0] as Arc;
            if (list.Any(curve => !IsSameCircle(first, curve as Arc)))
            {
                return false;
            }
            double sweep = list.Sum(curve => curve.Length) / first.Radius;
            if (!MathUtil.IsAlmostEqual(sweep, 2 * Math.PI, 1e-4))
            {
                return false;
            }
            radius = first.Radius;
            return true;
        }

        /// <summary>
        /// Whether the arc lies level: its normal is vertical.
        /// </summary>
        public static bool IsHorizontalArc(Arc arc)
        {
            return IsParallel(arc.Normal, XYZ.BasisZ);
        }

        #endregion

        #region Directions

        /// <summary>
        /// Whether two directions are parallel, in the same or opposite sense.
        /// </summary>
        public static bool IsParallel(XYZ direction1, XYZ direction2)
        {
            return IsParallel(direction1, direction2, AngleTolerance);
        }

        /// <summary>
        /// Whether two directions are parallel, in the same or opposite sense, within the angle
        /// (radians, below π/2). A zero vector is parallel to nothing.
        /// </summary>
        public static bool IsParallel(this XYZ direction1, XYZ direction2, double angle)
        {
            double lengths = direction1.GetLength() * direction2.GetLength();
            if (lengths < MathUtil.Epsilon * MathUtil.Epsilon)
            {
                return false;
            }
            return direction1.CrossProduct(direction2).GetLength() / lengths <= Math.Sin(angle);
        }

        /// <summary>
        /// Whether two curves are parallel, each first mapped by its transform when one is given:
        /// two lines of parallel directions, or two arcs of one centre in parallel planes. Curves
        /// of other kinds, or of different kinds, are not parallel. The angle tolerance is given
        /// in radians.
        /// </summary>
        public static bool IsParallel(Curve curve1, Curve curve2, Transform transform1 = null, Transform transform2 = null, double? angle = null)
        {
            if (transform1 != null)
            {
                curve1 = curve1.CreateTransformed(transform1);
            }
            if (transform2 != null)
            {
                curve2 = curve2.CreateTransformed(transform2);
            }
            double tolerance = angle ?? AngleTolerance;
            if (curve1 is Line && curve2 is Line)
            {
                return IsParallel((curve1 as Line).Direction, (curve2 as Line).Direction, tolerance);
            }
            if (curve1 is Arc && curve2 is Arc)
            {
                return (curve1 as Arc).Center.IsAlmostEqualTo((curve2 as Arc).Center, CurveUtils.PointTolerance)
                    && IsParallel((curve1 as Arc).Normal, (curve2 as Arc).Normal, tolerance);
            }
            return false;
        }

        /// <summary>
        /// Whether two directions are at a right angle. A zero vector is perpendicular to
        /// nothing.
        /// </summary>
        public static bool IsPerpendicular(XYZ direction1, XYZ direction2)
        {
            double lengths = direction1.GetLength() * direction2.GetLength();
            if (lengths < MathUtil.Epsilon * MathUtil.Epsilon)
            {
                return false;
            }
            return Math.Abs(direction1.DotProduct(direction2)) / lengths <= Math.Sin(AngleTolerance);
        }

        /// <summary>
        /// Whether two lines run at a right angle (they need not meet).
        /// </summary>
        public static bool IsPerpendicular(Line line1, Line line2)
        {
            return IsPerpendicular(line1.Direction, line2.Direction);
        }

        /// <summary>
        /// Whether two curves run the same way: their directions (see CurveUtils.GetCurveDirection)
        /// make an acute angle.
        /// </summary>
        public static bool IsDirectionSame(Curve curve1, Curve curve2)
        {
            return CurveUtils.GetCurveDirection(curve1).DotProduct(CurveUtils.GetCurveDirection(curve2)) > 0;
        }

        /// <summary>
        /// The vector turned clockwise about Z (seen from above) by the angle in radians: +X
        /// turned by π/2 is -Y.
        /// </summary>
        public static XYZ CreateRotationClockwise(this XYZ vector, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new XYZ(vector.X * cos + vector.Y * sin, -vector.X * sin + vector.Y * cos, vector.Z);
        }

        /// <summary>
        /// The unit normal of the plane through three points, by the right-hand rule in their
        /// order: counter-clockwise points seen from above give +Z.
        /// </summary>
        public static XYZ GetNormal(XYZ point1, XYZ point2, XYZ point3)
        {
            return (point2 - point1).CrossProduct(point3 - point1).Normalize();
        }

        /// <summary>
        /// The point halfway between two points.
        /// </summary>
        public static XYZ MidPoint(XYZ point1, XYZ point2)
        {
            return (point1 + point2) / 2;
        }

        #endregion

        #region Points in a plane

        /// <summary>
        /// The points that are corners of the points' convex hull, in the order they come in the
        /// list (each once). For the points of a polygon in order, they run round the hull the
        /// same way as the polygon.
        /// </summary>
        public static List<UV> GetOutPoints(List<UV> points)
        {
            List<UV> result = new List<UV>();
            if (points.Count < 3)
            {
                result.AddRange(points);
                return result;
            }
            List<UV> sorted = points.OrderBy(p => p.U).ThenBy(p => p.V).ToList();
            List<UV> hull = new List<UV>();
            // Andrew's monotone chain: the lower hull left to right, then the upper hull back.
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (UV point in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], point) <= MathUtil.Epsilon)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(point);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            foreach (UV point in points)
            {
                if (hull.Any(h => IsSamePoint(h, point)) && !result.Any(r => IsSamePoint(r, point)))
                {
                    result.Add(point);
                }
            }
            return result;
        }

        /// <summary>
        /// The turn of the polygon through the points in order: 1 when it runs clockwise, -1 when
        /// counter-clockwise, 0 when it encloses no area.
        /// </summary>
        public static int ClockWise(List<UV> points)
        {
            double area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                UV point = points[i];
                UV next = points[(i + 1) % points.Count];
                area += point.U * next.V - next.U * point.V;
            }
            if (Math.Abs(area) <= MathUtil.Epsilon)
            {
                return 0;
            }
            return area < 0 ? 1 : -1;
        }

        private static double Cross(UV origin, UV point1, UV point2)
        {
            return (point1.U - origin.U) * (point2.V - origin.V) - (point1.V - origin.V) * (point2.U - origin.U);
        }

        private static bool IsSamePoint(UV point1, UV point2)
        {
            return Math.Abs(point1.U - point2.U) <= MathUtil.Epsilon && Math.Abs(point1.V - point2.V) <= MathUtil.Epsilon;
        }

        #endregion
    }
}
