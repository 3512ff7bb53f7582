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
        /// A constant hash keeps points that are almost equal in the same bucket, since tolerance-based
        /// equality cannot be split into buckets consistently. Matching then relies on Equals alone.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }

        public static SplitXYZComparer Comparer = new SplitXYZComparer();
    }
}
