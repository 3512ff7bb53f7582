/*
 * Cuts a polygon given as straight edges into strips bounded by vertical scan lines. Split casts a
 * line parallel to Y through each distinct endpoint X and intersects it with every edge. It keeps
 * the hits that filterNode judges to lie on the polygon, and each column becomes a Scanjoint.
 * buildShip links each column to the nearest later columns that cut a shared edge. Each column's
 * GenerateLoop then turns those links into closed loops, which Split gathers. SplitLoop separately
 * holds a tree of loops whose levels alternate between solid outline and hole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Diagnostics;

namespace Revit2GFCOperation
{
    /// <summary>
    /// A hit point plus the lines it lies on: the polygon edge and the scan line that produced it.
    /// Columns are linked by finding nodes that share one of these Line objects.
    /// </summary>
    class ScanNode
    {
        public XYZ Vertex
        {
            get { return _vertex; }
            set { _vertex = value; }
        }
        public HashSet<Line> Edges
        {
            get { return _edges; }
            set { _edges = value; }
        }

        private XYZ _vertex = new XYZ();
        private HashSet<Line> _edges = new HashSet<Line>();
    }

    public class SplitLoop
    {
        public CurveArray Edges
        {
            get { return _edges; }
            set { _edges = value; }
        }

        public SplitLoop Parent { get; set; }

        public List<SplitLoop> Children
        {
            get { return _children; }
        }

        public double Area { get; set; }

        /// <summary>
        /// True only when every edge is a Line and the tree is at most two levels deep: this loop
        /// plus children, none of which has children of its own. A grandchild makes nHeight 3 and
        /// the answer false.
        /// </summary>
        public bool CanSplit()
        {
            foreach (object obj in Edges)
            {
                if (obj.GetType() != typeof(Line)) return false;
            }
            int nHeight = 1;
            if (Children.Count > 0)
            {
                nHeight++;
            }
            if (nHeight > 1)
            {
                foreach (SplitLoop loop in Children)
                {
                    if (loop.Children.Count > 0)
                    {
                        nHeight++;
                        break;
                    }
                }
            }
            return nHeight > 2 ? false : true;
        }

        public IList<CurveArray> GetSolidOuterLoop()
        {
            List<CurveArray> outEdges = new List<CurveArray>();
            var bOut = true;
            iterateSolidOuterLoop(this, ref outEdges, ref bOut);
            return outEdges;
        }

        //是外边界，计入集合
        public static void iterateSolidOuterLoop(SplitLoop loop, ref List<CurveArray> outEdges, ref bool bOut)
        {
            // The flag flips below each level that has children, so levels alternate solid, hole,
            // solid: the root is added, its children skipped, their children added. Each child
            // gets its own copy of the flag, so one sibling's flip does not carry over to the
            // next.
            if (bOut)
            {
                outEdges.Add(loop.Edges);
            }
            if (loop.Children.Count > 0)
            {
                bOut = !bOut;
            }
            foreach (SplitLoop child in loop.Children)
            {
                bool isOut = bOut;
                iterateSolidOuterLoop(child, ref outEdges, ref isOut);
            }
        }

        private CurveArray _edges = new CurveArray();


        private List<SplitLoop> _children = new List<SplitLoop>();
    }

    public class PolygonSplit
    {
        public IList<CurveArray> Split(IEnumerable<Line> edges)
        {
            // ScanXYZComparer matches on X alone within 0.001, so endpoints stacked at one X
            // collapse into a single scan column; sorting leaves the columns in ascending X.
            HashSet<XYZ> xyzSet = new HashSet<XYZ>(ScanXYZComparer.Comparer);
            foreach (Line line in edges)
            {
                xyzSet.Add(line.GetEndPoint(0));
                xyzSet.Add(line.GetEndPoint(1));
            }

            List<XYZ> xyzList = new List<XYZ>();
            xyzList.AddRange(xyzSet);
            xyzList.Sort(ScanXYZComparer.Comparer);
            List<Line> vLineList = new List<Line>();
            foreach(XYZ pt in xyzList)
            {
                // The unbound line through each point runs along Y, so it crosses every edge that
                // spans that X.
                vLineList.Add(Line.CreateUnbound(pt, XYZ.BasisY));
            }

            // 遍历扫描垂线
            List<Scanjoint> joints = new List<Scanjoint>();
            foreach (Line vline in vLineList)
            {
                Scanjoint node = new Scanjoint();
                node.Vertex = vline.Origin;
                List<ScanNode> point=new List<ScanNode>();
                //扫描图形
                foreach (Line line in edges)
                {
                    IntersectionResultArray intersectionResultArray = new IntersectionResultArray();
                    SetComparisonResult setComparisonResult = vline.Intersect(line, out intersectionResultArray);
                    // Disjoint edges are skipped; every other intersection point becomes a node
                    // recording both the edge and this scan line.
                    if (setComparisonResult == SetComparisonResult.Disjoint)
                    {
                        continue;
                    }
                    if (intersectionResultArray == null)continue;
                    foreach(IntersectionResult intersectionResult in intersectionResultArray)
                    {
                        ScanNode pointNode = new ScanNode();
                        pointNode.Vertex = intersectionResult.XYZPoint;
                        pointNode.Edges.Add(line);
                        pointNode.Edges.Add(vline);
                        point.Add(pointNode);
                    }
                }
                node.Nodes.AddRange(filterNode(point, vline.Origin,edges));
                joints.Add(node);
            }
            // Next links must exist before GenerateLoop runs, since it builds segments only toward
            // linked columns.
            buildShip(joints);
            List<CurveArray> outList = new List<CurveArray>();
            foreach (Scanjoint joint in joints)
            {

                // A column with no linked segments yields null, which is skipped.
                IList<CurveArray> curlist = joint.GenerateLoop();
                if(curlist!=null&&curlist.Count>0)outList.AddRange(curlist);
            }
            return outList;
        }

        /// <summary>
        /// list排序
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        private int comparisonNode(ScanNode left,ScanNode right)
        {
            // Ascending Y; equal values never return 0 and count as greater.
            if (left.Vertex.Y < right.Vertex.Y) return -1;
            else return 1;
        }

        private int comparisonJoint(Scanjoint left, Scanjoint right)
        {
            // Ascending X, with the same tie rule.
            if (left.Vertex.X < right.Vertex.X) return -1;
            else return 1;
        }
        /// <summary>
        /// 构建拓扑关系
        /// </summary>
        /// <param name="joints"></param>
        /// <returns></returns>
        private Scanjoint buildShip(List<Scanjoint> joints)
        {
            Scanjoint root = null;
            // Sorting by X lets each column search only later ones. For each node the search stops
            // at the first later column holding a node with a shared line, which is the nearest
            // column cutting the same edge; an edge crossing columns 2, 3 and 4 links column 2
            // only to 3. The set drops repeats when several nodes reach the same column.
            joints.Sort(comparisonJoint);
            for (int i = 0; i < joints.Count; i++)
            {
                Scanjoint joint = joints[i];
                HashSet<Scanjoint> nextJoint = new HashSet<Scanjoint>();
                foreach (ScanNode node in joint.Nodes)
                {
                    for (int j = i + 1; j < joints.Count; j++)
                    {
                        bool isContinue = false;
                        Scanjoint secJoint = joints[j];
                        foreach(ScanNode secNode in secJoint.Nodes)
                        {
                            HashSet<Line> lInterSet = new HashSet<Line>();
                            lInterSet.UnionWith(node.Edges);
                            lInterSet.IntersectWith(secNode.Edges);
                            if (lInterSet.Count > 0)
                            {
                                nextJoint.Add(secJoint);
                                isContinue = true;
                                break;
                            }
                        }
                        if (isContinue)
                        {
                            break;
                        }
                        
                    }
                }
                joint.Next.AddRange(nextJoint);
            }
            joints.Sort(comparisonJoint);
            root = joints.First();
            return root;
        }

        /// <summary>
        /// 筛选节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="edges"></param>
        /// <returns></returns>
        private List<ScanNode> filterNode(List<ScanNode> nodes, XYZ vertext, IEnumerable<Line> edges)
        {
            // nodeSet holds every edge's tessellated points, which for lines are its endpoints, so
            // membership means the point is a polygon vertex.
            HashSet<XYZ> nodeSet = new HashSet<XYZ>(SplitXYZComparer.Comparer);
            foreach(Line line in edges)
            {
                nodeSet.UnionWith(line.Tessellate());
            }
            List<ScanNode> retNodes = new List<ScanNode>();
            // Nodes are sorted by Y, and the one at the column's own vertex is kept as the start;
            // the walk then goes outward below it and above it.
            nodes.Sort(comparisonNode);
            int index = 0;
            for (int k = 0; k < nodes.Count; k++)
            {
                if (nodes[k].Vertex.IsAlmostEqualTo(vertext))
                {
                    index = k;
                    retNodes.Add(nodes[k]);
                    break;
                }
            }
            XYZ logicNode = vertext;
            // A vertex hit is always kept. A non-vertex hit is skipped when the reference point is
            // not a vertex either. Otherwise it is kept only if the midpoint to the reference lies
            // inside the polygon, and it becomes the new reference. From a vertex at Y 0, a hit at
            // Y 2 is tested at Y 1; a further non-vertex hit at Y 5 is then skipped, since Y 2 is
            // not a vertex.
            for (int i = index-1; i > -1; i--)
            {
                XYZ pt = nodes[i].Vertex;
                if (nodeSet.Contains(pt))
                {
                    retNodes.Add(nodes[i]);
                }
                else if (!nodeSet.Contains(pt)&&!nodeSet.Contains(logicNode)) continue;
                else
                {
                    XYZ midPt = (pt + logicNode) / 2;
                    if (PolygonUtils.IsInside(midPt,edges))
                    {
                        retNodes.Add(nodes[i]);
                    }
                    logicNode = nodes[i].Vertex;
                }
            }
            logicNode = vertext;
            for (int i = index + 1; i < nodes.Count; i++)
            {
                XYZ pt = nodes[i].Vertex;
                if (nodeSet.Contains(pt))
                {
                    retNodes.Add(nodes[i]);
                }
                else if (!nodeSet.Contains(pt) && !nodeSet.Contains(logicNode)) continue;
                else
                {
                    XYZ midPt = (pt + logicNode) / 2;
                    if (PolygonUtils.IsInside(midPt, edges))
                    {
                        retNodes.Add(nodes[i]);
                    }
                    logicNode = nodes[i].Vertex;
                }
            }
            return retNodes;
        }

        /// <summary>
        /// Prints the Pre and Next counts depth-first along Next; a column reachable by two paths
        /// is printed once per path.
        /// </summary>
        private void printJoint(Scanjoint joint)
        {
            if (joint != null)
            {
                Debug.Print("jdoe::joint.Pre.Count = {0}", joint.Pre.Count);
                Debug.Print("jdoe::joint.Next.Count = {0}", joint.Next.Count);
                if (joint.Next.Count > 0)
                {
                    foreach (Scanjoint nextJoint in joint.Next)
                    {
                        printJoint(nextJoint);
                    }
                }
            }
        }
    }
}
