// Stand-in for Autodesk.AutoCAD.Geometry.Point2d and Vector2d (AutoCAD geometry): a point and a
// vector in the plane.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        internal double Length => System.Math.Sqrt(X * X + Y * Y);
    }
}
