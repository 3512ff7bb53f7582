/*
 * One scan column of the polygon split: its vertex, the nodes kept on its scan line and its links
 * to later columns. GenerateLoop joins each node to every node in a linked column that shares a
 * line. It then pairs the resulting segments from bottom to top into closed loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    class Scanjoint
    {
        public List<ScanNode> Nodes
        {
            get { return _nodes; }
        }

        public List<Scanjoint> Pre
        {
            get { return _pre; }
        }
        public List<Scanjoint> Next
        {
            get { return _next; }
        }

        public void SortNode()
        {
            _nodes.Sort(comparsionNode);
        }

        public XYZ Vertex
        {
            get { return _vertex; }
            set { _vertex = value; }
        }

        public int comparsionNode(ScanNode left, ScanNode right)
        {
            if (left.Vertex.Y > right.Vertex.Y) return 1;
            else return -1;
        }

        /// <summary>
        /// Orders segments by start Y. Segments starting at the same point are ordered by the Y
        /// reached a short fixed distance along each, so the one heading lower comes first.
        /// </summary>
        public int Comparison(Line left, Line right)
        {
            if (left.GetEndPoint(0).IsAlmostEqualTo(right.GetEndPoint(0)))
            {
                XYZ newLeftPt = left.GetEndPoint(0) + 0.03280839895013123 * left.Direction;
                XYZ newRightPt = right.GetEndPoint(0) + 0.03280839895013123 * right.Direction;
                if (newLeftPt.Y > newRightPt.Y) return 1;
                else return -1;
            }
            else
            {
                if (left.GetEndPoint(0).Y > right.GetEndPoint(0).Y) return 1;
                else
                {
                    return -1;
                }
            }
        }

        public IList<CurveArray> GenerateLoop()
        {
            if (Next == null) return null;
            List<CurveArray> retlist = new List<CurveArray>();
            List<Line> ret = new List<Line>();
            foreach (ScanNode mNode in Nodes)
            {
                foreach (Scanjoint nextJoint in Next)
                {
                    foreach (ScanNode nNode in nextJoint.Nodes)
                    {
                        HashSet<Line> lInterSet = new HashSet<Line>();
                        lInterSet.UnionWith(mNode.Edges);
                        lInterSet.IntersectWith(nNode.Edges);
                        if (lInterSet.Count > 0)
                        {
                            // Coincident nodes are skipped, so no zero-length segment is made.
                            if (!mNode.Vertex.IsAlmostEqualTo(nNode.Vertex))
                            {
                                ret.Add(Line.CreateBound(mNode.Vertex, nNode.Vertex));
                            }
                        }
                    }
                }
            }
            if (ret.Count < 1) return null;
            ret.Sort(Comparison);
            // Sorted segments pair up as bottom and top of a strip, (0,1), (2,3) and so on, and an
            // odd last segment is left out. Bottom (0,0)-(2,0) and top (0,3)-(2,3) give
            // (2,0)→(0,0), (0,0)→(0,3), (0,3)→(2,3), (2,3)→(2,0).
            for (int i = 0; i < ret.Count - 1; i += 2)
            {
                CurveArray newArray = new CurveArray();
                Curve c1 = ret[i].CreateReversed();// 反向
                Curve c2 = ret[i+1];
                Curve c3 = null;
                // A side is added only where the ends differ, so a strip that narrows to a point
                // becomes a triangle.
                if (!c1.GetEndPoint(1).IsAlmostEqualTo(c2.GetEndPoint(0)))
                {
                    c3 = Line.CreateBound(c1.GetEndPoint(1), c2.GetEndPoint(0));
                }
                Curve c4 = null;
                if (!c1.GetEndPoint(0).IsAlmostEqualTo(c2.GetEndPoint(1)))
                {
                    c4 = Line.CreateBound(c2.GetEndPoint(1), c1.GetEndPoint(0));
                }
                newArray.Append(c1);
                if (c3 != null) newArray.Append(c3);
                newArray.Append(c2);
                if (c4 != null) newArray.Append(c4);
                retlist.Add(newArray);
            }
            return retlist;
        }
        private List<ScanNode> _nodes = new List<ScanNode>();
        private List<Scanjoint> _pre = new List<Scanjoint>();
        private List<Scanjoint> _next = new List<Scanjoint>();
        private XYZ _vertex = new XYZ();
    }
}
