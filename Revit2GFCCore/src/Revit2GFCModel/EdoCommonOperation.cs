using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit2GFCModel
{
    /// <summary>
    /// Relations between elements used by the model checks: the MEP elements connected to one by
    /// connectors or by touching its body, bounding-box comparison, overlap searches, and which
    /// cost-model types the MEP and overlap checks look at.
    /// </summary>
    public static class EdoCommonOperation
    {
        /// <summary>
        /// Accessories, which must sit on a pipe or duct.
        /// </summary>
        public static List<string> AttachmentNames = new List<string> { "管道附件", "风管附件" };

        /// <summary>
        /// Equipment and terminals, whose connectors must lead to a pipe or duct.
        /// </summary>
        public static List<string> DeviceNames = new List<string> { "卫生器具", "设备", "风口", "喷头" };

        /// <summary>
        /// Line elements (pipes, ducts, trays, conduits), checked for overlaps.
        /// </summary>
        public static List<string> HostNames = new List<string> { "管道", "风管", "桥架", "线管" };

        /// <summary>
        /// Elements the conversion generates on a pipe run (fittings and accessories); they are
        /// lost unless they lie on a run.
        /// </summary>
        public static List<string> GQIGenerateAttachmentNames = new List<string> { "管件", "风管管件", "桥架配件", "线管配件", "管道附件", "风管附件" };

        /// <summary>
        /// Which partial overlaps of one cost-model category are faults; the types of one of
        /// these categories also count as the same kind of element.
        /// </summary>
        private static readonly Dictionary<string, IntersectCheckType> overlapChecks = new Dictionary<string, IntersectCheckType>
        {
            { "墙", IntersectCheckType.ParallelCheck },
            { "梁", IntersectCheckType.ParallelAndPerpendicularCheck },
            { "柱", IntersectCheckType.IntersectCheck },
            { "板", IntersectCheckType.IntersectCheck }
        };

        private static readonly BuiltInCategory[] fittingCategories =
        {
            BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_ConduitFitting
        };

        private const double Tolerance = 1e-6;

        /// <summary>
        /// A copy of the element's location curve; null for elements placed by a point.
        /// </summary>
        public static Curve GetLocationCurve(Element element)
        {
            LocationCurve location = element.Location as LocationCurve;
            return location == null || location.Curve == null ? null : location.Curve.Clone();
        }

        /// <summary>
        /// Compares the bounding boxes of two elements: -1 when they do not overlap (touching is
        /// no overlap), 0 when the second lies within the first, 1 when the first lies within
        /// the second, -2 when they overlap partly.
        /// </summary>
        public static int CompareOutline(Element element, Element other)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            BoundingBoxXYZ otherBox = other.get_BoundingBox(null);
            if (box == null || otherBox == null)
            {
                return -1;
            }
            bool overlap = Overlaps(box.Min.X, box.Max.X, otherBox.Min.X, otherBox.Max.X)
                && Overlaps(box.Min.Y, box.Max.Y, otherBox.Min.Y, otherBox.Max.Y)
                && Overlaps(box.Min.Z, box.Max.Z, otherBox.Min.Z, otherBox.Max.Z);
            if (!overlap)
            {
                return -1;
            }
            if (Contains(box, otherBox))
            {
                return 0;
            }
            return Contains(otherBox, box) ? 1 : -2;
        }

        /// <summary>
        /// The elements among the ids whose bounding boxes meet the element's, and whose bodies
        /// meet its body as well when bSolid is set; null when the element has no bounding box.
        /// </summary>
        public static IList<Element> GetIntersectedElement(Document document, Element element, IList<ElementId> elementIds, bool bSolid)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
            {
                return null;
            }
            if (elementIds == null || elementIds.Count == 0)
            {
                return new List<Element>();
            }
            FilteredElementCollector collector = new FilteredElementCollector(document, elementIds)
                .WherePasses(new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max)));
            if (bSolid)
            {
                ElementFilter bodyFilter = BodyFilter(element);
                if (bodyFilter != null)
                {
                    collector.WherePasses(bodyFilter);
                }
            }
            return collector.ToElements();
        }

        /// <summary>
        /// The ids among the given ones whose elements' bodies meet the element's body; the ids as
        /// given when the element's body cannot be tested.
        /// </summary>
        public static IList<ElementId> FilterRealIntersectElements(Document document, Element element, IList<ElementId> elementIds)
        {
            if (elementIds == null || elementIds.Count == 0)
            {
                return new List<ElementId>();
            }
            ElementFilter bodyFilter = BodyFilter(element);
            if (bodyFilter == null)
            {
                return elementIds;
            }
            return new FilteredElementCollector(document, elementIds).WherePasses(bodyFilter).ToElementIds().ToList();
        }

        /// <summary>
        /// Decides how to remove the overlaps of an element with others: an element lying within
        /// it is deleted; if it lies within another itself, it is deleted instead. Returns true
        /// when no partial overlap is left; result holds the elements to delete.
        /// </summary>
        public static bool GetDelElements(Element element, List<Element> others, ref List<Element> result)
        {
            result = new List<Element>();
            bool solved = true;
            foreach (Element other in others.Where(o => o != null && o.IsValidObject))
            {
                int relation = CompareOutline(element, other);
                if (relation == 1)
                {
                    result.Clear();
                    result.Add(element);
                    return true;
                }
                if (relation == 0)
                {
                    result.Add(other);
                }
                else if (relation == -2)
                {
                    solved = false;
                }
            }
            return solved;
        }

        /// <summary>
        /// Whether partial overlaps of elements of the type are faults, and which ones.
        /// </summary>
        public static bool IsIntersectCheckNeeded(string normerixType, ref IntersectCheckType checkType)
        {
            IntersectCheckType type;
            if (!overlapChecks.TryGetValue(RevitModel.Current().GetNORMERIXCategory(normerixType), out type))
            {
                return false;
            }
            checkType = type;
            return true;
        }

        /// <summary>
        /// The other types of the type's category when they count as the same kind of element
        /// (walls, beams, columns, slabs); null otherwise.
        /// </summary>
        public static List<string> GetIdenticalGldTypes(string normerixType)
        {
            string category = RevitModel.Current().GetNORMERIXCategory(normerixType);
            HashSet<KeywordConfig> configs;
            if (!overlapChecks.ContainsKey(category) || !RevitModel.Current().KeywordTableGTJ.TryGetValue(category, out configs))
            {
                return null;
            }
            return configs.Select(config => config.NORMERIXType).Where(type => type != normerixType).ToList();
        }

        /// <summary>
        /// The type's name as the trees show it, with its system in brackets.
        /// </summary>
        public static string GetSymbolName(FamilyTag tag)
        {
            return string.IsNullOrEmpty(tag.SystemTypeName) ? tag.Name : tag.Name + "(" + tag.SystemTypeName + ")";
        }

        /// <summary>
        /// Follows the element's connectors, and on through the fittings reached: pipes, ducts,
        /// trays and conduits go to mepCurves, fittings to fittings, other family instances
        /// (accessories, equipment) to devices. The sets are created when null.
        /// </summary>
        public static void GetConnectedEdoByConnector(RevitData data, Element element, ref HashSet<MEPCurve> mepCurves,
            ref HashSet<FamilyInstance> fittings, ref HashSet<FamilyInstance> devices)
        {
            mepCurves = mepCurves ?? new HashSet<MEPCurve>(ElementComparer.Comparer);
            fittings = fittings ?? new HashSet<FamilyInstance>(ElementComparer.Comparer);
            devices = devices ?? new HashSet<FamilyInstance>(ElementComparer.Comparer);

            HashSet<int> visited = new HashSet<int> { element.Id.IntegerValue };
            Queue<Element> queue = new Queue<Element>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                foreach (Element other in ConnectedElements(queue.Dequeue()))
                {
                    if (!visited.Add(other.Id.IntegerValue))
                    {
                        continue;
                    }
                    FamilyInstance instance = other as FamilyInstance;
                    if (other is MEPCurve)
                    {
                        mepCurves.Add(other as MEPCurve);
                    }
                    else if (instance != null && IsFitting(instance))
                    {
                        fittings.Add(instance);
                        queue.Enqueue(instance);
                    }
                    else if (instance != null)
                    {
                        devices.Add(instance);
                    }
                }
            }
        }

        /// <summary>
        /// The MEP elements whose bodies meet the element's body: pipes, ducts, trays and
        /// conduits go to mepCurves, MEP family instances to devices. The sets are created when
        /// null.
        /// </summary>
        public static void GetConnectedEdoByBodyIntersect(RevitData data, Element element, ref HashSet<MEPCurve> mepCurves,
            ref HashSet<FamilyInstance> devices)
        {
            mepCurves = mepCurves ?? new HashSet<MEPCurve>(ElementComparer.Comparer);
            devices = devices ?? new HashSet<FamilyInstance>(ElementComparer.Comparer);

            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
            {
                return;
            }
            FilteredElementCollector collector = new FilteredElementCollector(data.Document)
                .WherePasses(new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max)));
            ElementFilter bodyFilter = BodyFilter(element);
            if (bodyFilter != null)
            {
                collector.WherePasses(bodyFilter);
            }
            foreach (Element other in collector)
            {
                if (other.Id.IntegerValue == element.Id.IntegerValue)
                {
                    continue;
                }
                FamilyInstance instance = other as FamilyInstance;
                if (other is MEPCurve)
                {
                    mepCurves.Add(other as MEPCurve);
                }
                else if (instance != null && instance.MEPModel != null)
                {
                    devices.Add(instance);
                }
            }
        }

        private static IEnumerable<Element> ConnectedElements(Element element)
        {
            ConnectorManager manager = element is MEPCurve
                ? (element as MEPCurve).ConnectorManager
                : (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            if (manager == null)
            {
                yield break;
            }
            foreach (Connector connector in manager.Connectors)
            {
                foreach (Connector reference in connector.AllRefs)
                {
                    Element owner = reference.Owner;
                    if (owner != null && owner.Id.IntegerValue != element.Id.IntegerValue)
                    {
                        yield return owner;
                    }
                }
            }
        }

        private static bool IsFitting(FamilyInstance instance)
        {
            return instance.Category != null && fittingCategories.Contains((BuiltInCategory)instance.Category.Id.IntegerValue);
        }

        /// <summary>
        /// The filter of elements whose bodies meet the element's body; null for an element
        /// whose body the filter cannot test.
        /// </summary>
        private static ElementFilter BodyFilter(Element element)
        {
            try
            {
                return new ElementIntersectsElementFilter(element);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool Overlaps(double min, double max, double otherMin, double otherMax)
        {
            return Math.Min(max, otherMax) - Math.Max(min, otherMin) > Tolerance;
        }

        private static bool Contains(BoundingBoxXYZ box, BoundingBoxXYZ inner)
        {
            return inner.Min.X >= box.Min.X - Tolerance && inner.Min.Y >= box.Min.Y - Tolerance && inner.Min.Z >= box.Min.Z - Tolerance
                && inner.Max.X <= box.Max.X + Tolerance && inner.Max.Y <= box.Max.Y + Tolerance && inner.Max.Z <= box.Max.Z + Tolerance;
        }
    }
}
