/*
 * Comparison method for List.Sort that orders arc grids by radius; GfcAxis.SortAxisLines uses it
 * on the polar arcs and then reverses the result.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class SortArcByRadius
    {
        public int Compare(Element lhsElement, Element rhsElement)
        {
            int result = 0;
            if (lhsElement != null && rhsElement != null)
            {
                Autodesk.Revit.DB.Arc lhsArc = (lhsElement as Autodesk.Revit.DB.Grid).Curve as Arc;
                Autodesk.Revit.DB.Arc rhsArc = (rhsElement as Autodesk.Revit.DB.Grid).Curve as Arc;
                //有效 arc
                if (null != lhsArc && null != rhsArc)
                {
                    double lhsValue = lhsArc.Radius;
                    double rhsValue = rhsArc.Radius;
                    // Passes rhs before lhs, the reverse of the argument order SortArcByCenter
                    // uses; null elements or non-arc curves give 0.
                    result = MathUtil.CompareValue(rhsValue, lhsValue);
                }
            }
            return result;
        }

    }
}
