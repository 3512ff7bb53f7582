/*
 * Checks that surface-layer elements have a structural host. Wall-surface keywords are listed in
 * WALLSURFACE and the ceiling keyword in FLOORSURFACE, and an element with neither keyword is not
 * checked. WallCheck looks for a parallel host wall of the WALL keyword within half their combined
 * widths. FloorCheck asks FaceUtils whether the element meets any element of the FLOOR keyword. A
 * hostless element yields a manual result; a found host yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Revit2GFCCore;
using Revit2GFCModel;
using Revit2GFCOperation;
using RevitGeometryUtil;

namespace ModelCheck
{
    class SurfaceAndStructureLayerChecker : ElementChecker
    {
        private const string WALL = "墙";
        private const string FLOOR = "现浇板";
        private string[] WALLSURFACE = { "保温层","墙面","踢脚","墙裙"};
        private string[] FLOORSURFACE = { "天棚"};
        public SurfaceAndStructureLayerChecker(RevitData data) : base(data) { }

        public override CheckResult Check(Element element)
        {
            string gldType = RevitController.GetNORMERIXType(element, curData);
            // Matching ignores case; a null keyword matches no entry and gives null.
            if (WALLSURFACE.ToList().Exists(e => string.Compare(e, gldType,true) == 0))
            {
                return WallCheck(element);
            }
            else if (FLOORSURFACE.ToList().Exists(e => string.Compare(e, gldType,true) == 0))
            {
                return FloorCheck(element);
            }
            else
                return null;
        }
        //过滤和当前element需要进行对比的所有构件
        private IList<Element> filterHost(Element element, string gldType)
        {
            // Returns elements of gldType whose boxes intersect or lie inside the element's box,
            // each within a 0.1 tolerance in Revit internal units (feet).
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            Outline outline = new Outline(box.Min, box.Max);
            List<Element> elems = RevitController.FilterElementByNORMERIXType(gldType, curData);
            List<ElementId> ids = new List<ElementId>();
            foreach (Element e in elems) ids.Add(e.Id);
            // The early return keeps the collectors from being built over an empty id set, which
            // the Revit API rejects.
            if (ids.Count == 0) return new List<Element>();
            //构件是否在参考构件内部
            BoundingBoxIsInsideFilter insideFilter = new BoundingBoxIsInsideFilter(outline,0.1);
            FilteredElementCollector collectorInside = new FilteredElementCollector(curDoc, ids);
            collectorInside.WherePasses(insideFilter);
            //构件和参考构件相交
            BoundingBoxIntersectsFilter interFilter = new BoundingBoxIntersectsFilter(outline,0.1);
            FilteredElementCollector collector = new FilteredElementCollector(curDoc,ids);
            collector.WherePasses(interFilter);

            // UnionWith merges the inside set into the intersecting set, so an element found by
            // both filters appears once.
            IList<Element> hostElements = collector.UnionWith(collectorInside).ToElements();
                return hostElements;
            
        }
        private CheckResult errInfoWithoutHost(Element element)
        {
            CheckResult result = new CheckResult();
            result.State = RepairState.Manual;
            result.CheckKind = CheckKind;
            result.CurElement = element.Id.IntegerValue;
            result.NORMERIXType = RevitController.GetNORMERIXType(element, curData);
            result.Perfect = false;
            result.Content = CheckKindUtil.ToString(CheckKind);
            result.Descript = ErrInfo(result,"无主体,或者算量模型关键字匹配错误");
            return result;
        }
        private CheckResult WallCheck(Element element)
        {
            IList<Element> hostElems = filterHost(element, WALL);
            LocationCurve locCurve = element.Location as LocationCurve;
            // A surface element with no location curve is reported as hostless at once.
            if (locCurve == null) return errInfoWithoutHost(element);
            Curve curve = locCurve.Curve;
            IList<Wall> walls = new List<Wall>();
            foreach (Element el in hostElems)
            {
                Wall wall = el as Wall;
                // The candidates are filtered only by type keyword; a non-wall candidate leaves
                // wall null and is skipped.
                if (wall == null) { continue; }
                LocationCurve loc = wall.Location as LocationCurve;
                Curve c = loc.Curve;
                // Curve kinds must match exactly, so a straight surface never pairs with an
                // arc-based wall.
                if (c.GetType() != curve.GetType()) { continue; }
                // Each curve is replaced by the chord between its endpoints, so arcs are compared
                // by chord direction.
                Line selfLine = Line.CreateBound(curve.GetEndPoint(0),curve.GetEndPoint(1));
                Line hostLine = Line.CreateBound(c.GetEndPoint(0),c.GetEndPoint(1));
                if (!GeometryUtil.IsParallel(selfLine, hostLine)) { continue; }
                walls.Add(wall);
            }
            if (walls.Count < 1) return errInfoWithoutHost(element);
            bool judge = false;
            if (walls.Count > 0)
            {
                foreach (Wall wall in walls)
                {
                    // A surface element that is not a Wall casts to null, canBeHost returns false,
                    // and the element is reported as hostless.
                    if(!canBeHost(element as Wall, wall))continue;
                    judge = true;
                    break;
                }
            }
            if (!judge) return errInfoWithoutHost(element);
            return null;
        }
        private bool canBeHost(Wall surface, Wall host)
        {
            if (surface == null || host == null) return false;
            double distance = GetDistanceBetweenWall(surface, host);
            // The walls qualify when their location lines are no farther apart than half their
            // summed widths, plus 0.01. Example: widths 0.1 and 0.8 give 0.45; a distance of 0.455
            // passes and 0.47 fails.
            double recordDis  = (surface.Width + host.Width) / 2;
			if (distance  - recordDis > 0.01) return false;
            return true;
        }
        private double GetDistanceBetweenWall(Wall left, Wall right)
        {
            if (left == null || right == null) return double.MaxValue;
            LocationCurve lc = left.Location as LocationCurve;
			Curve lcurve = lc.Curve;
            LocationCurve rc = right.Location as LocationCurve;
			Curve rcurve = rc.Curve;
            return CurveUtils.CalParallerCurveXYDistance(lcurve, rcurve);
        }
        private CheckResult FloorCheck(Element element)
        {
            IList<Element> hostElems = filterHost(element, FLOOR);
            if (hostElems == null) return errInfoWithoutHost(element);
            // Whether a floor host exists is decided entirely by the face test against the
            // candidates from filterHost.
            bool judge = FaceUtils.JudgeSurfaceAndFloorIntersect(element, hostElems);
            if (!judge) return errInfoWithoutHost(element);
            return null;
        }
        public override CheckKind CheckKind { get { return CheckKind.SurfaceAndStructureLayer; } }
    }
}
