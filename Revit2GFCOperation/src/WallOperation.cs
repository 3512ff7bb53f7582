/*
 * Reads Revit wall data and derives the geometry used for conversion. It takes the material name
 * and core thickness from the compound structure, the core centreline, and finish and insulation
 * lines offset from that centreline. It also finds host walls and builds WallExtend descriptions
 * of irregular or tilted sections. GetSurfaceInfo relies on GetWallCoreLocation and
 * GetCoreLayersThickness and passes its offsets to TransformSurfaceCurve, while
 * GetWallCoreLocation uses TransformCurve. Both GetHostWall overloads narrow candidates by curve
 * type, plan parallelism, centreline distance against half the summed widths, and plan and
 * vertical overlap. IsAbnormitySectionWall works from a wall's single solid through
 * GetActualCurves, IsTiltWall and the tilt helpers.
 */
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using Revit2GFCCore;
using Revit2GFCModel;
using RevitGeometryUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class WallOperation
    {

        /// <summary>
        /// 获取平面墙移动方向
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static XYZ GetSurfaceMoveDirection(Curve left, Curve right)
        {
            if (left == null || right == null)
                throw new Exception();
            XYZ start = right.GetEndPoint(0);
            IntersectionResult pre = left.Project(start);
            IntersectionResult curPoint = right.Project(pre.XYZPoint);

            return (pre.XYZPoint - curPoint.XYZPoint).Normalize();
        }

        /// <summary>
        /// Returns the name of the material on the first core layer. The fixed default name is
        /// returned for a non-Wall element, a type without compound structure, a negative core
        /// index, an invalid material id, or an id that does not resolve to a Material.
        /// </summary>
        public static string GetWallMaterial(Element element)
        {
            if (element is Wall)
            {
                Wall wall = element as Wall;
                WallType wallType = wall.WallType;
                CompoundStructure structure = wallType.GetCompoundStructure();
                if (structure == null)
                {
                    return "现浇混凝土";
                }
                int index = structure.GetFirstCoreLayerIndex();
                if (index < 0)
                {
                    return "现浇混凝土";
                }
                CompoundStructureLayer layer = structure.GetLayers()[index];
                ElementId id = layer.MaterialId;
                if (id == ElementId.InvalidElementId)
                    return "现浇混凝土";
                Element material = element.Document.GetElement(id);
                if (material is Material)
                {
                    Material mt = material as Material;
                    if (mt != null)
                    {
                        return mt.Name;
                    }
                }
            }
            return "现浇混凝土";
        }

        /// <summary>
        /// 获取墙体的核心层厚度.
        /// </summary>
        /// <param name="elem">The element.</param>
        /// <returns>核心层厚度</returns>
        public static double GetCoreLayersThickness(Element elem)
        {
            if (null == elem)
                throw new Exception("获取墙体厚度失败!");

            double thickness = 0.0;
            WallType wallType = elem.Document.GetElement(elem.GetTypeId()) as WallType;
            if (null == wallType)
                return 0;

            if (wallType.Kind == WallKind.Curtain)
            {
                return 0;
            }

            // 获取核心层层数据，墙体厚度
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (null == cs)
                return 0;
            int firstIndex = cs.GetFirstCoreLayerIndex();
            int lastIndex = cs.GetLastCoreLayerIndex();
            if (lastIndex < firstIndex)
                throw new InvalidOperationException("获取墙体厚度失败!");

            IList<CompoundStructureLayer> layers = cs.GetLayers();
            if (null == layers)
                throw new InvalidOperationException("获取墙体厚度失败!");

            if (firstIndex == lastIndex)
            {
                thickness = layers[firstIndex].Width;
            }
            else
            {
                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    thickness += layers[i].Width;
                }
            }
            return thickness;
        }

        /// <summary>
        /// 获取墙的剖面核心层中心线
        /// </summary>
        /// <param name="elem">墙</param>
        /// <returns>墙的核心层中心线</returns>
        public static Curve GetWallCoreLocation(Element elem, WallExtend extend)
        {
            if (null == elem)
                throw new Exception("获取墙体迹线失败!");

            Location location = elem.Location;
            Curve curve = null;
            if (location is LocationCurve)
            {
                curve = (location as LocationCurve).Curve;
            }
            else
            {
                curve = extend.ActualCurve;
            }

            WallType wallType = elem.Document.GetElement(elem.GetTypeId()) as WallType;
            if (null == wallType)
                return curve;

            if (wallType.Kind == WallKind.Curtain)
            {
                return curve;
            }

            CompoundStructure cs = wallType.GetCompoundStructure();
            if (null == cs)
                return curve;
            double offset = 0.0;
            int firstCoreLayerIndex = cs.GetFirstCoreLayerIndex();
            double CoreDis = GetCoreLayersThickness(elem);
            XYZ orientation = null;

            double dis = 0.0;
            // dis is the total width of the layers before the core, so dis2 is the middle of the
            // core measured from the layer-0 face.
            for (int i = 0; i < firstCoreLayerIndex; i++)
            {
                dis += cs.GetLayerWidth(i);
            }
            double dis2 = dis + CoreDis / 2;
            // Example: width 0.8 with layers 0.1, core 0.4 and 0.3 gives dis2 0.3 against 0.4, so
            // the curve moves 0.1 along Orientation. Layers 0.3, core 0.4 and 0.1 give dis2 0.5,
            // so it moves 0.1 along the negated Orientation.
            if (dis2 > (wallType.Width / 2))
            {
                // 向内侧偏移-->偏移方向和墙body朝向相反
                // 向内侧偏移的偏移朝向和墙internal_outside相同
                if (elem is Wall)
                {
                    orientation = (elem as Wall).Orientation.Negate();
                }
                else
                {
                    orientation = extend.Orientation.Negate();
                }
                offset = dis2 - (wallType.Width / 2);
            }
            else
            {
                // 向外侧偏移-->偏移方向和墙body朝向相同
                // 向外侧偏移的偏移朝向和墙internal_outside相反
                if (elem is Wall)
                {
                    orientation = (elem as Wall).Orientation;
                }
                else
                {
                    orientation = extend.Orientation;
                }
                offset = (wallType.Width / 2) - dis2;
            }

            return TransformCurve(curve, orientation, offset);
        }

        /// <summary>
        /// 获取两堵墙外侧面在竖直方向上的重合长度
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static double GetWallVerOverlayLenght(Wall left, Wall right)
        {
            if (left == null || right == null)
                return 0;

            Face leftFace = null;
            IList<Reference> references = HostObjectUtils.GetSideFaces(left, ShellLayerType.Exterior);
            foreach (Reference reference in references)
            {
                GeometryObject element = left.GetGeometryObjectFromReference(reference);
                if (element is Face)
                {
                    leftFace = element as Face;
                    break;
                }
            }
            Face rightFace = null;
            references = HostObjectUtils.GetSideFaces(right, ShellLayerType.Exterior);
            foreach (Reference reference in references)
            {
                GeometryObject element = right.GetGeometryObjectFromReference(reference);
                if (element is Face)
                {
                    rightFace = element as Face;
                    break;
                }
            }

            if (leftFace == null || rightFace == null) return 0;

            return FaceUtils.GetFaceVerticalOverlayLength(leftFace, rightFace);
        }

        /// <summary>
        /// 找到墙上主体构件.
        /// </summary>
        public static List<Wall> GetHostWall(Element elem, Document doc)
        {
            // 块的包围盒
            BoundingBoxXYZ box = elem.get_BoundingBox(null);

            // Candidates are the union of walls whose boxes lie inside elem's box (0.05 tolerance)
            // and walls whose boxes touch it (0.1 tolerance), in internal feet. elem must be a
            // Wall with a bounding box and a LocationCurve, and every candidate is read through
            // its LocationCurve.
            FilteredElementCollector filterCollector1 = new FilteredElementCollector(doc);
            FilteredElementCollector filterCollector2 = new FilteredElementCollector(doc);

            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            filterCollector1.WherePasses(filter);
            filterCollector2.WherePasses(filter);
            Outline outline = new Outline(box.Min, box.Max);
            // 过滤包围盒包含的墙
            BoundingBoxIsInsideFilter insideFilter = new BoundingBoxIsInsideFilter(outline, 0.05);
            filterCollector1.WherePasses(insideFilter);

            BoundingBoxIntersectsFilter bigOutline = new BoundingBoxIntersectsFilter(outline, 0.1);
            filterCollector2.WherePasses(bigOutline);

            IList<Element> wallList = filterCollector2.UnionWith(filterCollector1).ToElements();

            // result gathers the walls that pass the curve-type and plan-parallel tests; finalRes
            // keeps those that also pass the distance and overlap tests.
            IList<Wall> result = new List<Wall>();
            foreach (Element el in wallList)
            {
                // 排除自己
                if (el.Id.IntegerValue == elem.Id.IntegerValue)
                {
                    continue;
                }

                // 判断两块墙的类型
                LocationCurve loccur = elem.Location as LocationCurve;
                Curve block = loccur.Curve;
                Wall wall = el as Wall;
                LocationCurve wallloccur = wall.Location as LocationCurve;
                Curve wallCurve = wallloccur.Curve;
                // A line is compared only with a line and an arc only with an arc, since the exact
                // curve types must match.
                if (wallCurve.GetType() != block.GetType())
                {
                    continue;
                }

                // 判断两堵墙是否平行
                if (!CurveUtils.IsParallerCurveInXYPlane(block, wallCurve))
                {
                    continue;
                }

                result.Add(wall);
            }

            List<Wall> finalRes = new List<Wall>();
            // 进行丁头墙部分的判断
            if (result.Count > 0)
            {
                foreach (Wall hostWall in result)
                {
                    double dis = GetDistanceBetweenWall(elem, hostWall);
                    // The distance between location curves may exceed half the summed widths by at
                    // most 0.001, so the two walls touch or overlap. Example: widths 0.6 and 0.4
                    // allow 0.5; a distance of 0.5005 passes and 0.502 is skipped.
                    if (dis - ((elem as Wall).Width + hostWall.Width) / 2 > 0.001)
                    {
                        continue;
                    }

                    // 完全平行的条件
                    // 1. 当前墙和其主体墙的中心线重合长度超过0.1m
                    // 2. 两者在竖直方向上的重合长度超过0.05m
                    double dOverlay =
                        CurveUtils.CalCurveOverlayLength(
                            (elem.Location as LocationCurve).Curve,
                            (hostWall.Location as LocationCurve).Curve);

                    // 1. 当前墙和其主体墙的剖面线重合长度超过0.1m 0.32808398950131235
                    // 2. 两者在竖直方向上的重合长度超过0.05m   0.16404199475065617
                    if (dOverlay > 0.32808398950131235)
                    {
                        if (GetWallVerOverlayLenght(elem as Wall, hostWall) > 0.16404199475065617)
                            finalRes.Add(hostWall);
                    }
                }
            }

            return finalRes;
        }

        /// <summary>
        /// 获取两堵墙的距离
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static double GetDistanceBetweenWall(Element left, Element right)
        {
            if (left == null || right == null)
                return double.MaxValue;

            LocationCurve leftLoccur = left.Location as LocationCurve;
            Curve leftCurve = leftLoccur.Curve;

            LocationCurve rightLoccur = right.Location as LocationCurve;
            Curve rightCurve = rightLoccur.Curve;

            return CurveUtils.CalParallerCurveXYDistance(leftCurve, rightCurve);
        }

        /// <summary>
        /// 获取墙的主体构件
        /// </summary>
        /// <param name="elem">The element.</param>
        /// <param name="listData">The data.</param>
        /// <returns>Returns a list of hosts of the element</returns>
        public static List<Element> GetHostWall(Element elem, List<RevitData> listData)
        {
            // Candidates come from RevitController.GetParentRelation, limited to the two type
            // names in swallTypeArray.
            string[] swallTypeArray = { "剪力墙", "砌体墙" };
            List<Element> listelem = RevitController.GetParentRelation(elem, listData, swallTypeArray);
            // elem itself and ids already accepted are skipped, so each host appears once.
            List<Element> finalRes = new List<Element>();
            RevitData thiswall = RevitController.GetRevitData(listData, elem);
            foreach (Element parentElem in listelem)
            {
                if (parentElem.Id.IntegerValue == elem.Id.IntegerValue)
                {
                    continue;
                }

                if (finalRes.Count(w => w.Id == parentElem.Id) != 0)
                {
                    continue;
                }

                // A non-Wall parent is accepted when its NORMERIX type is in swallTypeArray and
                // GetFamilyInstanceHostWall finds a close face pair.
                Wall wall = parentElem as Wall;
                if (wall == null)
                {
                    string type = thiswall.GetNORMERIXType(parentElem);
                    if (swallTypeArray.Contains(type))
                    {
                        if (GetFamilyInstanceHostWall(elem, parentElem))
                        {
                            finalRes.Add(parentElem);
                        }
                    }
                }
                else
                {
                    RevitData data = RevitController.GetRevitData(listData, parentElem);
                    LocationCurve loccur = elem.Location as LocationCurve;
                    // elem must be a Wall with a LocationCurve and must have a RevitData entry in
                    // listData, since its curve, transform and width are read directly.
                    Curve block = loccur.Curve.CreateTransformed(thiswall.Transform);

                    //wall本地坐标转换为型心坐标
                    LocationCurve wallloccur = wall.Location as LocationCurve;
                    Curve transWallCurve = wallloccur.Curve.CreateTransformed(data.Transform);
                    if (transWallCurve.GetType() != block.GetType())
                    {
                        continue;
                    }

                    // 判断两堵墙是否平行
                    if (!CurveUtils.IsParallerCurveInXYPlane(block, transWallCurve))
                    {
                        continue;
                    }

                    // 判断两堵墙的距离小于墙的半宽
                    double dis = GetDistanceBetweenWall(elem, wall, listData);
                    // Applies the same touching test as the Document overload, on curves mapped by
                    // each element's transform.
                    if (dis - (((elem as Wall).Width + wall.Width) / 2) > 0.001)
                    {
                        continue;
                    }

                    double dOverlay =
                        CurveUtils.CalCurveOverlayLength(
                            (elem.Location as LocationCurve).Curve.CreateTransformed(thiswall.Transform),
                            (wall.Location as LocationCurve).Curve.CreateTransformed(data.Transform));
                    if (dOverlay > 0.32808398950131235)
                    {
                        // When elem's NORMERIX type is one of the two names compared here, plan
                        // overlap alone is enough. Other elements also need more than 0.05 m of
                        // vertical overlap between exterior faces.
                        string cename = thiswall.GetNORMERIXType(elem);
                        if (string.CompareOrdinal(cename, "踢脚") == 0 || string.CompareOrdinal(cename, "墙裙") == 0)
                        {
                            finalRes.Add(wall);
                        }
                        else
                        {
                            if (GetWallVerOverlayLenght(elem as Wall, wall) > 0.16404199475065617)
                                finalRes.Add(wall);
                        }
                    }
                }
            }

            return finalRes;
        }

        /// <summary>
        /// Both elements must yield exactly one solid, and only planar faces are compared. The test
        /// passes on the first pair of faces with equal normals where elem's face origin projects
        /// onto the parent face at a distance no greater than elem's WallType width. Non-HostObject
        /// elements never pass. Any exception gives false.
        /// </summary>
        public static bool GetFamilyInstanceHostWall(Element elem, Element parentElem)
        {
            try
            {
                List<Solid> containerSolids = new List<Solid>();
                List<Mesh> containerMeshs = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(elem, ref containerSolids, ref containerMeshs, false);
                if (containerSolids.Count != 1)
                {
                    return false;
                }

                List<Solid> parentSolids = new List<Solid>();
                List<Mesh> parentMeshs = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(parentElem, ref parentSolids, ref parentMeshs, false);
                if (parentSolids.Count != 1)
                {
                    return false;
                }

                List<Face> faceList1 = containerSolids[0].Faces.Cast<Face>().ToList();
                List<PlanarFace> planarFaces1 = faceList1.Where(face => face is PlanarFace).Cast<PlanarFace>().ToList();
                
                List<Face> faceList2 = parentSolids[0].Faces.Cast<Face>().ToList();
                List<PlanarFace> planarFaces2 = faceList2.Where(face => face is PlanarFace).Cast<PlanarFace>().ToList();

                foreach (PlanarFace face1 in planarFaces1)
                {
                    foreach (PlanarFace face2 in planarFaces2)
                    {
                        if (face2.GetPlanceFaceNormal().IsAlmostEqualTo(face1.GetPlanceFaceNormal()))
                        {
                            // Face.Project returns null when the point does not project inside the
                            // face, so such pairs are passed over.
                            var relativeFacesAssessResult = face2.Project(face1.Origin);
                            if (relativeFacesAssessResult != null && elem is HostObject)
                            {
                                // A missing WallType ends the whole search with false, even if
                                // later face pairs remain.
                                WallType wallType = elem.Document.GetElement(elem.GetTypeId()) as WallType;
                                if (wallType == null)
                                {
                                    return false;
                                }
                                if ((relativeFacesAssessResult.Distance < wallType.Width) || 
                                    (MathUtil.IsAlmostEqual(relativeFacesAssessResult.Distance, wallType.Width)))
                                {
                                    return true;
                                }

                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取两堵墙的距离
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static double GetDistanceBetweenWall(Element left, Element right, List<RevitData> listData)
        {
            if (left == null || right == null)
                return double.MaxValue;

            RevitData leftTransform =RevitController.GetRevitData(listData, left);
            RevitData rightransform = RevitController.GetRevitData(listData, right);

            
            LocationCurve leftLoccur = left.Location as LocationCurve;
            Curve leftCurve = leftLoccur.Curve.CreateTransformed(leftTransform.Transform);
            LocationCurve rightLoccur = right.Location as LocationCurve;
            Curve rightCurve = rightLoccur.Curve.CreateTransformed(rightransform.Transform);

            return CurveUtils.CalParallerCurveXYDistance(leftCurve, rightCurve);
        }

        /// <summary>
        /// 获取墙的剖面信息
        /// </summary>
        /// <param name="elem">墙</param>
        /// <param name="bInterior">内部还是外部的表面剖面信息</param>
        /// <returns>墙的剖面信息</returns>
        public static List<SurfaceInfo> GetSurfaceInfo(Element elem, WallExtend extend, bool bInterior = false)
        {
            // Adds up the layers on one side of the core into a finish and an insulation
            // SurfaceInfo and places each present one on a curve offset from the core centreline.
            // Returns null for a null element or a non-WallType type. Returns an empty list when
            // there is no compound structure or when neither sum reaches 0.001. Finish comes
            // before insulation in the result.
            if (null == elem)
                return null;

            List<SurfaceInfo> result = new List<SurfaceInfo>();
            WallType wallType = elem.Document.GetElement(elem.GetTypeId()) as WallType;
            if (null == wallType)
                return null;

            CompoundStructure cs = wallType.GetCompoundStructure();
            if (null == cs)
                return result;

            IList<CompoundStructureLayer> layers = cs.GetLayers();

            // 获取面层和保温层信息
            SurfaceInfo finishLayer = new SurfaceInfo();
            finishLayer.Style = SurfaceType.Finish;
            SurfaceInfo insulation = new SurfaceInfo();
            insulation.Style = SurfaceType.Insulation;

            // 从内向外读取墙的剖面信息
            if (bInterior)
            {
                // 获取核心层最后编号，从后向前读取墙剖面信息
                int lastIndex = cs.GetLastCoreLayerIndex();
                // Interior side: the layers after the last core layer, visited from the last index
                // inward. Insulation-function layers add to insulation and all other functions to
                // the finish, and each keeps the first resolvable material name it meets.
                for (int i = layers.Count - 1; i > lastIndex; i--)
                {
                    CompoundStructureLayer layer = layers[i];
                    MaterialFunctionAssignment fa = layer.Function;

                    // 偏向核心层外部的非结构层-->保温层
                    if (fa == MaterialFunctionAssignment.Insulation)
                    {
                        insulation.Thickness += layer.Width;
                        if (string.IsNullOrEmpty(insulation.Name))
                        {
                            ElementId materialId = layer.MaterialId;
                            if (ElementId.InvalidElementId != materialId)
                            {
                                Element mtElem = elem.Document.GetElement(materialId);
                                if (null != mtElem)
                                {
                                    insulation.Name = mtElem.Name;
                                }
                            }
                        }
                    }
                    else    // 偏向核心层外部的结构层-->面层
                    {
                        finishLayer.Thickness += layer.Width;
                        if (string.IsNullOrEmpty(finishLayer.Name))
                        {
                            ElementId materialId = layer.MaterialId;
                            if (ElementId.InvalidElementId != materialId)
                            {
                                Element mtElem = elem.Document.GetElement(materialId);
                                if (null != mtElem)
                                {
                                    finishLayer.Name = mtElem.Name;
                                }
                            }
                        }
                    }
                }
            }
            else    // 从外向内读取墙的剖面信息
            {
                int firstIndex = cs.GetFirstCoreLayerIndex();
                // Exterior side: the layers before the first core layer, visited from index 0
                // inward and split in the same way.
                for (int i = 0; i < firstIndex; i++)
                {
                    CompoundStructureLayer layer = layers[i];
                    MaterialFunctionAssignment fa = layer.Function;

                    // 偏向核心层外部的非结构层-->保温层
                    if (fa == MaterialFunctionAssignment.Insulation)
                    {
                        insulation.Thickness += layer.Width;
                        if (string.IsNullOrEmpty(insulation.Name))
                        {
                            ElementId materialId = layer.MaterialId;
                            if (ElementId.InvalidElementId != materialId)
                            {
                                Element mtElem = elem.Document.GetElement(materialId);
                                if (null != mtElem)
                                {
                                    insulation.Name = mtElem.Name;
                                }
                            }
                        }
                    }
                    else    // 偏向核心层外部的结构层-->面层
                    {
                        finishLayer.Thickness += layer.Width;
                        if (string.IsNullOrEmpty(finishLayer.Name))
                        {
                            ElementId materialId = layer.MaterialId;
                            if (ElementId.InvalidElementId != materialId)
                            {
                                Element mtElem = elem.Document.GetElement(materialId);
                                if (null != mtElem)
                                {
                                    finishLayer.Name = mtElem.Name;
                                }
                            }
                        }
                    }
                }
            }

            // 没有获取面层和保温层，则直接返回
            if (!finishLayer.Invalid() && !insulation.Invalid())
                return result;

            // 获取一边的墙剖切线
            Curve curve = GetWallCoreLocation(elem, extend);
            // Half the core thickness, rounded to whole millimetres (304.8 mm per foot) before
            // halving and then converted back to feet. Example: a core of 0.6562 ft is 200 mm,
            // which gives 100 mm, about 0.3281 ft. Both layers use this offset, so they get the
            // same Location.
            double offset = Convert.ToInt32(GetCoreLayersThickness(elem) * 304.8) / 2.0 / 304.8;
            
            // A layer gets a location and is returned only when Invalid() is true, meaning its
            // thickness is at least 0.001.
            if (finishLayer.Invalid())
            {
                if (elem is Wall)
                {
                    finishLayer.Location = TransformSurfaceCurve(curve, (elem as Wall).Orientation, offset, bInterior);
                }
                else
                {
                    finishLayer.Location = TransformSurfaceCurve(curve, extend.Orientation, offset, bInterior);
                }
 
                // An unresolved material name is replaced by the fixed placeholder name.
                if (string.IsNullOrEmpty(finishLayer.Name))
                    finishLayer.Name = "空";
                result.Add(finishLayer);
            }

            if (insulation.Invalid())
            {
                if (elem is Wall)
                {
                    insulation.Location = TransformSurfaceCurve(curve, (elem as Wall).Orientation, offset, bInterior);
                }
                else
                {
                    insulation.Location = TransformSurfaceCurve(curve, extend.Orientation, offset, bInterior);
                }
                
                if (string.IsNullOrEmpty(insulation.Name))
                    insulation.Name = "空";
                result.Add(insulation);
            }
            return result;
        }

        /// <summary>
        /// 把在核心层偏移0.5*核心层的厚度
        /// 把墙的核心曲线偏移
        /// 根据面层信息判断极性.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="orientation"></param>
        /// <param name="offset"></param>
        /// <param name="bInterior"></param>
        /// <returns></returns>
        public static Curve TransformSurfaceCurve(Curve curve, XYZ orientation, double offset, bool bInterior = true)
        {
            // An arc is rebuilt from three points, each moved by offset along its direction toward
            // the centre. A line is translated by orientation times offset. Other curve types, a
            // null curve or a null orientation give null.
            if (curve == null || orientation == null)
                return null;

            if (curve is Arc)
            {
                // 获取弧线与二维视图的交点
                IList<XYZ> pts = curve.Tessellate();
                XYZ startPoint = curve.GetEndPoint(0);
                XYZ endPoint = curve.GetEndPoint(1);
                // The middle tessellation point is the point the rebuilt arc must pass through.
                XYZ passPoint = pts[(pts.Count / 2)];

                // 圆心投影到2d得到点
                XYZ centerPoint = (curve as Arc).Center;

                // 圆弧两个端点与圆心连线方向的单位向量
                XYZ dirStart = (centerPoint - startPoint).Normalize();
                XYZ dirEnd = (centerPoint - endPoint).Normalize();
                XYZ dirPass = (centerPoint - passPoint).Normalize();

                // 如果墙方向与弧线方向相反，则
                // 内偏移，墙的内部面与弧线的正面方向相同
                // 外偏移，墙的外部面与弧线的正面方向相反
                if ((bInterior && dirStart.IsAlmostEqualTo(orientation)) ||
                    (!bInterior && dirStart.IsAlmostEqualTo(orientation.Negate())))
                {
                    // A positive offset moves points toward the centre. It is negated, moving them
                    // outward, on the interior side when the start-to-centre direction equals
                    // orientation, and on the exterior side when it equals the reverse. Example:
                    // radius 10 with offset 0.3 becomes 9.7 unflipped and 10.3 flipped.
                    offset = -offset;
                }


                // Each point moves along its own radial direction, so the new arc keeps the same
                // centre and only its radius changes by offset.
                startPoint = Transform.CreateTranslation(dirStart * offset).OfPoint(startPoint);
                endPoint = Transform.CreateTranslation(dirEnd * offset).OfPoint(endPoint);
                passPoint =Transform.CreateTranslation(dirPass * offset).OfPoint(passPoint);
                // The new arc runs from the moved end point to the moved start point, so its
                // direction is reversed from the input arc.
                return Arc.Create(endPoint, startPoint, passPoint);
            }
            else if (curve is Line)
            {
                // For lines, the interior side moves against orientation and the exterior side
                // along it.
                if (bInterior)
                    offset = -offset;
                return curve.CreateTransformed(Transform.CreateTranslation(orientation * offset));
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Offsets a line by orientation times offset, or an arc radially, without a side flag. For
        /// arcs, offset stays positive, moving toward the centre, when the start-to-centre
        /// direction is within 10 degrees (PI/18) of orientation. Otherwise it is negated. Example:
        /// an orientation pointing away from the centre is 180 degrees off, so the radius grows by
        /// offset. Other curve types give null.
        /// </summary>
        public static Curve TransformCurve(Curve curve, XYZ orientation, double offset)
        {
            if (curve == null || orientation == null)
                return null;

            if (curve is Arc)
            {
                // 获取弧线与二维视图的交点
                IList<XYZ> pts = curve.Tessellate();
                XYZ startPoint = curve.GetEndPoint(0);
                XYZ endPoint = curve.GetEndPoint(1);
                XYZ passPoint = pts[(pts.Count / 2)];

                // 圆心投影到2d得到点
                XYZ centerPoint = (curve as Arc).Center;

                // 圆弧两个端点与圆心连线方向的单位向量
                XYZ dirStart = (centerPoint - startPoint).Normalize();
                XYZ dirEnd = (centerPoint - endPoint).Normalize();
                XYZ dirPass = (centerPoint - passPoint).Normalize();

                // 如果墙方向与弧线方向相反，则
                // 内偏移，墙的内部面与弧线的正面方向相同
                // 外偏移，墙的外部面与弧线的正面方向相反。两个方向的夹角大于10度
                if (dirStart.AngleTo(orientation) > Math.PI / 18)
                {
                    offset = -offset;
                }


                startPoint = Transform.CreateTranslation(dirStart * offset).OfPoint(startPoint);
                endPoint = Transform.CreateTranslation(dirEnd * offset).OfPoint(endPoint);
                passPoint =Transform.CreateTranslation(dirPass * offset).OfPoint(passPoint);
                
                // Unlike TransformSurfaceCurve, the start and end keep their order.
                return Arc.Create(startPoint, endPoint, passPoint);
            }
            else if (curve is Line)
            {
                return curve.CreateTransformed(Transform.CreateTranslation(orientation * offset));
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Returns false after adding WallExtend entries to extends. Returns true when the wall is
        /// not described here: not exactly one solid, fewer than two vertical planar faces, not
        /// exactly two smallest vertical faces, no top or bottom face, no bottom curve, or any
        /// exception. A tilted wall adds one entry with SectionType 3; otherwise one SectionType 2
        /// entry is added per bottom curve.
        /// </summary>
        public static bool IsAbnormitySectionWall(Element element, ref IList<WallExtend> extends)
        {
            try
            {
                List<Solid> solids = new List<Solid>();
                List<Mesh> meshs = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshs, false);
                if (solids.Count != 1)
                {
                    return true;
                }

                Solid solid = solids.ElementAt(0);
                List<Face> faceList = solid.Faces.Cast<Face>().ToList();
                // Fewer than two planar faces cannot supply two side faces.
                if (faceList.Count(face => face is PlanarFace) < 2)
                {
                    return true;
                }

                List<PlanarFace> planarFaces =
                   faceList.Where(face => face is PlanarFace).Cast<PlanarFace>().ToList();
      
                // Keeps only vertical faces, those whose normal is perpendicular to Z.
                planarFaces = planarFaces.Where(face => GeometryUtil.IsPerpendicular(face.GetPlanceFaceNormal(), XYZ.BasisZ)).ToList();
                if (planarFaces.Count() < 2)
                {
                    return true;
                }

                // Side faces are the vertical faces whose area equals the smallest area within
                // tolerance, and exactly two are required. The remaining vertical faces go to
                // GetDecorateFaceInfo later.
                List<PlanarFace> sideFaces = planarFaces.Where(face => MathUtil.IsAlmostEqual(face.Area,planarFaces.Min(planarFace => planarFace.Area))).ToList();
                if (sideFaces.Count() != 2)
                {
                    return true;
                }

                // 找到墙的上下表面
                Face maxTopFace = FaceUtils.GetMaxTopFace(faceList);
                Face minBottomFace = FaceUtils.GetMinBottomFace(faceList);
                if (maxTopFace == null || minBottomFace == null)
                {
                    return true;
                }



                // Top and bottom curves join the top or bottom edge centres of the two side faces.
                // GetActualCurves returns at most one curve, so the loop below adds at most one
                // entry.
                List<Curve> topActualCurves = GetActualCurves(maxTopFace, sideFaces[0], sideFaces[1], true);
                List<Curve> bottomActualCurves =
                    GetActualCurves(minBottomFace, sideFaces[0], sideFaces[1]);

                // Only the bottom curve is required. An empty top list just keeps the wall out of
                // the tilted branch, because IsTiltWall needs one top curve.
                if (bottomActualCurves.Count == 0)
                {
                    return true;
                }


                if (IsTiltWall(faceList, topActualCurves, bottomActualCurves, sideFaces[0]))
                {
                    WallExtend extend = new WallExtend();
                    extend.SectionType = 3;
                    extend.Wall = element;

                    // Bottom points come from the bottom curve and top points from the top curve,
                    // so start and end follow the curve direction set in GetActualCurves;
                    // CorrectPoints is not applied here.
                    extend.ActualCurve = bottomActualCurves[0];


                    XYZ topCenter = CurveUtils.GetCurveCenter(topActualCurves[0]);
                    XYZ bottomCenter = CurveUtils.GetCurveCenter(bottomActualCurves[0]);

                    extend.PtStBottom = bottomActualCurves[0].GetEndPoint(0);
                    extend.PtStTop = topActualCurves[0].GetEndPoint(0);
                    extend.PtEndBottom = bottomActualCurves[0].GetEndPoint(1);
                    extend.PtEndTop = topActualCurves[0].GetEndPoint(1);

                    extend.Thickness = GetTiltWallThickness(topCenter, bottomCenter, sideFaces[0]);
                    // GetOrientation handles only arcs and lines.
                    extend.Orientation = GetOrientation(extend.ActualCurve);
                    extend.Tilt = GetTiltWallTilt(topCenter, bottomCenter, extend.ActualCurve);

                    extends.Add(extend);
                }
                else
                {
                    foreach (Curve item in bottomActualCurves)
                    {
                        WallExtend extend = new WallExtend();
                        extend.SectionType = 2;
                        extend.Wall = element;

                        var sideFace1 = sideFaces[0];
                        extend.SeFace = new SectionFace();
                        extend.SeFace.Normal = sideFace1.GetPlanceFaceNormal();
                        extend.SeFace.Origin = sideFace1.Origin;
                        extend.SeFace.Triangulate = sideFace1.Triangulate();

                        extend.ActualCurve = item;

                        // 判断面是否存在丁头墙.
                        List<PlanarFace> decorateFaces =
                           planarFaces.Except(sideFaces).ToList();
                        // May set the four corner points from the first non-side vertical face;
                        // otherwise they stay null.
                        GetDecorateFaceInfo(decorateFaces, ref extend);

                        extends.Add(extend);
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// For an arc, the result is the unit vector from the centre to the start point, pointing
        /// outward. For a line, it is the line direction turned a quarter turn by
        /// CreateRotationClockwise.
        /// </summary>
        public static XYZ GetOrientation(Curve curve)
        {
            XYZ endOriention = null;
            var startPoint = curve.GetEndPoint(0);
            var endPoint = curve.GetEndPoint(1);
            if (curve is Arc)
            {
                endOriention = startPoint - (curve as Arc).Center;
            }
            else if (curve is Line)
            {
                XYZ dir = (endPoint - startPoint).Normalize();
                endOriention = dir.CreateRotationClockwise(Math.PI / 2);
            }

            return endOriention.Normalize();
        }

        /// <summary>
        /// dz divided by distance is the cosine of the angle between the centre-to-centre vector
        /// and vertical, and the side face's bottom edge length is multiplied by it. Example:
        /// centres 3 apart with a rise of 2.4 give 0.8, so a bottom edge of 0.25 gives 0.2.
        /// </summary>
        public static double GetTiltWallThickness(XYZ xyzTopCenter, XYZ xyzBottomCenter, PlanarFace face)
        {
            double Thickness = 0.0;

            double dz = Math.Abs(xyzTopCenter.Z - xyzBottomCenter.Z);

            double distance = xyzTopCenter.DistanceTo(xyzBottomCenter);
            double tempAngle = dz / distance;
            double bottomFaceCurveLength =
                GeometryUtil.GetBottomCurve(face).Length;
            Thickness = bottomFaceCurveLength * tempAngle;

            return Thickness;
        }

        /// <summary>
        /// The magnitude is the angle between the centre-to-centre vector and vertical, acos(rise /
        /// length). Example: a rise of 3 with a horizontal shift of 1 gives acos(3 / 3.162), about
        /// 0.32 rad.
        /// </summary>
        public static double GetTiltWallTilt(XYZ xyzTopCenter, XYZ xyzBottomCenter, Curve curve)
        {
            double tilt = 0.0;

            XYZ bottomToTopVec = xyzTopCenter - xyzBottomCenter;
            double range = bottomToTopVec.GetLength();
            double nz = Math.Abs(xyzTopCenter.Z - xyzBottomCenter.Z);

            tilt = Math.Acos(nz / range);

            XYZ startPoint = curve.GetEndPoint(0);
            XYZ endPoint = curve.GetEndPoint(1);
            XYZ dir = (endPoint - startPoint).Normalize();
            XYZ dir1 = dir.CreateRotationClockwise(Math.PI / 2);

            XYZ topCenter2d = new XYZ(xyzTopCenter.X, xyzTopCenter.Y, 0);
            XYZ bottomCenter2d = new XYZ(xyzBottomCenter.X, xyzBottomCenter.Y, 0);
            XYZ center2dVec = topCenter2d - bottomCenter2d;
            double angle = center2dVec.Normalize().AngleTo(dir1);

            // The tilt is negative when the plan shift from bottom centre to top centre lies
            // within 90 degrees of the curve direction rotated by CreateRotationClockwise, and
            // positive otherwise.
            if (angle < Math.PI / 2)
            {
                tilt = -tilt;
            }

            return tilt;
        }

        public static bool IsTiltWall(List<Face> faces, List<Curve> topActualCurves, List<Curve> bottomActualCurves,
                                       PlanarFace face)
        {
            if (faces.Count != 6)
                return false;

            if (topActualCurves.Count != 1 || bottomActualCurves.Count != 1)
            {
                return false;
            }

            var topActualCurve = topActualCurves[0];
            var bottomActualCurve = bottomActualCurves[0];
            if (topActualCurve.GetType() != bottomActualCurve.GetType())
            {
                return false;
            }

            // pt1 is the top curve's start moved down to the bottom curve's Z, so the comparison
            // tests only whether the two starts differ in plan.
            XYZ pt1 = new XYZ(topActualCurve.GetEndPoint(0).X,
                topActualCurve.GetEndPoint(0).Y, bottomActualCurve.GetEndPoint(0).Z);

            //存在倾斜墙的情况，采用如下判断
            //（1）面确认:存在6个面
            //（2）上下边截线数量：上1截线，下1截线
            //（3）上下截线起点位置：x和y不相同
            //（4）侧面长度：上边边长等于下边边长
            if (pt1.IsAlmostEqualTo(bottomActualCurve.GetEndPoint(0)))
            {
                return false;
            }

            // The top and bottom edges of the given side face must have equal length.
            var topLength = GeometryUtil.GetTopCurve(face).Length;
            var bottomLength = GeometryUtil.GetBottomCurve(face).Length;
            if (!MathUtil.IsAlmostEqual(topLength, bottomLength))
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Reads only the first face in decorateFaces. When that face has a single edge loop with
        /// exactly two lines within 3 degrees of vertical, the first line sets the start pair and
        /// the second the end pair, with the lower endpoint as the bottom. Any other shape leaves
        /// extend unchanged.
        /// </summary>
        public static void GetDecorateFaceInfo(List<PlanarFace> decorateFaces, ref WallExtend extend)
        {
            if (decorateFaces.Count == 0)
                return;

            IList<CurveLoop> cls = decorateFaces[0].GetEdgesAsCurveLoops();
            if (cls.Count != 1)
                return;

            List<Curve> curves = cls[0].ToList();

            List<Line> lines = curves.Where(curve => curve is Line).Cast<Line>().ToList();
            lines = lines.Where(line => GeometryUtil.IsParallel(line.Direction, XYZ.BasisZ, Math.PI / 60)).ToList();

            if (lines.Count != 2)
                return;

            Line line0 = lines[0];
            Line line1 = lines[1];

            extend.PtStBottom = (line0.GetEndPoint(0).Z > line0.GetEndPoint(1).Z)
                                    ? line0.GetEndPoint(1)
                                    : line0.GetEndPoint(0);
            extend.PtStTop = (line0.GetEndPoint(0).Z > line0.GetEndPoint(1).Z)
                                 ? line0.GetEndPoint(0)
                                 : line0.GetEndPoint(1);
            extend.PtEndBottom = (line1.GetEndPoint(0).Z > line1.GetEndPoint(1).Z)
                                     ? line1.GetEndPoint(1)
                                     : line1.GetEndPoint(0);
            extend.PtEndTop = (line1.GetEndPoint(0).Z > line1.GetEndPoint(1).Z)
                                  ? line1.GetEndPoint(0)
                                  : line1.GetEndPoint(1);
        }

        /// <summary>
        /// Builds a curve across a top or bottom face that joins the top or bottom edge centres of
        /// the two side faces. The face must have one edge loop of exactly four curves. The
        /// returned list holds one curve or none.
        /// </summary>
        public static List<Curve> GetActualCurves(Face face, PlanarFace sideFace1, PlanarFace sideFace2, bool isTop = false)
        {
            List<Curve> list = new List<Curve>();

            IList<CurveLoop> cls = face.GetEdgesAsCurveLoops();
            if (cls.Count() != 1)
            {
                return list;
            }

            List<XYZ> CurveCenters = new List<XYZ>();
            List<Curve> curveList = new List<Curve>();
            foreach (var item in cls[0])
            {
                curveList.Add(item);
                // Arcs whose normal lies within 3 degrees of Z are horizontal, and their centres
                // decide between the arc and the line result.
                if (item is Arc && GeometryUtil.IsParallel((item as Arc).Normal, XYZ.BasisZ, Math.PI / 60))
                {
                    CurveCenters.Add(CurveUtils.GetCurveCenter(item));
                }
            }


            if (curveList.Count != 4)
            {
                return list;
            }

            XYZ pt1 = null;
            XYZ pt2 = null;

            if (isTop)
            {
                pt1 = GeometryUtil.GetTopEdgeCenter(sideFace1);
                pt2 = GeometryUtil.GetTopEdgeCenter(sideFace2);
            }
            else
            {
                pt1 = GeometryUtil.GetBottomEdgeCenter(sideFace1);
                pt2 = GeometryUtil.GetBottomEdgeCenter(sideFace2);
            }

            // A missing edge centre from GeometryUtil returns the empty list.
            if (pt1 == null || pt2 == null)
            {
                return list;
            }

            if (CurveCenters.Count == 2)
            {
                // Two horizontal arcs give an arc from pt1 to pt2 through the average of the two
                // points CurveUtils.GetCurveCenter returns.
                Arc arc = Arc.Create(pt1, pt2, (CurveCenters[0] + CurveCenters[1]) / 2.0);
                list.Add(arc);
                return list;
            }
            else if (GeometryUtil.IsParallel(sideFace1.GetPlanceFaceNormal(), sideFace2.GetPlanceFaceNormal(), Math.PI / 60) &&
                        !sideFace1.GetPlanceFaceNormal().IsAlmostEqualTo(sideFace2.GetPlanceFaceNormal()))
            {
                // Reached when the side normals are parallel within 3 degrees but not equal, so
                // the side faces face opposite ways; the result is a straight line from pt1 to
                // pt2.
                Line line = Line.CreateBound(pt1, pt2);
                list.Add(line);
                return list;
            }

            list.Clear();
            return list;
        }
    }
}
