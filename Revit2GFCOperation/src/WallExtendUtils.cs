/*
 * Decides whether a wall can be treated as a regular wall by turning its side faces into outer
 * boundary loops. SideCanBeNomal boxes every edge loop of the wall's side faces, sorts the boxes
 * largest first and nests each box under larger boxes that contain it. Only unnested loops become
 * WallExtend entries, and each entry must compute its own vertices. BeNomal picks the route by
 * element type, and the remaining helpers compare or cut WallExtend entries by height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NORMERIXRevitAPI;
using RevitGeometryUtil;
using GeometryUtil = RevitGeometryUtil.GeometryUtil;


namespace Revit2GFCOperation
{
    /// <summary>
    /// A loop of a side face with its bounding box, linked into a containment tree by
    /// SideCanBeNomal.
    /// </summary>
    internal class OutlineEx
    {
        /// <summary>
        /// The last larger outline found to contain this one; null marks a root loop that becomes a
        /// WallExtend.
        /// </summary>
        public OutlineEx Parent { get; set; }

        public Outline Outline { get; set; }

        private IList<OutlineEx> _children = new List<OutlineEx>();

        public IList<OutlineEx> Children { get { return _children; } }

        /// <summary>
        /// The loop's edges as curves, in the order the edge loop lists them.
        /// </summary>
        public CurveArray Edges { get; set; }
    }

    public class WallExtendUtils
    {
        /// <summary>
        /// Returns true when the element is exactly a Wall on a location curve and each root loop
        /// of its side faces of the given shell yields vertex info; subclasses of Wall fail the
        /// exact type tests. Entries are appended to extends, so the final count includes any
        /// entries the list held on entry.
        /// </summary>
        public static bool SideCanBeNomal(Element element, ref IList<WallExtend> extends,
            ShellLayerType shellType = ShellLayerType.Exterior)
        {
            if (element.GetType() != typeof(Wall))
            {
                return false;
            }
            if (extends == null) extends = new List<WallExtend>();
            Wall wall = element as Wall;
            Location location = wall.Location;
            if (location.GetType() != typeof(LocationCurve))
            {
                return false;
            }
            LocationCurve locationCurve = location as LocationCurve;
            Curve refCurve = locationCurve.Curve;
            List<OutlineEx> outlines = new List<OutlineEx>();
            IList<Reference> sideFaceRefs = HostObjectUtils.GetSideFaces(wall, shellType);
            foreach (Reference faceRef in sideFaceRefs)
            {
                GeometryObject geoObj = wall.GetGeometryObjectFromReference(faceRef);
                Face face = geoObj as Face;
                if (face == null)
                {
                    continue;
                }
                EdgeArrayArray faceLoops = face.EdgeLoops;
                // 提取直线墙
                if (refCurve is Line && faceLoops.Size > 1)
                {
                    // A straight wall whose side face has more than one loop, such as one with an
                    // opening cut through it, fails at once, before any later face is read.
                    return false;
                }
                foreach (EdgeArray loops in faceLoops)
                {
                    // 用线段集合提取几何包围盒
                    OutlineEx outlineExInfo = new OutlineEx();
                    CurveArray edgesInfo = new CurveArray();
                    foreach (Edge edge in loops)
                    {
                        Curve curve = edge.AsCurve();
                        edgesInfo.Append(curve);
                    }
                    outlineExInfo.Edges = edgesInfo;

                    BoundingBoxXYZ bbox = CurveUtils.CalCurvesBoundingBox(edgesInfo);

                    // The box is axis-aligned, so containment below is tested on boxes, not on the
                    // loops themselves.
                    outlineExInfo.Outline = new Outline(bbox.Min, bbox.Max);

                    outlines.Add(outlineExInfo);
                }
            }
            // No face or no loop gives nothing to build.
            if (outlines.Count < 1)
            {
                return false;
            }
            //包围框排序
            outlines.Sort(compareOutline);
            // 构建树状表结构
            for (int i = 0; i < outlines.Count; ++i)
            {
                OutlineEx outlineExInfo = outlines[i];
                // Only later outlines are checked, which relies on the sort placing each container
                // before what it holds; a loop inside two nested containers ends with the later
                // one as Parent but is listed in both Children lists.
                for (int j = i + 1; j < outlines.Count; ++j)
                {
                    OutlineEx child = outlines[j];
                    // The tolerance 0.01 is in Revit's internal length unit, the foot.
                    if (outlineExInfo.Outline.ContainsOtherOutline(child.Outline, 0.01))
                    {
                        child.Parent = outlineExInfo;
                        outlineExInfo.Children.Add(child);
                    }
                }
            }
            IEnumerable<OutlineEx> rootOutlines = outlines.Where(e => e.Parent == null);
            foreach (OutlineEx outlineEx in rootOutlines)
            {
                WallExtend extend = new WallExtend();
                extend.Wall = wall;
                extend.Loop = GeometryUtil.CombainLoop(outlineEx.Edges);
                if (!extend.CalVertextInfo())
                {
                    // One failing root discards every entry, including those built from earlier
                    // roots.
                    extends.Clear();
                    return false;
                }
                extends.Add(extend);
            }
            return extends.Count != 0;
        }

        /// <summary>
        /// Family instances and face walls are normal unless WallOperation reports an irregular
        /// section; other elements try the interior side faces first and then the exterior ones.
        /// </summary>
        public static bool BeNomal(Element element, ref IList<WallExtend> extends)
        {
            if (element is FamilyInstance || element is FaceWall)
            {
                if (WallOperation.IsAbnormitySectionWall(element, ref extends))
                {
                    return false;
                }

                return true;
            }
            if (SideCanBeNomal(element, ref extends, ShellLayerType.Interior))
            {
                return true;
            }
            if (SideCanBeNomal(element, ref extends, ShellLayerType.Exterior))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The lower extend is the one with the smaller bottom Z (right on a tie); the two overlap
        /// when its highest top point is above the other's lowest bottom point. Example: a lower
        /// top at 3.0 and a higher bottom at 2.9 give true, while both meeting at 3.0 give false.
        /// </summary>
        public static bool IsOverLayVertical(WallExtend left, WallExtend right)
        {
            if (left == null || right == null)
            {
                return false;
            }
            WallExtend lowerOne = null;
            WallExtend higherOne = null;
            if (Math.Min(left.PtStBottom.Z, left.PtEndBottom.Z)
                < Math.Min(right.PtStBottom.Z, right.PtEndBottom.Z))
            {
                lowerOne = left;
                higherOne = right;
            }
            else
            {
                lowerOne = right;
                higherOne = left;
            }
            // 校验Z轴范围
            double extendHeight = Math.Max(lowerOne.PtEndTop.Z, lowerOne.PtStTop.Z);
            double higherBottom = Math.Min(higherOne.PtStBottom.Z, higherOne.PtEndBottom.Z);
            if (extendHeight > higherBottom)
                return true;
            return false;
        }

        /// <summary>
        /// Builds an extend on the same wall whose corners are the curve's end points projected
        /// onto the top and bottom curves of the given extend; where a projection gives null, the
        /// matching corner of the given extend is used. Only the wall and the four corners are set.
        /// </summary>
        public static WallExtend SplitByHorizonCurve(WallExtend extend, Curve curve)
        {
            WallExtend extend1 = new WallExtend();
            extend1.Wall = extend.Wall;
            // 新段顶部线
            Curve newTopCurve = extend.TopCurve;
            Curve newBottomCurve = extend.BottomCurve;
            // 生成墙分割线
            XYZ start = curve.GetEndPoint(0);
            extend1.PtStTop = CurveUtils.GetProjectIntersectPt(start, newTopCurve);
            if (extend1.PtStTop == null)
            {
                extend1.PtStTop = extend.PtStTop;
            }
            extend1.PtStBottom = CurveUtils.GetProjectIntersectPt(start, newBottomCurve);
            if (extend1.PtStBottom == null)
            {
                extend1.PtStBottom = extend.PtStBottom;
            }
            XYZ end = curve.GetEndPoint(1);
            extend1.PtEndTop = CurveUtils.GetProjectIntersectPt(end, newTopCurve);
            if (extend1.PtEndTop == null)
            {
                extend1.PtEndTop = extend.PtEndTop;
            }

            extend1.PtEndBottom = CurveUtils.GetProjectIntersectPt(end, newBottomCurve);
            if (extend1.PtEndBottom == null)
            {
                extend1.PtEndBottom = extend.PtEndBottom;
            }
            return extend1;
        }

        /// <summary>
        /// Orders outlines by the length of their box diagonal, longest first, so that a containing
        /// box comes before the boxes inside it. Equal lengths return 1, never 0.
        /// </summary>
        private static int compareOutline(OutlineEx left, OutlineEx right)
        {
            double maxx = left.Outline.MaximumPoint.DistanceTo(left.Outline.MinimumPoint);
            double minx = right.Outline.MaximumPoint.DistanceTo(right.Outline.MinimumPoint);
            if (maxx > minx) return -1;
            return 1;
        }
    }
}
