using Autodesk.AutoCAD.Geometry;
using Autodesk.Revit.DB;

namespace RevitGeometryUtil
{
    /// <summary>
    /// Converts between Revit's geometry types and the AutoCAD geometry types, coordinate for
    /// coordinate (no change of unit).
    /// </summary>
    public static class GeometryConverter
    {
        /// <summary>
        /// The point with the same coordinates.
        /// </summary>
        public static Point3d ToCadPoint3d(this XYZ point)
        {
            return new Point3d(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The vector with the same components.
        /// </summary>
        public static Vector3d ToCadVector3d(this XYZ vector)
        {
            return new Vector3d(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// The Revit transform doing what the matrix does. An AutoCAD matrix acts on column
        /// vectors: its first three columns are the images of the X, Y and Z axes (Revit's
        /// BasisX, BasisY, BasisZ) and its fourth column is the translation (Revit's Origin).
        /// </summary>
        public static Transform ToRvtMatrix3d(Matrix3d matrix)
        {
            Transform transform = Transform.CreateTranslation(new XYZ(matrix[0, 3], matrix[1, 3], matrix[2, 3]));
            transform.BasisX = new XYZ(matrix[0, 0], matrix[1, 0], matrix[2, 0]);
            transform.BasisY = new XYZ(matrix[0, 1], matrix[1, 1], matrix[2, 1]);
            transform.BasisZ = new XYZ(matrix[0, 2], matrix[1, 2], matrix[2, 2]);
            return transform;
        }
    }
}
