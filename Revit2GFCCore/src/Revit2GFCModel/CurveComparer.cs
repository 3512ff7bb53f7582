using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Revit2GFCModel
{
    /// <summary>
    /// Two curves are the same edge when they are of one kind and have the same end points, in
    /// either direction, and (for curves that are not lines) the same middle point.
    /// </summary>
    public class CurveComparer : IEqualityComparer<Curve>
    {
        public static CurveComparer Comparer = new CurveComparer();

        public bool Equals(Curve x, Curve y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null || x.GetType() != y.GetType()) return false;
            XYZ x0 = x.GetEndPoint(0), x1 = x.GetEndPoint(1);
            XYZ y0 = y.GetEndPoint(0), y1 = y.GetEndPoint(1);
            bool sameEnds = (x0.IsAlmostEqualTo(y0) && x1.IsAlmostEqualTo(y1))
                || (x0.IsAlmostEqualTo(y1) && x1.IsAlmostEqualTo(y0));
            if (!sameEnds) return false;
            if (x is Line) return true;
            return x.Evaluate(0.5, true).IsAlmostEqualTo(y.Evaluate(0.5, true));
        }

        /// <summary>
        /// Equality allows a tolerance, so the hash only separates the kinds of curve.
        /// </summary>
        public int GetHashCode(Curve obj)
        {
            return obj.GetType().GetHashCode();
        }
    }
}
