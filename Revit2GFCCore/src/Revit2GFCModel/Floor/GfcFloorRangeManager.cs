using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitExport.GMP;
using RevitGeometryUtil;

namespace Revit2GFCModel.Floor
{
    /// <summary>
    /// Assigns elements to the floors of GFloorManager by their height: a floor reaches from its
    /// Elevation up to Elevation + Height (metres, host coordinates). An element without a
    /// bounding box goes to the floor of its level.
    /// </summary>
    public static class GfcFloorRangeManager
    {
        private const double Tolerance = 1e-6;

        /// <summary>
        /// The floor in which the element's bottom lies; below all floors the lowest one, above
        /// all the highest one; null when there are no floors.
        /// </summary>
        public static GFloor GetGQIFloor(Element element, RevitData data)
        {
            List<GFloor> floors = GFloorManager.Instance().GFloors;
            if (floors.Count == 0)
            {
                return null;
            }
            double bottom, top;
            if (!GetZRange(element, data.Transform, out bottom, out top))
            {
                return LevelFloor(element, floors);
            }
            return FloorAt(bottom, floors);
        }

        /// <summary>
        /// The floors whose height range the element overlaps by more than floorBelongValue
        /// (millimetres); an element that overlaps none by that much belongs to the floor its
        /// bottom lies in.
        /// </summary>
        public static List<GFloor> GetRanges(Element element, RevitData data, double floorBelongValue)
        {
            List<GFloor> result = new List<GFloor>();
            List<GFloor> floors = GFloorManager.Instance().GFloors;
            if (floors.Count == 0)
            {
                return result;
            }
            double bottom, top;
            if (!GetZRange(element, data.Transform, out bottom, out top))
            {
                GFloor levelFloor = LevelFloor(element, floors);
                if (levelFloor != null)
                {
                    result.Add(levelFloor);
                }
                return result;
            }

            double threshold = Math.Max(floorBelongValue / 1000.0, Tolerance);
            foreach (GFloor floor in floors)
            {
                double overlap = Math.Min(top, floor.Elevation + floor.Height) - Math.Max(bottom, floor.Elevation);
                if (overlap > threshold)
                {
                    result.Add(floor);
                }
            }
            if (result.Count == 0)
            {
                result.Add(FloorAt(bottom, floors));
            }
            return result;
        }

        /// <summary>
        /// The lowest and highest point of the element's bounding box in metres, through the
        /// transform of its document; false when the element has no bounding box.
        /// </summary>
        internal static bool GetZRange(Element element, Transform transform, out double bottom, out double top)
        {
            List<double> heights = HostCorners(element, transform).Select(corner => UnitConverter.CovertFromAPI(corner.Z, "Millimeters") / 1000).ToList();
            bottom = heights.Count == 0 ? 0 : heights.Min();
            top = heights.Count == 0 ? 0 : heights.Max();
            return heights.Count > 0;
        }

        /// <summary>
        /// The corners of the element's bounding box through the transform; none when the element
        /// has no bounding box.
        /// </summary>
        internal static IEnumerable<XYZ> HostCorners(Element element, Transform transform)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
            {
                yield break;
            }
            foreach (double x in new[] { box.Min.X, box.Max.X })
            {
                foreach (double y in new[] { box.Min.Y, box.Max.Y })
                {
                    foreach (double z in new[] { box.Min.Z, box.Max.Z })
                    {
                        yield return transform.OfPoint(new XYZ(x, y, z));
                    }
                }
            }
        }

        private static GFloor FloorAt(double height, List<GFloor> floors)
        {
            foreach (GFloor floor in floors)
            {
                if (height >= floor.Elevation - Tolerance && height < floor.Elevation + floor.Height - Tolerance)
                {
                    return floor;
                }
            }
            GFloor lowest = floors.OrderBy(f => f.Elevation).First();
            return height < lowest.Elevation ? lowest : floors.OrderByDescending(f => f.Elevation).First();
        }

        private static GFloor LevelFloor(Element element, List<GFloor> floors)
        {
            ElementId levelId = element.LevelId;
            if (levelId == null)
            {
                return null;
            }
            return floors.FirstOrDefault(f => f.RevitId == levelId.IntegerValue);
        }
    }
}
