/*
 * Orders line grids that share an endpoint by the angle each makes with a reference line, for use
 * as a List.Sort delegate. The reference comes from the constructor. GfcAxis.SortAxisLines passes
 * the line chosen by GetStartLine, and Compare reads that line's Direction on every call. Pairs
 * whose lines share no endpoint within 1e-3, or whose curves are not lines, compare as 0.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;
using System;


namespace Revit2GFCOperation
{
    public class SortGridByAngle
    {
        private Autodesk.Revit.DB.Line m_refLine;
        public SortGridByAngle(Autodesk.Revit.DB.Line line)
        {
            m_refLine = line;
        }
        /// <summary>
        /// The four branches differ only in which endpoints coincide. In each branch, both grid
        /// vectors are built to point away from the shared point. The reference direction is
        /// negated when its end 1 sits at that point, so all three vectors point outward.
        /// </summary>
        public int Compare(Autodesk.Revit.DB.Grid lhsGrid, Autodesk.Revit.DB.Grid rhsGrid)
        {
            int result = 0;
            XYZ dest = new XYZ(0, 0, -1);
            Autodesk.Revit.DB.Line lhsLine = lhsGrid.Curve as Autodesk.Revit.DB.Line;
            Autodesk.Revit.DB.Line rhsLine = rhsGrid.Curve as Autodesk.Revit.DB.Line;
            if (null != lhsLine && null != rhsLine)
            {
                XYZ pt0 = lhsLine.GetEndPoint(0);
                XYZ pt1 = lhsLine.GetEndPoint(1);
                XYZ pt2 = rhsLine.GetEndPoint(0);
                XYZ pt3 = rhsLine.GetEndPoint(1);
                if (pt0.IsAlmostEqualTo(pt2, 1e-3))
                {
                    XYZ vec2 = pt1 - pt0;
                    XYZ vec3 = pt3 - pt2;
                    XYZ dir1 = m_refLine.Direction;
                    if (m_refLine.GetEndPoint(1).IsAlmostEqualTo(pt0, 1e-3))
                    {
                        dir1 = -dir1;
                    }
                    // With the -Z normal, the angle is the counterclockwise turn, seen from above,
                    // from the reference to the grid vector, from 0 up to 2π. For a reference
                    // along +X, a grid vector of (0,1,0) gives π/2 and (-1,0,0) gives π.
                    double angle1 = vec2.AngleOnPlaneTo(dir1, dest);
                    // A value that CompareValue finds equal to 2π is folded to 0, so a line lying
                    // along the reference sorts at angle 0 instead of at the far end.
                    if (MathUtil.CompareValue(Math.Abs(angle1), Math.PI * 2) == 0)
                    {
                        angle1 = 0;
                    }
                    double angle2 = vec3.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle2), Math.PI * 2) == 0)
                    {
                        angle2 = 0;
                    }
                    result = MathUtil.CompareValue(angle1, angle2);

                }
                else if (pt0.IsAlmostEqualTo(pt3, 1e-3))
                {
                    XYZ vec2 = pt1 - pt0;
                    XYZ vec3 = pt2 - pt3;
                    XYZ dir1 = m_refLine.Direction;
                    if (m_refLine.GetEndPoint(1).IsAlmostEqualTo(pt0, 1e-3))
                    {
                        dir1 = -dir1;
                    }
                    double angle1 = vec2.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle1), Math.PI * 2) == 0)
                    {
                        angle1 = 0;
                    }
                    double angle2 = vec3.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle2), Math.PI * 2) == 0)
                    {
                        angle2 = 0;
                    }
                    result = MathUtil.CompareValue(angle1, angle2);
                }
                else if (pt1.IsAlmostEqualTo(pt3, 1e-3))
                {
                    XYZ vec2 = pt0 - pt1;
                    XYZ vec3 = pt2 - pt3;
                    XYZ dir1 = m_refLine.Direction;
                    if (m_refLine.GetEndPoint(1).IsAlmostEqualTo(pt1, 1e-3))
                    {
                        dir1 = -dir1;
                    }
                    double angle1 = vec2.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle1), Math.PI * 2) == 0)
                    {
                        angle1 = 0;
                    }
                    double angle2 = vec3.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle2), Math.PI * 2) == 0)
                    {
                        angle2 = 0;
                    }
                    result = MathUtil.CompareValue(angle1, angle2);
                }
                else if (pt1.IsAlmostEqualTo(pt2, 1e-3))
                {
                    XYZ vec2 = pt0 - pt1;
                    XYZ vec3 = pt3 - pt2;
                    XYZ dir1 = m_refLine.Direction;
                    if (m_refLine.GetEndPoint(1).IsAlmostEqualTo(pt1, 1e-3))
                    {
                        dir1 = -dir1;
                    }
                    double angle1 = vec2.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle1), Math.PI * 2) == 0)
                    {
                        angle1 = 0;
                    }
                    double angle2 = vec3.AngleOnPlaneTo(dir1, dest);
                    if (MathUtil.CompareValue(Math.Abs(angle2), Math.PI * 2) == 0)
                    {
                        angle2 = 0;
                    }
                    result = MathUtil.CompareValue(angle1, angle2);
                }
            }

            return result;
        }

    }
}
