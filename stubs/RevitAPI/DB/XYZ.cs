// Stand-in for Autodesk.Revit.DB.XYZ and UV (Revit API): immutable 3-D and 2-D vectors with the
// vector arithmetic of the API.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public static XYZ Zero => new XYZ(0, 0, 0);

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZeroLength() => GetLength() < 1e-9;

        /// <summary>The unit vector; a zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            double len = GetLength();
            return len < 1e-300 ? Zero : new XYZ(X / len, Y / len, Z / len);
        }

        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        /// <summary>
        /// A null argument here throws NullReferenceException when the stub reads its X, where
        /// Revit throws ArgumentNullException; the same holds for the other methods and operators
        /// that take a vector.
        /// </summary>
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) =>
            new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public double TripleProduct(XYZ middle, XYZ right) => DotProduct(middle.CrossProduct(right));

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance) =>
            Math.Abs(X - source.X) <= tolerance && Math.Abs(Y - source.Y) <= tolerance && Math.Abs(Z - source.Z) <= tolerance;

        /// <summary>The angle between the two vectors, from 0 to π.</summary>
        public double AngleTo(XYZ source)
        {
            double cross = CrossProduct(source).GetLength();
            return Math.Atan2(cross, DotProduct(source));
        }

        /// <summary>The angle from this vector to the other, both projected on the plane of the
        /// normal, counter-clockwise about the normal, from 0 to 2π.</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = this - n * DotProduct(n);
            XYZ b = right - n * right.DotProduct(n);
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ left, XYZ right) => new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);

        public static XYZ operator -(XYZ left, XYZ right) => new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);

        public static XYZ operator -(XYZ source) => source.Negate();

        public static XYZ operator *(XYZ left, double value) => new XYZ(left.X * value, left.Y * value, left.Z * value);

        public static XYZ operator *(double value, XYZ right) => right * value;

        public static XYZ operator /(XYZ left, double value) => new XYZ(left.X / value, left.Y / value, left.Z / value);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
    }

    /// <summary>
    /// Unlike Revit's UV, this stub has no parameterless constructor and no Normalize, Negate,
    /// CrossProduct or AngleTo, so code that uses them will not build against it.
    /// </summary>
    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }

        public static UV Zero => new UV(0, 0);

        public double GetLength() => Math.Sqrt(U * U + V * V);

        public double DotProduct(UV source) => U * source.U + V * source.V;

        public double DistanceTo(UV source) => (this - source).GetLength();

        public bool IsAlmostEqualTo(UV source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(UV source, double tolerance) =>
            Math.Abs(U - source.U) <= tolerance && Math.Abs(V - source.V) <= tolerance;

        public static UV operator +(UV left, UV right) => new UV(left.U + right.U, left.V + right.V);

        public static UV operator -(UV left, UV right) => new UV(left.U - right.U, left.V - right.V);

        public static UV operator *(UV left, double value) => new UV(left.U * value, left.V * value);

        public static UV operator /(UV left, double value) => new UV(left.U / value, left.V / value);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9})", U, V);
    }
}
