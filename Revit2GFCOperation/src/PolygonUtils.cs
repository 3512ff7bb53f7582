/*
 * Planar helpers on curve outlines. One gives the area enclosed by a loop, using the shoelace
 * formula on its distinct tessellated points and only their X and Y. The other tells whether a
 * point lies inside an outline, first by an on-edge check and then by ray casting in several
 * directions.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class PolygonUtils
    {
        public static double ComputePolygonArea(CurveArray edges)
        {
            // Distinct points are kept in order of first appearance, matched with IsAlmostEqualTo;
            // the area holds only when the curves run around the loop in order.
            List<XYZ> vertices = new List<XYZ>();
            foreach (Curve curve in edges)
            {
                IList<XYZ> tessXYZs = curve.Tessellate();
                foreach (var xyz in tessXYZs)
                {
                    bool addToList = false;
                    foreach (XYZ point in vertices)
                    {
                        if (point.IsAlmostEqualTo(xyz))
                        {
                            addToList = true;
                            break;
                        }
                    }
                    if (!addToList) vertices.Add(xyz);
                }
            }

            //Get the number of vertices in the polygon
            int numVerts = vertices.Count;

            //Quit if we only have 2 or less vertices
            if (numVerts < 3)
                return 0.0;

            //Compute the area by adding up the cross products of the
            //vertex vectors
            double sum = vertices[0].Y * (vertices[numVerts - 1].X - vertices[1].X);
            // Shoelace sum of y_i times (x_{i-1} - x_{i+1}), wrapping at both ends. Square
            // (0,0),(1,0),(1,1),(0,1): the terms 0, 0, 1, 1 sum to 2, area 1.
            for (int i = 1; i < numVerts; i++)
                sum = sum + vertices[i].Y * (vertices[i - 1].X - vertices[(i + 1) % numVerts].X);
            return Math.Abs(sum / 2);
        }

        public static double ComputePolygonArea(CurveLoop edges)
        {
            CurveArray curveArr = new CurveArray();
            foreach (Curve curve in edges)
            {
                curveArr.Append(curve);
            }
            return ComputePolygonArea(curveArr);
        }

        public static bool IsInside(XYZ pt, CurveArray edges)
        {
            IList<Curve> cs = new List<Curve>();
            foreach (Curve c in edges)
            {
                cs.Add(c);
            }
            return IsInside(pt, cs);
        }

        public static bool IsInside(XYZ pt, IEnumerable<Curve> edges)
        {
            // Fewer than three edges cannot enclose anything.
            if (pt == null || edges == null || edges.Count() < 3)
                return false;

            foreach(Curve edge in edges)
            {
                IntersectionResult intersectionResult = edge.Project(pt);
                // A point within 0.0001 of any edge counts as inside.
                if(intersectionResult.Distance < 0.0001)
                {
                    return true;
                }
            }

            // Edge endpoints, used to spot a ray passing through a vertex, where counting
            // crossings is ambiguous.
            HashSet<XYZ> xyzSet = new HashSet<XYZ>(SplitXYZComparer.Comparer);
            foreach(Curve edge in edges)
            {
                xyzSet.Add(edge.GetEndPoint(0));
                xyzSet.Add(edge.GetEndPoint(1));
            }

            // Each pass casts the ray in another direction, until one passes through no vertex.
            for (double nY = -1.0; nY < 1.1; nY += 0.1)
            {
                XYZ sPt = pt;
                // Directions are (1, nY, 0) for nY from -1 to about 1 in steps of 0.1, each ray
                // reaching int.MaxValue units within the point's horizontal plane.
                XYZ ePt = sPt + new XYZ(1, nY, 0).Normalize() * int.MaxValue;
                Line rIne = Line.CreateBound(pt, ePt);
                bool isInE = false;
                int interNum = 0;
                foreach (Curve line in edges)
                {
                    IntersectionResultArray intersectionResultArray = null;
                    SetComparisonResult setComparisonResult = rIne.Intersect(line, out intersectionResultArray);
                    // Only Overlap results are counted as crossings.
                    if (setComparisonResult == SetComparisonResult.Overlap)
                    {
                        if (intersectionResultArray != null)
                        {
                            foreach (IntersectionResult interp in intersectionResultArray)
                            {
                                if (xyzSet.Contains(interp.XYZPoint))
                                {
                                    isInE = true;
                                    break;
                                }
                            }
                        }
                        // Each crossing counts: a ray can cross an arc edge twice.
                        interNum += intersectionResultArray != null ? intersectionResultArray.Size : 1;
                    }
                }

                // A ray touching a vertex is discarded. An odd count returns true at once, but an
                // even count does not end the search: false comes only after every direction is
                // even or discarded.
                if (isInE)
                {
                    continue;
                }
                if (interNum % 2 != 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
