/*
 * Orders grids by where each one crosses a fixed reference grid, for use with List.Sort. Each
 * Compare call builds unbound lines through the end points of the reference grid and of the two
 * grids. It intersects the reference with each grid, then compares the crossings' X when the type
 * is 0 and their Y otherwise.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;
using System;


namespace Revit2GFCOperation
{
    public class SortGridByIntersectionPoint
    {
        private Autodesk.Revit.DB.Grid m_intersectGrid;
        private int m_type;

        public SortGridByIntersectionPoint(Autodesk.Revit.DB.Grid intersectGrid, int type)
        {
            m_intersectGrid = intersectGrid;
            m_type = type;
        }

        public int Compare(Autodesk.Revit.DB.Grid lhsGrid, Autodesk.Revit.DB.Grid rhsGrid)
        {
            int result = 0;
            // Rebuilding the lines from curve end points and making them unbound lets grids that
            // cross only when extended still give a crossing point.
            Line thisLine = Line.CreateBound(m_intersectGrid.Curve.GetEndPoint(0), m_intersectGrid.Curve.GetEndPoint(1));
            thisLine.MakeUnbound();
            IntersectionResultArray results1 = new IntersectionResultArray();
            Line lhsLine = Line.CreateBound(lhsGrid.Curve.GetEndPoint(0), lhsGrid.Curve.GetEndPoint(1));
            Line rhsLine = Line.CreateBound(rhsGrid.Curve.GetEndPoint(0), rhsGrid.Curve.GetEndPoint(1));
            lhsLine.MakeUnbound();
            rhsLine.MakeUnbound();
            try
            {
                thisLine.Intersect(lhsLine, out results1);
                XYZ lhsValue = results1[0].XYZPoint;
                thisLine.Intersect(rhsLine, out results1);
                XYZ rhsValue = results1[0].XYZPoint;
                // Example: with the reference along x = 5 and type 1, lhs crossing at (5,2) and
                // rhs at (5,7), Y 2 against 7 gives -1.
                if (m_type == 0)
                {
                    if (MathUtil.CompareValue(lhsValue.X, rhsValue.X) == 0)
                    {
                        return 0;
                    }
                    else if (lhsValue.X < rhsValue.X)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 1;
                    }

                }
                else
                {
                    if (MathUtil.CompareValue(lhsValue.Y, rhsValue.Y) == 0)
                    {
                        return 0;
                    }
                    else if (lhsValue.Y < rhsValue.Y)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 1;
                    }
                }
            }
            catch (Exception)
            {
                // If an intersection lookup throws, for example when no crossing point comes back,
                // the pair yields -1.
                result = -1;
            }
            return result;
        }
    }
}
