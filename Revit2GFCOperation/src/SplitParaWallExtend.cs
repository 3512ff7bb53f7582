/*
 * Turns a wall's split outline pieces into WallExtend objects and assigns each opening to at most
 * one piece. GenerateWallExtend builds a WallExtend for each usable loop in OutLines. It first
 * matches openings whose plan insertion point projects onto a piece's flattened bottom line. It
 * then places any openings still left by overlap of bounding boxes. Openings matched by neither
 * pass are not returned anywhere. OutLines and Openings are filled by
 * SplitWallUtils.GenerateSplitWall before this runs.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class SplitParaWallExtend : SplitWallExtend
    {
        public IList<CurveArray> OutLines
        {
            get
            {
                return _outLines;
            }
        }

        public IList<SplitOpening> Openings
        {
            get; set;
        }

        /// <summary>
        /// Reduces each box to two segments: its plan diagonal from Min to Max flattened to Z=0,
        /// and a vertical segment rising from Min by the box height. hor receives CurveUtils'
        /// overlap length of the two diagonals and ver that of the two vertical segments, so both
        /// outputs are always overwritten.
        /// </summary>
        private void calBoundingBoxOverlay(BoundingBoxXYZ left, BoundingBoxXYZ right,ref double hor, ref double ver)
        {
            XYZ pt1 = new XYZ(left.Min.X, left.Min.Y, 0);
            XYZ pt2 = new XYZ(left.Max.X, left.Max.Y, 0);
            Line curve1 = Line.CreateBound(pt1, pt2);
            Line curve2 = Line.CreateBound(left.Min, left.Min + XYZ.BasisZ * (left.Max.Z - left.Min.Z));

            pt1 = new XYZ(right.Min.X, right.Min.Y, 0);
            pt2 = new XYZ(right.Max.X, right.Max.Y, 0);
            Line curve3 = Line.CreateBound(pt1, pt2);
            Line curve4 = Line.CreateBound(right.Min, right.Min + XYZ.BasisZ * (right.Max.Z - right.Min.Z));

            hor = CurveUtils.CalCurveOverlayLength(curve1, curve3);
            ver = CurveUtils.CalCurveOverlayLength(curve2, curve4);
        }

        public IList<WallExtend> GenerateWallExtend()
        {
            IList<WallExtend> wallExt = new List<WallExtend>();
            // Working copy of the openings; a matched opening is removed from it so that no later
            // piece can claim it again.
            List<SplitOpening> allOpenings = new List<SplitOpening>();

            if (Openings != null)
                allOpenings.AddRange(Openings);

            foreach (CurveArray array in _outLines)
            {
                // A loop of fewer than three curves cannot bound a face, so no piece is made for
                // it.
                if (array.Size < 3)
                    continue;

                WallExtend wallExtItem = new WallExtend();
                wallExtItem.Loop = array;
                wallExtItem.Wall = Wall;
                // A loop rejected here produces no WallExtend, and no opening can be attached to
                // it in either pass.
                if (false == wallExtItem.CalVertextInfo())
                    continue;

                Curve curTemp = wallExtItem.BottomCurve;
                Line baseLine = curTemp as Line;
                XYZ pt1 = baseLine.GetEndPoint(0);
                XYZ pt2 = baseLine.GetEndPoint(1);
                // The bottom line is flattened to Z=0 so that it can be compared in plan with the
                // flattened insertion points below.
                baseLine = Line.CreateBound(new XYZ(pt1.X, pt1.Y, 0),
                                        new XYZ(pt2.X, pt2.Y, 0));

                // Projecting onto an unbounded copy yields a parameter even for points beyond the
                // segment's ends. IsInside on the bounded line then tests whether the point falls
                // within the segment.
                Line unboundLine = (baseLine.Clone()) as Line;
                //创建一条无界线
                unboundLine.MakeUnbound();

                for (int i = 0; i < allOpenings.Count; i++)
                {
                    XYZ secPt = allOpenings[i].InsertPt;
                    secPt = new XYZ(secPt.X, secPt.Y, 0);
                    // find p's projection to lineUnbound
                    IntersectionResult result = unboundLine.Project(secPt);
                    double tmpParam = result.Parameter;
                    if (!baseLine.IsInside(tmpParam))
                    {
                        continue;
                    }

                    wallExtItem.Openings.Add(allOpenings[i]);
                    // Removing the item and stepping i back keeps the index on the opening that
                    // slid into slot i.
                    allOpenings.RemoveAt(i);
                    i--;
                }
                wallExt.Add(wallExtItem);
            }

            // Second pass for openings that lie beside every bottom line. Each goes to the first
            // piece whose tessellated loop box overlaps the opening's model-space outline box by a
            // positive length both in plan and vertically.
            for (int i = 0; i < allOpenings.Count; i++)
            {
                List<XYZ> collect = new List<XYZ>();
                foreach (Curve cur in allOpenings[i].VerOutLine)
                {
                    collect.AddRange(cur.Tessellate());
                }

                BoundingBoxXYZ openingBounding = CurveUtils.CalCurvesBoundingBox(collect);

                foreach (WallExtend ext in wallExt)
                {
                    List<XYZ> collectExt = new List<XYZ>();
                    foreach (Curve cur in ext.Loop)
                    {
                        collectExt.AddRange(cur.Tessellate());
                    }

                    BoundingBoxXYZ extBounding = CurveUtils.CalCurvesBoundingBox(collectExt);

                    double longth = double.MinValue;
                    double width = double.MinValue;
                    calBoundingBoxOverlay(openingBounding,extBounding,ref longth, ref width);

                    if (longth > 0 && width > 0)
                    {
                        ext.Openings.Add(allOpenings[i]);
                        allOpenings.RemoveAt(i);
                        i--;
                        // After the removal, i-- lets the outer loop revisit slot i, which now
                        // holds the next opening, and break stops further pieces from claiming
                        // this one.
                        break;
                    }
                }
            }

            return wallExt;
        }

        /// <summary>
        /// Backing list for OutLines. It starts empty and is filled by GenerateSplitWall with
        /// pieces already mapped back to model coordinates.
        /// </summary>
        IList<CurveArray> _outLines = new List<CurveArray>();
    }
}
