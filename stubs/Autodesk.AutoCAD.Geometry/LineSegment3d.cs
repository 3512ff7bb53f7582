// Stand-in for Autodesk.AutoCAD.Geometry.LineSegment3d (AutoCAD geometry): the bounded segment
// between two points.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class LineSegment3d
    {
        private readonly Point3d start;
        private readonly Vector3d span;

        public LineSegment3d(Point3d start, Point3d end)
        {
            this.start = start;
            span = end.Minus(start);
        }

        /// <summary>The unit vector from the start point to the end point.</summary>
        public Vector3d Direction
        {
            get
            {
                double length = span.Length;
                return length == 0 ? span : new Vector3d(span.X / length, span.Y / length, span.Z / length);
            }
        }

        /// <summary>Whether the point lies on the segment, within Tolerance.EqualPoint.</summary>
        public bool IsOn(Point3d point)
        {
            Vector3d p = point.Minus(start);
            double lengthSquared = span.Dot(span);
            double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, p.Dot(span) / lengthSquared));
            Vector3d off = new Vector3d(p.X - t * span.X, p.Y - t * span.Y, p.Z - t * span.Z);
            return off.Length <= Tolerance.EqualPoint;
        }
    }
}
