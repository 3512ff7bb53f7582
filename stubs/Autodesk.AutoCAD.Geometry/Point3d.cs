// Stand-in for Autodesk.AutoCAD.Geometry.Point3d and Vector3d (AutoCAD geometry): a point and a
// vector in space. The comparisons use the library's default tolerance (Tolerance.cs).
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        internal Vector3d Minus(Point3d other) => new Vector3d(X - other.X, Y - other.Y, Z - other.Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        internal double Dot(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>Whether the directions are at right angles; a zero vector has no direction.</summary>
        public bool IsPerpendicularTo(Vector3d v)
        {
            double lengths = Length * v.Length;
            return lengths > Tolerance.EqualVector && Math.Abs(Dot(v)) / lengths <= Tolerance.EqualVector;
        }

        /// <summary>Whether the directions are the same or opposite; a zero vector has no direction.</summary>
        public bool IsParallelTo(Vector3d v)
        {
            double lengths = Length * v.Length;
            return lengths > Tolerance.EqualVector && CrossProduct(v).Length / lengths <= Tolerance.EqualVector;
        }
    }
}
