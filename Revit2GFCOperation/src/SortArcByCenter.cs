/*
 * Comparison method for List.Sort that orders arc grids by their center point.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;


//arc 按照center坐标从小到大排序（先x,y,z）
namespace Revit2GFCOperation
{
    public class SortArcByCenter
    {
        public int Compare(Element lhsElement, Element rhsElement)
        {
            int result = 0;
            // Null elements, or curves that are not arcs, compare as equal (0).
            if (lhsElement != null && rhsElement != null)
            {
                Autodesk.Revit.DB.Arc lhsArc = (lhsElement as Grid).Curve as Arc;
                Autodesk.Revit.DB.Arc rhsArc = (rhsElement as Grid).Curve as Arc;
                //有效 arc
                if (null != lhsArc && null != rhsArc)
                {
                    XYZ lhsXYZ = lhsArc.Center;
                    XYZ rhsXYZ = rhsArc.Center;
                    // Centers that are equal under IsAlmostEqualTo's default tolerance return 0
                    // before any coordinate is compared; otherwise each coordinate goes through
                    // MathUtil.CompareValue.
                    if (lhsXYZ.IsAlmostEqualTo(rhsXYZ))
                    {
                        result = 0;
                    }
                    else
                    {
                        result = MathUtil.CompareValue(lhsXYZ.X, rhsXYZ.X);
                        if (result == 0)
                        {
                            result = MathUtil.CompareValue(lhsXYZ.Y, rhsXYZ.Y);
                            if (result == 0)
                            {
                                result = MathUtil.CompareValue(lhsXYZ.Z, rhsXYZ.Z);
                            }
                        }
                    }
                }
            }
            return result;
        }

    }
}
