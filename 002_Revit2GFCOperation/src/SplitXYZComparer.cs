using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Revit2GFCOperation
{
    public class SplitXYZComparer: IEqualityComparer<XYZ>
    {
        /// <summary>
        /// Equality uses Revit's default tolerance, and that tolerance is not transitive.
        /// </summary>
        public bool Equals(XYZ left, XYZ right)
        {
            if (left.IsAlmostEqualTo(right))
                return true;

         
            return false;
        }

        /// <summary>
        /// Truncating the coordinate sum means points that are almost equal can still get different
        /// hashes when they straddle an integer boundary. Hash-set matching can then miss them.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return (int)(obj.X + obj.Y + obj.Z);
        }

        public static SplitXYZComparer Comparer = new SplitXYZComparer();
    }
}
