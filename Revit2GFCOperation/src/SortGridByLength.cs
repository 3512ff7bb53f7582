/*
 * Comparison method for List.Sort that orders grids by the length of their curves.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class SortGridByLength
    {
        public int Compare(Element lhsElement, Element rhsElement)
        {
            int result = 0;
            if (lhsElement != null && rhsElement != null)
            {
                Autodesk.Revit.DB.Grid lhsGrid = lhsElement as Autodesk.Revit.DB.Grid;
                Autodesk.Revit.DB.Grid rhsGrid = rhsElement as Autodesk.Revit.DB.Grid;
                if (lhsGrid != null && rhsGrid != null)
                {
                    double lhsVal = lhsGrid.Curve.Length;
                    double rhsVal = rhsGrid.Curve.Length;
                    // Passes rhs before lhs, the reverse of the usual order; null or non-Grid
                    // elements compare as 0.
                    result = MathUtil.CompareValue(rhsVal, lhsVal);
                }
            }
            return result;
        }
    }
}
