using System;
using Autodesk.Revit.DB;

namespace RevitGeometryUtil
{
    /// <summary>
    /// Comparisons of numbers with a tolerance, and angles of lines in plan.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// Tolerance of CompareValue and of the two-argument IsAlmostEqual.
        /// </summary>
        internal const double Epsilon = 1e-6;

        /// <summary>
        /// 1 when the first value is greater, -1 when it is smaller, 0 when the two differ by no
        /// more than the tolerance.
        /// </summary>
        public static int CompareValue(double value1, double value2)
        {
            if (Math.Abs(value1 - value2) <= Epsilon)
            {
                return 0;
            }
            return value1 > value2 ? 1 : -1;
        }

        /// <summary>
        /// Whether two values differ by no more than the default tolerance.
        /// </summary>
        public static bool IsAlmostEqual(this double value1, double value2)
        {
            return IsAlmostEqual(value1, value2, Epsilon);
        }

        /// <summary>
        /// Whether two values differ by no more than the given tolerance.
        /// </summary>
        public static bool IsAlmostEqual(double value1, double value2, double tolerance)
        {
            return Math.Abs(value1 - value2) <= tolerance;
        }

        /// <summary>
        /// The value rounded to three decimals (a millimetre when the value is in metres), so
        /// that rounding noise does not show in an exported number.
        /// </summary>
        public static double GetLessPrecisionValue(double value)
        {
            return Math.Round(value, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The angle in plan (XY) from the first line to the second, counter-clockwise positive,
        /// whichever way each line was drawn: each is taken along the direction that points to +Y
        /// (to +X when it runs along X), so the angle is in (-π, π). For a line along X and one
        /// along Y it is π/2, and -π/2 the other way round (GfcAxis then takes the group of the
        /// first line of a positive angle as the lines across).
        /// </summary>
        public static double GetTwoLineAngle(Line line1, Line line2)
        {
            return GetPlanAngle(line2) - GetPlanAngle(line1);
        }

        private static double GetPlanAngle(Line line)
        {
            XYZ dir = line.Direction;
            bool reversed = dir.Y < -Epsilon || (Math.Abs(dir.Y) <= Epsilon && dir.X < 0);
            return reversed ? Math.Atan2(-dir.Y, -dir.X) : Math.Atan2(dir.Y, dir.X);
        }

        /// <summary>
        /// The rotation in plan of the line's direction from +X, counter-clockwise positive, in
        /// [-π, π]: 0 for a line drawn along +X, ±π for one drawn along -X, π/2 for one along +Y.
        /// </summary>
        public static double GetLineRotationAngle(Line line)
        {
            XYZ dir = line.Direction;
            return Math.Atan2(dir.Y, dir.X);
        }
    }
}
