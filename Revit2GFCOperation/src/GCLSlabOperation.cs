/*
 * Measures and classifies floors, roofs and ceilings from their type's layer structure and their
 * geometry. GetFloorSurfaceInfo reports the layers outside the core as surface entries.
 * GetSlabTickness sums layer widths and gates IsSlabAbnormitySolid. GetTopFaces turns the host's
 * top-face references into faces. GetHostFloor narrows the elements that data lists under the slab
 * type string to those whose bounding boxes meet the given element. FilterHostFloor then returns
 * the first of these whose vertical extent overlaps it.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using Revit2GFCModel;
using Revit2GFCCore;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class GCLSlabOperation
    {
        /// <summary>
        /// 把建模的顶棚的允许的内外表面数据传下去
        /// </summary>
        public static List<SurfaceInfo> GetFloorSurfaceInfo(Element elem, bool bInterior = false)
        {
            // surface collects the layers on one side of the core and surfaceUp those on the
            // other; the element's class picks surface's style, while surfaceUp is set up as a
            // Ceiling entry in every case.
            CompoundStructure compoundStructure = null;
            SurfaceInfo surface = new SurfaceInfo();
            SurfaceInfo surfaceUp = new SurfaceInfo();
            surfaceUp.Style = SurfaceType.Ceiling;
            if (elem is Floor)
            {
                surface.Style = SurfaceType.FloorFinish;
                compoundStructure = (elem as Floor).FloorType.GetCompoundStructure();
            }
            if (elem is RoofBase)
            {
                surface.Style = SurfaceType.Roof;
                compoundStructure = (elem as RoofBase).RoofType.GetCompoundStructure();
            }
            if (elem is Ceiling)
            {
                surface.Style = SurfaceType.FloorFinish;
                var type = elem.Document.GetElement(elem.GetTypeId()) as ElementType as CeilingType;
                compoundStructure = type.GetCompoundStructure();
            }


            List<SurfaceInfo> result = new List<SurfaceInfo>();
            // Elements other than floors, roofs and ceilings, and types whose compound structure
            // is null, end here with an empty list.
            if (null == compoundStructure)
                return result;

            var vLayers = compoundStructure.GetLayers();
            if (bInterior)
            {
                // Layers after the last core layer are walked from the end backwards, adding each
                // width to surfaceUp, whose name comes from the first of them, counted from the
                // end, that has a material. Widths 10, 200, 15 and 20 with the core at index 1
                // make surfaceUp 35 thick.
                int coreLayerIndex = compoundStructure.GetLastCoreLayerIndex();
                for (int i = vLayers.Count - 1; i > coreLayerIndex; i--)
                {
                    var layer = vLayers[i];
                    surfaceUp.Thickness += layer.Width;

                    if (string.IsNullOrEmpty(surfaceUp.Name))
                    {
                        ElementId matid = layer.MaterialId;
                        if (matid != ElementId.InvalidElementId)
                        {
                            Element layerMat = elem.Document.GetElement(matid);
                            if (layerMat != null)
                            {
                                surfaceUp.Name = layerMat.Name;
                            }
                        }
                    }
                }
            }
            else
            {
                // Layers before the first core layer are summed into surface in order; with widths
                // 10, 200, 15 and 20 and the core at index 1 only the 10 counts, and a first core
                // index of 0 leaves surface at zero thickness.
                int coreLayerIndex = compoundStructure.GetFirstCoreLayerIndex();
                for (int i = 0; i < coreLayerIndex; i++)
                {
                    var layer = vLayers[i];
                    surface.Thickness += layer.Width;

                    if (string.IsNullOrEmpty(surface.Name))
                    {
                        ElementId matid = layer.MaterialId;
                        if (matid != ElementId.InvalidElementId)
                        {
                            Element layerMat = elem.Document.GetElement(matid);
                            if (layerMat != null)
                            {
                                surface.Name = layerMat.Name;
                            }
                        }
                    }
                }
            }

            // An entry is appended only when its Invalid() reports true, so when neither does the
            // list stays empty; a missing material name is replaced with the placeholder 空.
            if (!surface.Invalid() && !surfaceUp.Invalid())
                return result;
            if (surface.Invalid())
            {
                if (string.IsNullOrEmpty(surface.Name))
                    surface.Name = "空";
                result.Add(surface);
            }

            if (surfaceUp.Invalid())
            {
                if (string.IsNullOrEmpty(surfaceUp.Name))
                    surfaceUp.Name = "空";
                result.Add(surfaceUp);
            }
            return result;
        }

        public static Element GetHostFloor(Element element, RevitData data)
        {
            // Returns null when data holds no element of the slab type or none comes near the
            // element; otherwise the nearby candidates go to the projection-checked
            // FilterHostFloor.
            IList<Element> listFloor = data.FilterElementByNORMERIXType("现浇板");
            var idsFloor = listFloor.Select(curEle => curEle.Id).ToList();
            if (idsFloor.Count < 1)
                return null;
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            Outline outLine = new Outline(box.Min, box.Max);
            // Both filters use a 0.1 tolerance in Revit's internal feet, and their union keeps
            // slabs that either overlap the element's bounding box or lie wholly inside it.
            BoundingBoxIsInsideFilter bbsifminmax = new BoundingBoxIsInsideFilter(outLine, 0.1);
            BoundingBoxIntersectsFilter bifminmax = new BoundingBoxIntersectsFilter(outLine, 0.1);
            FilteredElementCollector collector = new FilteredElementCollector(element.Document, idsFloor).WherePasses(bifminmax);
            FilteredElementCollector insideCollector = new FilteredElementCollector(element.Document, idsFloor).WherePasses(bbsifminmax);
            collector = collector.UnionWith(insideCollector);
            if (collector.Count() < 1)
                return null;
            return FilterHostFloor(element, collector.ToElements());
        }

        /// <summary>
        /// Treats each slab as a vertical interval between its top and bottom face points. Returns
        /// the first candidate, in list order, that passes JudgeSurfaceAndFloorProject and whose
        /// interval overlaps or touches the element's, tested as centre distance at most half the
        /// summed thicknesses, both rounded to four decimals. Element 0 to 0.5 and candidate 0.4 to
        /// 1.0 give 0.45 against 0.55, a match; a candidate 0.6 to 1.0 gives 0.55 against 0.45 and
        /// is skipped.
        /// </summary>
        public static Element FilterHostFloor(Element element, IList<Element> listElems)
        {
            XYZ topFacePoint = element.GetSlabFacePoint(true);
            double topZ = double.MinValue;
            if (topFacePoint != null)
                topZ = topFacePoint.Z;
            XYZ bottomFacePoint = element.GetSlabFacePoint(false);
            double bottomZ = double.MinValue;
            if (bottomFacePoint != null)
                bottomZ = bottomFacePoint.Z;
            double curTh = topZ - bottomZ;
            //计算当前板的中心点
            double center = (topZ + bottomZ) / 2.0;
            foreach (Element elem in listElems)
            {
                if (!element.JudgeSurfaceAndFloorProject(elem))
                    continue;
                double topZOther = double.MaxValue, bottomZOther = double.MaxValue;
                topFacePoint = elem.GetSlabFacePoint(true);
                if (topFacePoint != null)
                    topZOther = topFacePoint.Z;
                bottomFacePoint = elem.GetSlabFacePoint(false);
                if (bottomFacePoint != null)
                    bottomZOther = bottomFacePoint.Z;
                double curThOther = topZOther - bottomZOther;
                double centerOther = (topZOther + bottomZOther) / 2.0;

                //两板上下距离
                double dis = Math.Abs(center - centerOther);
                if (Math.Abs(Math.Round(dis, 4)) <= Math.Abs(Math.Round((curThOther + curTh) / 2, 4)))
                {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// 修改和wpf方法不一致。
        /// </summary>
        public static Element FilterHostFloor(Element element, IList<Element> listElems, List<RevitData> listData)
        {
            // Applies the same vertical overlap test as the two-argument overload, but no
            // candidate is screened by JudgeSurfaceAndFloorProject, so the first slab whose
            // thickness range meets the element's is returned.
            XYZ topFacePoint = element.GetSlabFacePoint(true);
            double topZ = double.MinValue;
            if (topFacePoint != null)
                topZ = topFacePoint.Z;
            XYZ bottomFacePoint = element.GetSlabFacePoint(false);
            double bottomZ = double.MinValue;
            if (bottomFacePoint != null)
                bottomZ = bottomFacePoint.Z;
            double curTh = topZ - bottomZ;
            //计算当前板的中心点
            double center = (topZ + bottomZ) / 2.0;

            foreach (Element elem in listElems)
            {
                RevitData curEleData = RevitController.GetRevitData(listData, element);
                RevitData otherData = RevitController.GetRevitData(listData, elem);
                double topZOther = double.MaxValue, bottomZOther = double.MaxValue;
                topFacePoint = elem.GetSlabFacePoint(true);
                if (topFacePoint != null)
                    topZOther = topFacePoint.Z;
                bottomFacePoint = elem.GetSlabFacePoint(false);
                if (bottomFacePoint != null)
                    bottomZOther = bottomFacePoint.Z;
                double curThOther = topZOther - bottomZOther;
                double centerOther = (topZOther + bottomZOther) / 2.0;

                //两板上下距离
                double dis = Math.Abs(center - centerOther);
                if (Math.Abs(Math.Round(dis, 4)) <= Math.Abs(Math.Round((curThOther + curTh) / 2, 4)))
                {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// 判断楼板、屋顶、幕墙是否异形
        /// </summary>
        public static bool IsSlabAbnormitySolid(Element element)
        {

            //判断是否单一形体
            if (GetSlabTickness(element) < 0)
                return true;

            // Returns true for anything it cannot treat as one plain slab. That covers a negative
            // thickness from GetSlabTickness, a non-planar top face, fine-detail geometry with
            // other than exactly one solid, and a solid that SplitVolumes breaks into several
            // disjoint pieces; element kinds other than roofs, ceilings and floors are abnormal as
            // well.
            if (element is RoofBase || element is Ceiling || element is Floor)
            {
                var host = element as HostObject;
                if (null == host) return true;

                IList<Face> faceCache = new List<Face>();
                // Only faces resolved from top-face references are tested, so a curved bottom or
                // side face does not make the slab abnormal here.
                var refs = HostObjectUtils.GetTopFaces(host);
                foreach (var r in refs) // bounding box faces
                {
                    var obj = element.GetGeometryObjectFromReference(r);
                    if (obj is Face)
                    {
                        var geo = obj as Face;
                        if (!(geo is PlanarFace))
                        {
                            return true;
                        }
                        faceCache.Add(geo);
                    }
                }


                Options opt = new Options();
                opt.DetailLevel = ViewDetailLevel.Fine;
                var geomElem = element.get_Geometry(opt);
                List<Solid> solidList = new List<Solid>();
                // Only solids lying directly in the geometry are counted; geometry instances are
                // not expanded.
                foreach (GeometryObject item in geomElem)
                {
                    if (item is Solid)
                    {
                        solidList.Add(item as Solid);
                    }
                }
                if (solidList.Count > 1 || solidList.Count < 1)
                {
                    return true;
                }

                var s = solidList[0];

                // 楼板建模拆为多部分
                if (SolidUtils.SplitVolumes(s).Count > 1)
                    return true;

            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 楼板的顶面
        /// </summary>
        public static List<Autodesk.Revit.DB.Face> GetTopFaces(Element element)
        {
            // Resolves each top-face reference into its geometry object and keeps those that are
            // faces, curved ones included; other element kinds get an empty list.
            List<Autodesk.Revit.DB.Face> faceCache = new List<Face>();

            if (element is RoofBase || element is Ceiling || element is Floor)
            {
                var refs = HostObjectUtils.GetTopFaces(element as HostObject);
                foreach (var r in refs) // bounding box faces
                {
                    var obj = element.GetGeometryObjectFromReference(r);
                    if (obj is Face)
                    {
                        faceCache.Add(obj as Face);
                    }
                }
            }
            return faceCache;
        }

        /// <summary>
        /// 获取板厚。
        /// 做了倾斜拉伸处理
        /// </summary>
        public static double GetSlabTickness(Element elem, bool bSplit = false)
        {
            // Thickness is the sum of all layer widths in the type's compound structure, in feet.
            // -1 marks an element that cannot be measured: a floor without the structural
            // parameter, a ceiling whose type is not a CeilingType, any other element kind, or a
            // type with no compound structure.
            double dThickness = 0.0;

            CompoundStructure compoundStructure = null;
            if (elem is RoofBase)
                compoundStructure = (elem as RoofBase).RoofType.GetCompoundStructure();
            else if (elem is Floor)
            {
                var param = elem.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                if (param == null)
                    return -1;
                compoundStructure = (elem as Floor).FloorType.GetCompoundStructure();
            }
            else if (elem is Ceiling)
            {
                var type = elem.Document.GetElement(elem.GetTypeId()) as ElementType;
                if (type != null && type is CeilingType)
                {
                    compoundStructure = (type as CeilingType).GetCompoundStructure();
                }
            }

            if (null == compoundStructure)
                return -1;

            var vLayers = compoundStructure.GetLayers();
            foreach (var item in vLayers)
            {
                dThickness += item.Width;
            }
            if (bSplit)
            {
                // With bSplit, whatever GetExteriorLayersThickness and GetInteriorLayersThickness
                // report is taken off the summed width.
                dThickness = dThickness - elem.GetExteriorLayersThickness() - elem.GetInteriorLayersThickness();
            }
            // Multiplying by 304.8 shows the feet value in millimetres.
            Debug.Print("devuser::dThickness = {0}", dThickness * 304.8);

            return dThickness;
        }
    }
}
