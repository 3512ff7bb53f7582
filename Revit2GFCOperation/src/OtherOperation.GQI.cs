/*
 * Finds a host for an element among elements of the two listed NORMERIX types, matching by
 * bounding-box overlap. It collects their ids and filters them by intersection with the element's
 * model bounding box. It returns the first match, or null when there are no candidates or no
 * overlap.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RevitGeometryUtil;
using Revit2GFCModel;
using Revit2GFCCore;


namespace Revit2GFCOperation
{
    public class GCLOtherOperation
    {
        public static Element GetSumpHost(Element element,RevitData data)
        {
           var slabs=data.FilterElementByNORMERIXType(new string[] { "筏板基础", "桩承台" });
            IList<ElementId> ids=new List<ElementId>();
            foreach(Element e in slabs)
            {
                ids.Add(e.Id);
                
            }
            // The early return is needed because the FilteredElementCollector constructor does not
            // accept an empty id collection.
            if (ids.Count == 0)
            {
                return null;
            }
            FilteredElementCollector collector = new FilteredElementCollector(data.Document, ids);
            BoundingBoxXYZ boundb = element.get_BoundingBox(null);
            Outline outline = new Outline(boundb.Min, boundb.Max);
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);
            collector.WherePasses(filter);
            var ele2 = collector.ToElements();
            if(ele2.Count>0)
            {
                // With several overlapping candidates, the choice follows the collector's order,
                // not the amount of overlap.
                return ele2[0];
            }
            return null;
        }
    }
}
