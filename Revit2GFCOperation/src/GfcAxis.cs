/*
 * Stores an axis system as two grid lists, parallel and intersecting, and sorts both into a fixed
 * order. Callers fill the lists through Push_Back, Insert and the other edit methods, then call
 * SortAxisLines. For a polar axis, the arc grids are sorted by radius and the radial line grids by
 * angle from the start line that GetStartLine picks. Otherwise GetAxisByType decides which list is
 * direction 0 and which is direction 1, and each is sorted by where it crosses the first grid of
 * the other. Sorting works on the stored lists, so lists already returned by GetParalleGrids or
 * GetIntersectionGrids see the new order.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.Revit.DB;
using RevitGeometryUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class GfcAxis
    {
        public BoundBlock2d ParallelogramExtent { get; set; }
        /// <summary>
        /// In a polar axis these are arc grids: GetStartLine reads the first one as an Arc, and
        /// SortArcByRadius compares them by radius.
        /// </summary>
        private List<Grid> ParallelGrids { get; set; }
        /// <summary>
        /// In a polar axis these are line grids that run through the center of the first arc;
        /// GetStartLine and SortGridByAngle read each of them as a Line.
        /// </summary>
        private List<Grid> IntersectionGrids { get; set; }
        /// <summary>
        /// ePolarAxis sends SortAxisLines and GetAxisByType down the arc and radial handling; every
        /// other value takes the straight-grid path.
        /// </summary>
        public AxisType GridType { get; set; }

        public GfcAxis()
        {
            GridType = AxisType.eNone;
            ParallelGrids = new List<Grid>();
            IntersectionGrids = new List<Grid>();
        }

        /// <summary>
        /// Both lists are copied into new List instances, so later adds or removes on the caller's
        /// lists do not change this axis, though the Grid objects themselves are shared.
        /// </summary>
        public GfcAxis(List<Grid> parallelGrids, List<Grid> intersectionGrids, AxisType axisType = AxisType.eNone)
        {
            GridType = axisType;
            ParallelGrids = new List<Grid>(parallelGrids);
            IntersectionGrids = new List<Grid>(intersectionGrids);
        }

        /// <summary>
        /// Picks which stored list counts as direction 0 or direction 1. Outside the polar case it
        /// reads the first grid of each list, so both lists need at least one grid or the indexing
        /// throws. The sign of MathUtil.GetTwoLineAngle between those two lines decides: a positive
        /// angle maps type 0 to ParallelGrids, otherwise type 0 maps to IntersectionGrids, and any
        /// other type gets the other list. The stored list itself is returned, not a copy.
        /// </summary>
        public List<Grid> GetAxisByType(int type)
        {
            // A polar axis ignores type and returns the arc list for every type.
            if (GridType == AxisType.ePolarAxis)
            {
                return ParallelGrids;
            }
            else
            {
                Grid parallelGrid = ParallelGrids[0];
                Grid intersectionGrid = IntersectionGrids[0];
                Line parallelLine = parallelGrid.Curve as Line;
                Line intersetionLine = intersectionGrid.Curve as Line;
                //Revit里的直线
                if (parallelLine != null || intersetionLine != null)
                {
                    double anlge = MathUtil.GetTwoLineAngle(parallelLine, intersetionLine);
                    if (anlge > 0)
                    {
                        if (type == 0)
                        {
                            return ParallelGrids;
                        }
                        else
                        {
                            return IntersectionGrids;
                        }

                    }
                    else
                    {
                        if (type == 0)
                        {
                            return IntersectionGrids;
                        }
                        else
                        {
                            return ParallelGrids;
                        }

                    }
                }
                else
                {
                    // Reached when neither first grid has a Line curve, so callers get null
                    // instead of a list.
                    return null;
                }
                
            }
        }
        public List<Grid> GetParalleGrids()
        {
            return ParallelGrids;
        }
        public List<Grid> GetIntersectionGrids()
        {
            return IntersectionGrids;
        }
        /// <summary>
        /// Returns 0 for any GridArrayType other than the two list kinds.
        /// </summary>
        public int Size(GridArrayType gridArrayType)
        {
            int nSize = 0;
            if (gridArrayType == GridArrayType.eParalle) nSize = ParallelGrids.Count();
            if (gridArrayType == GridArrayType.eIntersection) nSize = IntersectionGrids.Count();
            return nSize;
        }
        /// <summary>
        /// Negative or past-the-end indexes give null rather than throwing.
        /// </summary>
        public Grid GetAt(int nIndex, GridArrayType gridArrayType)
        {
            if (gridArrayType == GridArrayType.eParalle)
            {
                if (nIndex >= 0 && nIndex < ParallelGrids.Count()) return ParallelGrids[nIndex];
            }

            if (gridArrayType == GridArrayType.eIntersection)
            {
                if (nIndex >= 0 && nIndex < IntersectionGrids.Count()) return IntersectionGrids[nIndex];
            }
            return null;

        }
        /// <summary>
        /// Unlike Push_Back, this makes no duplicate check.
        /// </summary>
        public void Insert(Grid grid, int nIndex, GridArrayType gridArrayType)
        {
            // For the parallel list, an index equal to the count appends; any other index goes to
            // List.Insert, which throws for values outside 0 to Count.
            if (gridArrayType == GridArrayType.eParalle)
            {
                if (nIndex == ParallelGrids.Count()) ParallelGrids.Add(grid);
                else ParallelGrids.Insert(nIndex, grid);
            }
            if (gridArrayType == GridArrayType.eIntersection)
            {
                if (nIndex == ParallelGrids.Count()) IntersectionGrids.Add(grid);
                else IntersectionGrids.Insert(nIndex, grid);
            }
        }
        /// <summary>
        /// Appends only if no grid with the same Id is already in the chosen list, so repeated
        /// calls with one grid keep a single entry.
        /// </summary>
        public void Push_Back(Grid grid, GridArrayType gridArrayType)
        {
            if (gridArrayType == GridArrayType.eParalle)
            {
                if (!ParallelGrids.Exists(x => x.Id == grid.Id))
                {
                    ParallelGrids.Add(grid);
                }

            }
            if (gridArrayType == GridArrayType.eIntersection)
            {
                if (!IntersectionGrids.Exists(x => x.Id == grid.Id))
                {
                    IntersectionGrids.Add(grid);
                }

            }
        }
        /// <summary>
        /// Removal goes through List.Remove, so it matches by the Grid object's equality rather
        /// than by the Id check Push_Back uses. Returns false when nothing was removed or when the
        /// type names neither list.
        /// </summary>
        public bool RemoveGrid(Grid oGrid, GridArrayType gridArrayType)
        {
            if (gridArrayType == GridArrayType.eParalle)
            {
                return ParallelGrids.Remove(oGrid);
            }
            else if (gridArrayType == GridArrayType.eIntersection)
            {
                return IntersectionGrids.Remove(oGrid);
            }

            return false;
        }
        /// <summary>
        /// Invalid indexes are ignored without an error.
        /// </summary>
        public void ClearAt(int nIndex, GridArrayType gridArrayType)
        {
            if (gridArrayType == GridArrayType.eParalle)
            {
                if (nIndex >= 0 && nIndex < ParallelGrids.Count()) ParallelGrids.RemoveAt(nIndex);
            }
            if (gridArrayType == GridArrayType.eIntersection)
            {
                if (nIndex >= 0 && nIndex < IntersectionGrids.Count()) IntersectionGrids.RemoveAt(nIndex);
            }
        }
        public void Clear(GridArrayType gridArrayType)
        {
            if (gridArrayType == GridArrayType.eParalle) ParallelGrids.Clear();
            if (gridArrayType == GridArrayType.eIntersection) IntersectionGrids.Clear();
        }
        public void ClearAll()
        {
            ParallelGrids.Clear();
            IntersectionGrids.Clear();
        }
        /// <summary>
        /// Chooses the radial line grid that SortGridByAngle measures all the others from. Each
        /// radial direction is made to point away from the center of the first arc. Its
        /// counterclockwise angle from +X, seen from above because the normal is -Z, is then stored
        /// in degrees from 0 up to 360. For example, a direction of (0,1,0) gives 90.
        /// </summary>
        private Autodesk.Revit.DB.Line GetStartLine()
        {
            Line ret = null;
            Grid startGrid = ParallelGrids.First();
            Arc startArc = startGrid.Curve as Arc;
            XYZ centerOfArc = startArc.Center;            
            XYZ normalxyz = new XYZ(0, 0, -1);
            XYZ vec0 = new XYZ(1, 0, 0);
            Dictionary<int, double> dictionary1 = new Dictionary<int, double>();
            for (int i = 0; i < IntersectionGrids.Count; i++)
            {
                Grid grid = IntersectionGrids[i];
                Autodesk.Revit.DB.Line line1 = grid.Curve as Autodesk.Revit.DB.Line;
                XYZ vec1 = line1.Direction;
                // A line that ends at the center has its Direction pointing inward; negating it
                // makes every vector point outward, so the angles can be compared.
                if (line1.GetEndPoint(1).IsAlmostEqualTo(centerOfArc, 1e-3))
                {
                    vec1 = -vec1;
                }
                double angle1 = vec1.AngleOnPlaneTo(vec0, normalxyz);
                dictionary1[i] = angle1 * 180 / Math.PI;
            }
            var maxAngle = dictionary1.OrderByDescending(s => s.Value).ToDictionary(a => a.Key, b => b.Value);
            // Splits the radial lines into the upper half (0 to 180 degrees) here and the lower
            // half (above 180) further down.
            var positiveAngle = maxAngle.Where(pair => pair.Value <= 180.0);

            Dictionary<int, double> dictionary2 = new Dictionary<int, double>();
            foreach (var pair in positiveAngle)
            {
                dictionary2.Add(pair.Key, pair.Value);
            }

            // When the upper half is empty, or the lower half is empty (second check), the result
            // is the last entry of the descending order, which is the smallest angle.
            if (dictionary2.Count == 0)
            {
                ret = IntersectionGrids[maxAngle.Last().Key].Curve as Autodesk.Revit.DB.Line;
            }
            else
            {
                // Within each half, the first entry has the largest angle and the last the
                // smallest. With angles 30, 150, 210 and 330: increaseLine is 150, deontsLine is
                // 30, increaseLine2 is 330 and deontsLine2 is 210.
                var minAngle = dictionary2.OrderByDescending(s => s.Value).ToDictionary(a => a.Key, b => b.Value);
                var increaseLine = IntersectionGrids[minAngle.First().Key].Curve as Autodesk.Revit.DB.Line;
                var deontsLine = IntersectionGrids[minAngle.Last().Key].Curve as Autodesk.Revit.DB.Line;
                var negativeAngle = maxAngle.Where(pair => pair.Value > 180.0);
                Dictionary<int, double> dictionary3 = new Dictionary<int, double>();
                foreach (var pair in negativeAngle)
                {
                    dictionary3.Add(pair.Key, pair.Value);
                }
                if (dictionary3.Count == 0)
                {
                    ret = IntersectionGrids[maxAngle.Last().Key].Curve as Autodesk.Revit.DB.Line;
                }
                else
                {
                    var minAngle2 = dictionary3.OrderByDescending(s => s.Value).ToDictionary(a => a.Key, b => b.Value);
                    var increaseLine2 = IntersectionGrids[minAngle2.First().Key].Curve as Autodesk.Revit.DB.Line;
                    var deontsLine2 = IntersectionGrids[minAngle2.Last().Key].Curve as Autodesk.Revit.DB.Line;

                    // Each chosen line is intersected with the first arc and only the first result
                    // point is kept; point3 comes from deontsLine2 and point4 from increaseLine2.
                    startArc.Intersect(increaseLine, out IntersectionResultArray interResults);
                    XYZ increasePoint = interResults[0].XYZPoint;
                    startArc.Intersect(deontsLine, out interResults);
                    XYZ deontsPoint = interResults[0].XYZPoint;
                    startArc.Intersect(deontsLine2, out interResults);
                    XYZ point3 = interResults[0].XYZPoint;
                    startArc.Intersect(increaseLine2, out interResults);
                    XYZ point4 = interResults[0].XYZPoint;

                    Arc increaseArc = null;
                    Arc deontsArc = null;

                    // When each half holds a single line, both pairs of points coincide. The two
                    // arcs are then built between point4 and increasePoint, through the circle's
                    // points at +X and -X from the center, and the branches below leave them
                    // unchanged.
                    if (point4.IsAlmostEqualTo(point3, 1e-3) && increasePoint.IsAlmostEqualTo(deontsPoint, 1e-3))
                    {
                        increaseArc = Autodesk.Revit.DB.Arc.Create(point4, increasePoint, startArc.Center + new XYZ(startArc.Radius, 0, 0));
                        deontsArc = Autodesk.Revit.DB.Arc.Create(point4, increasePoint, startArc.Center - new XYZ(startArc.Radius, 0, 0));
                    }
                    // Otherwise Arc.Create(end0, end1, pointOnArc) builds increaseArc from
                    // increasePoint to point3 through point4, or through deontsPoint when the
                    // lower-half points coincide; deontsArc below is the mirror case, from
                    // deontsPoint to point4.
                    if (!point4.IsAlmostEqualTo(point3, 1e-3))
                    {
                        increaseArc = Autodesk.Revit.DB.Arc.Create(increasePoint, point3, point4);
                    }
                    else if (!increasePoint.IsAlmostEqualTo(deontsPoint, 1e-3))
                    {
                        increaseArc = Autodesk.Revit.DB.Arc.Create(increasePoint, point3, deontsPoint);
                    }

                    if (!point4.IsAlmostEqualTo(point3, 1e-3))
                    {
                        deontsArc = Autodesk.Revit.DB.Arc.Create(deontsPoint, point4, point3);
                    }
                    else if (!increasePoint.IsAlmostEqualTo(deontsPoint, 1e-3))
                    {
                        deontsArc = Autodesk.Revit.DB.Arc.Create(deontsPoint, point4, increasePoint);
                    }


                    // An unbound line from the center along +X gives the reference crossing; its
                    // first hit on the first arc is compared with its first hits on the two built
                    // arcs.
                    Autodesk.Revit.DB.Line start = Autodesk.Revit.DB.Line.CreateBound(centerOfArc, new XYZ(1, 0, 0) + centerOfArc);
                    start.MakeUnbound();

                    increaseArc.Intersect(start, out IntersectionResultArray inter1);
                    SetComparisonResult intersectionResultCode1 = deontsArc.Intersect(start, out IntersectionResultArray inter2);
                    startArc.Intersect(start, out IntersectionResultArray inter3);
                    // If only increaseArc meets that crossing, deontsLine2 starts the order; if
                    // only deontsArc meets it, deontsLine starts it. If both or neither match, the
                    // result stays null.
                    if (inter1[0].XYZPoint.IsAlmostEqualTo(inter3[0].XYZPoint, 1e-3) && !inter2[0].XYZPoint.IsAlmostEqualTo(inter3[0].XYZPoint, 1e-3))
                    {
                        ret = deontsLine2;
                    }
                    else if (!inter1[0].XYZPoint.IsAlmostEqualTo(inter3[0].XYZPoint, 1e-3) && inter2[0].XYZPoint.IsAlmostEqualTo(inter3[0].XYZPoint, 1e-3))
                    {
                        ret = deontsLine;
                    }
                }
            }


            return ret;
        }
        /// <summary>
        /// Reorders the stored lists in place; on a polar axis the arcs are sorted with
        /// SortArcByRadius and then reversed.
        /// </summary>
        public void SortAxisLines()
        {
            if (GridType == AxisType.ePolarAxis)
            {
                SortArcByRadius grid1 = new SortArcByRadius();
                ParallelGrids.Sort(grid1.Compare);
                ParallelGrids.Reverse();
                SortGridByAngle grid2 = new SortGridByAngle(GetStartLine());
                IntersectionGrids.Sort(grid2.Compare);
            }
            else
            {
                try
                {
                    // Both lists come straight from the stored fields, so sorting them reorders
                    // ParallelGrids and IntersectionGrids. The first grid of each list is taken
                    // before either sort runs.
                    List<Grid> list2 = GetAxisByType(1);
                    Grid firstLine0 = list2[0];
                    List<Grid> list1 = GetAxisByType(0);
                    Grid firstLine1 = list1[0];
                    // Type 0 lines are ordered by the Y of their crossing with list2's first grid,
                    // and type 1 lines by the X of their crossing with list1's first grid.
                    SortGridByIntersectionPoint d2 = new SortGridByIntersectionPoint(firstLine0, 1);
                    list1.Sort(d2.Compare);
                    SortGridByIntersectionPoint d3 = new SortGridByIntersectionPoint(firstLine1, 0);
                    list2.Sort(d3.Compare);

                }
                catch (Exception e)
                {
                    // Any exception, such as from empty lists or a null returned by GetAxisByType,
                    // is caught and discarded here, so the lists may keep their earlier order or a
                    // partly sorted one.
                    string error = e.Message;
                }
            }
        }
    }
}
