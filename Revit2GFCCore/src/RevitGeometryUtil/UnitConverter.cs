using System;

namespace RevitGeometryUtil
{
    /// <summary>
    /// Converts lengths between Revit's internal unit (the foot) and a display unit named by
    /// its string. The add-in converts to and from "Millimeters" only.
    /// </summary>
    public static class UnitConverter
    {
        private const double MillimetersPerFoot = 304.8;

        /// <summary>
        /// A length in feet, expressed in the named unit: 1 ft is 304.8 "Millimeters".
        /// </summary>
        public static double CovertFromAPI(double value, string unit)
        {
            return value * GetUnitsPerFoot(unit);
        }

        /// <summary>
        /// A length in the named unit, expressed in feet: 1000 "Millimeters" is 3.2808 ft.
        /// </summary>
        public static double CovertToAPI(double value, string unit)
        {
            return value / GetUnitsPerFoot(unit);
        }

        private static double GetUnitsPerFoot(string unit)
        {
            if (unit == "Millimeters")
            {
                return MillimetersPerFoot;
            }
            throw new NotSupportedException("Unsupported unit: " + unit);
        }
    }
}
