// Stand-in for Autodesk.AutoCAD.Geometry.BoundBlock2d (AutoCAD geometry): a bounding block given
// as a base point and two direction vectors, that is the parallelogram
// base + s * dir1 + t * dir2 with s and t in [0, 1].
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class BoundBlock2d
    {
        private readonly Point2d basePoint;
        private readonly Vector2d dir1;
        private readonly Vector2d dir2;

        public BoundBlock2d(Point2d basePoint, Vector2d dir1, Vector2d dir2)
        {
            this.basePoint = basePoint;
            this.dir1 = dir1;
            this.dir2 = dir2;
        }

        /// <summary>
        /// Whether the point lies in the parallelogram, within Tolerance.EqualPoint of its
        /// edges. A block whose directions are parallel (or zero) is a segment (or its base point).
        /// </summary>
        public bool Contains(Point2d point)
        {
            double tol = Tolerance.EqualPoint;
            Vector2d p = point - basePoint;
            double det = Cross(dir1, dir2);
            double len1 = dir1.Length;
            double len2 = dir2.Length;
            if (Math.Abs(det) > tol * Math.Max(len1, len2))
            {
                // p = s * dir1 + t * dir2; the parameter tolerance is the distance tolerance over
                // the height of the parallelogram across each pair of edges.
                double s = Cross(p, dir2) / det;
                double t = Cross(dir1, p) / det;
                double tolS = tol * len2 / Math.Abs(det);
                double tolT = tol * len1 / Math.Abs(det);
                return s >= -tolS && s <= 1 + tolS && t >= -tolT && t <= 1 + tolT;
            }

            Vector2d axis = len1 >= len2 ? dir1 : dir2;
            double axisLen = axis.Length;
            if (axisLen <= tol)
                return p.Length <= tol;

            // Degenerate block: the segment along the axis covering both directions from the base.
            double ux = axis.X / axisLen, uy = axis.Y / axisLen;
            if (Math.Abs(p.X * uy - p.Y * ux) > tol)
                return false;
            double a = dir1.X * ux + dir1.Y * uy;
            double b = dir2.X * ux + dir2.Y * uy;
            double along = p.X * ux + p.Y * uy;
            return along >= Math.Min(0, a) + Math.Min(0, b) - tol && along <= Math.Max(0, a) + Math.Max(0, b) + tol;
        }

        private static double Cross(Vector2d a, Vector2d b) => a.X * b.Y - a.Y * b.X;
    }
}
