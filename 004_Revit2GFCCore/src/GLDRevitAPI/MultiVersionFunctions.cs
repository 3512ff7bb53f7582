using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace GLDRevitAPI
{
    /// <summary>
    /// The older name of NORMERIXRevitAPI.MultiVersionFunctions, kept for the callers that still
    /// use it; each member hands on to the member of the same name there.
    /// </summary>
    public static class MultiVersionFunctions
    {
        /// <summary>
        /// See NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal.
        /// </summary>
        public static XYZ GetPlanceFaceNormal(this PlanarFace face)
        {
            return NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face);
        }

        /// <summary>
        /// See NORMERIXRevitAPI.MultiVersionFunctions.GetLoopsList.
        /// </summary>
        public static IEnumerable<CurveLoop> GetLoopsList(Face face)
        {
            return NORMERIXRevitAPI.MultiVersionFunctions.GetLoopsList(face);
        }

        /// <summary>
        /// See NORMERIXRevitAPI.MultiVersionFunctions.ReverseCurve.
        /// </summary>
        public static Curve ReverseCurve(Curve curve)
        {
            return NORMERIXRevitAPI.MultiVersionFunctions.ReverseCurve(curve);
        }

        /// <summary>
        /// See NORMERIXRevitAPI.MultiVersionFunctions.GetGridType.
        /// </summary>
        public static GridType GetGridType(Grid grid)
        {
            return NORMERIXRevitAPI.MultiVersionFunctions.GetGridType(grid);
        }
    }
}
