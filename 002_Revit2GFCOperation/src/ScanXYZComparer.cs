using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    /// <summary>
    /// Equality and ordering use X only. Hashes are the truncated X, so X values within the
    /// tolerance but on either side of an integer hash differently.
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
            return (int)obj.X;
        }

        public int Compare(XYZ left, XYZ right)
        {
            // Never returns 0.
            if(left.X < right.X)return -1;
            else return 1;
        }
    }
}
