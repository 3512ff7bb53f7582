// Stand-in for Autodesk.AutoCAD.Geometry.Matrix3d (AutoCAD geometry): a 4x4 transform acting on
// column vectors (a point p maps to M * [p, 1]; the translation is in column 3). Its elements are
// read with the indexer this[row, column].
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Matrix3d
    {
        private readonly double[] elements;

        private Matrix3d(double[] elements)
        {
            this.elements = elements;
        }

        public double this[int row, int column] => elements[row * 4 + column];

        /// <summary>
        /// The matrix that maps the coordinate system (fromOrigin; fromXAxis, fromYAxis, fromZAxis)
        /// onto (toOrigin; toXAxis, toYAxis, toZAxis): fromOrigin + a*fromX + b*fromY + c*fromZ goes
        /// to toOrigin + a*toX + b*toY + c*toZ. The from axes must be independent.
        /// </summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            double[] from = Frame(fromOrigin, fromXAxis, fromYAxis, fromZAxis);
            double[] to = Frame(toOrigin, toXAxis, toYAxis, toZAxis);
            return new Matrix3d(Multiply(to, Inverse(from)));
        }

        private static double[] Frame(Point3d origin, Vector3d x, Vector3d y, Vector3d z)
        {
            return new[]
            {
                x.X, y.X, z.X, origin.X,
                x.Y, y.Y, z.Y, origin.Y,
                x.Z, y.Z, z.Z, origin.Z,
                0, 0, 0, 1,
            };
        }

        private static double[] Multiply(double[] a, double[] b)
        {
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return r;
        }

        /// <summary>The inverse of an affine frame: the inverse of its 3x3 part, and -inverse * origin.</summary>
        private static double[] Inverse(double[] m)
        {
            double a = m[0], b = m[1], c = m[2];
            double d = m[4], e = m[5], f = m[6];
            double g = m[8], h = m[9], i = m[10];
            double det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
            double scale = Math.Max(Math.Abs(a) + Math.Abs(b) + Math.Abs(c), Math.Max(Math.Abs(d) + Math.Abs(e) + Math.Abs(f), Math.Abs(g) + Math.Abs(h) + Math.Abs(i)));
            if (Math.Abs(det) <= Tolerance.EqualVector * scale * scale * scale)
                throw new ArgumentException("The axes of the coordinate system are not independent.");

            double[] r = new double[16];
            r[0] = (e * i - f * h) / det; r[1] = (c * h - b * i) / det; r[2] = (b * f - c * e) / det;
            r[4] = (f * g - d * i) / det; r[5] = (a * i - c * g) / det; r[6] = (c * d - a * f) / det;
            r[8] = (d * h - e * g) / det; r[9] = (b * g - a * h) / det; r[10] = (a * e - b * d) / det;
            for (int row = 0; row < 3; row++)
                r[row * 4 + 3] = -(r[row * 4] * m[3] + r[row * 4 + 1] * m[7] + r[row * 4 + 2] * m[11]);
            r[15] = 1;
            return r;
        }
    }
}
