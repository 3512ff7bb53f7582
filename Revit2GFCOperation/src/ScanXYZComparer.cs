using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    /// <summary>
    /// Equality and ordering use X only. The hash is constant, since equality within a
    /// tolerance cannot be split into buckets; matching relies on Equals alone.
    /// </summary>
    class ScanXYZComparer:IEqualityComparer<XYZ>,IComparer<XYZ>
    {
        public static ScanXYZComparer Comparer = new ScanXYZComparer();

        public bool Equals(XYZ left ,XYZ right)
        {
            if (Math.Abs(left.X- right.X)<0.001)return true;
            else return false;
        }
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }

        public int Compare(XYZ left, XYZ right)
        {
            // Never returns 0.
            if(left.X < right.X)return -1;
            else return 1;
        }
    }
}
