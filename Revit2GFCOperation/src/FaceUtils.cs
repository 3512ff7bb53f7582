/*
 * Provides static geometry helpers for Revit elements: reading solids and faces, choosing the top
 * and bottom faces of slabs and other elements, measuring face elevations and element thickness,
 * mapping curves into a face's own coordinate frame, and testing whether slabs overlap. Faces come
 * either from HostObjectUtils references for floors, roofs and ceilings, or from every solid face
 * of the element, filtered by normal. GetTopFaces and GetBottomFaces feed IsEqualThick,
 * GetThickness and GetTopElev, and GetSlabFacePoint and JudgeSurfaceAndFloorProject feed
 * JudgeSurfaceAndFloorIntersect. GetLoopsbyFace relies on GetLocalCoodCurve, which builds its
 * frame with CreateTransformByXyzs. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using RevitGeometryUtil;
using Revit2GFCModel;

namespace Revit2GFCOperation
{ 
	/// <summary>
	/// Every member is static and keeps no state, and several are extension methods on Element, so
	/// callers may write elem.GetTopFaces() as well as FaceUtils.GetTopFaces(elem).
	/// </summary>
	public static class FaceUtils
	{
        /// <summary>
        /// 获取相邻面垂直重叠长度
        /// </summary>
        public static double GetFaceVerticalOverlayLength(Face left, Face right) {
            // Both faces are measured in their own coordinates, since no transform is passed, from
            // the Z values of their tessellated edge points.
            double currMin = GetFaceMinElev(left);
            double currMax = GetFaceMaxElev(left);
            double nextMin = GetFaceMinElev(right);
            double nextMax = GetFaceMaxElev(right);
            // The overlap is the lower of the two tops minus the higher of the two bottoms. For
            // example, spans [0,3] and [2,5] overlap by 1. Spans [0,1] and [2,5] give -1, which
            // is clamped to 0. When one span contains the other, the result is the shorter span.
            if (currMin <= nextMin) {
                double length = Math.Min(currMax, nextMax) - nextMin;
                return length < 0 ? 0 : length;
            } else {
                double length = Math.Min(nextMax, currMax) - currMin;
                return length < 0 ? 0 : length;
            }
        }
        /// <summary>
        /// 获取elem的实体，多实体切分
        /// </summary>
        public static List<Solid> GetSolids(Element elem) {
            // Meshes are collected by the helper but dropped, so only solid geometry reaches the
            // result.
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshs = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(elem, ref solids, ref meshs);
            List<Solid> disSolids = new List<Solid>();
            foreach (Solid solid in solids) {
                // SplitVolumes breaks a solid made of several disjoint volumes into one solid per
                // volume, so a solid holding two separate blocks adds two entries.
                disSolids.AddRange(SolidUtils.SplitVolumes(solid).ToList());
            }
            return disSolids;
        }
        /// <summary>
        /// 获取面中最低点z值
        /// </summary>
        public static double GetFaceMinElev(Element elem, Face face) {
            // The element argument plays no part in the result, which comes only from the Z values
            // of the face's tessellated edge points.
            List<double> elevList = new List<double>();
            foreach (EdgeArray edges in face.EdgeLoops) {
                foreach (Edge edge in edges) {
                    Curve curve = edge.AsCurve();
                    IList<XYZ> xyzs = curve.Tessellate();
                    foreach (XYZ xyz in xyzs) {
                        elevList.Add(xyz.Z);
                    }
                }
            }
            // After the ascending sort the first entry is the lowest Z. A face with no edge loops
            // returns 0, which cannot be told apart from a real elevation of 0.
            elevList.Sort();
            if (elevList.Count==0)
            {
                return 0;
            }
            return elevList[0];
        }
        /// <summary>
        /// 获取面上点中最低点
        /// </summary>
        public static XYZ GetFaceMinPt(Face face) {
            // Whole points are kept, not just Z values, so the caller gets the X and Y of the
            // lowest point too.
            List<XYZ> elevList = new List<XYZ>();
            foreach (EdgeArray edges in face.EdgeLoops) {
                foreach (Edge edge in edges) {
                    Curve curve = edge.AsCurve();
                    IList<XYZ> xyzs = curve.Tessellate();
                    foreach (XYZ xyz in xyzs) {
                        elevList.Add(xyz);
                    }
                }
            }

            // OrderBy is a stable sort, so when several points share the lowest Z, the first one
            // met in edge-loop order wins.
            elevList = elevList.OrderBy(x => x.Z).ToList();

            // A face with no tessellated points yields null instead of a point.
            return elevList.Count > 0 ? elevList.First() : null;
        }
        /// <summary>
        /// 获取面中最低点z值
        /// </summary>
        public static double GetFaceMinElev(Face face, Transform trForm = null) {
            // Same method as the element overload, except that each edge curve can first be moved
            // by an optional transform.
            List<double> elevList = new List<double>();
            foreach (EdgeArray edges in face.EdgeLoops) {
                foreach (Edge edge in edges) {
                    Curve curve = edge.AsCurve();
                    // The curve is transformed before it is tessellated, so the result is the
                    // lowest Z in the transformed space, for example in a family instance's
                    // placement.
                    if (trForm != null) {
                        curve = curve.CreateTransformed(trForm);
                    }
                    IList<XYZ> xyzs = curve.Tessellate();
                    foreach (XYZ xyz in xyzs) {
                        elevList.Add(xyz.Z);
                    }
                }
            }
            elevList.Sort();
            if (elevList.Count == 0) {
                return 0;
            }
            return elevList[0];
        }
        /// <summary>
        /// 获取面中最高点z值
        /// </summary>
        public static double GetFaceMaxElev(Face face, Transform trForm=null) {
            // Mirrors GetFaceMinElev, except that it takes the last entry of the ascending sort,
            // the highest Z. An empty face also returns 0 here.
            List<double> elevList = new List<double>();
            foreach (EdgeArray edges in face.EdgeLoops) {
                foreach (Edge edge in edges) {
                    Curve curve = edge.AsCurve();
                    if (trForm!=null)
                    {
                        curve = curve.CreateTransformed(trForm);
                    }
                    IList<XYZ> xyzs = curve.Tessellate();
                    foreach (XYZ xyz in xyzs) {
                        elevList.Add(xyz.Z);
                    }
                }
            }
            elevList.Sort();
            if (elevList.Count == 0) {
                return 0;
            }
            // Z values [1.0, 2.5, 4.0] sort to the same order, and index Count-1 returns 4.0.
            return elevList[elevList.Count-1];
        }
        /// <summary>
        /// 获取厚度，单位mm
        /// </summary>
        public static double GetThickness(Element elem, Transform localTransform = null,bool bFaceSlab=false) {
            // Lengths are in Revit's internal feet until the final conversion.
            double thickness = 0;
            try {
                // Reads one built-in parameter and falls back to a second one only when the first
                // is missing on the element.
                var thicknessParam=elem.get_Parameter((BuiltInParameter)(-1001601)) ?? elem.get_Parameter((BuiltInParameter)(-1001900));
                if(thicknessParam != null) {
                    if (bFaceSlab) {
                        // With bFaceSlab, the widths of the compound-structure layers outside the
                        // core on both sides are subtracted from the parameter value.
                        thickness= thicknessParam.AsDouble() - FaceUtils.GetExteriorLayersThickness(elem) - FaceUtils.GetInteriorLayersThickness(elem);
                    } else {
                        thickness=thicknessParam.AsDouble();
                    }
                } else {
                    // Without either parameter, thickness is the Z of the first triangulated
                    // vertex of the first top face minus that of the first bottom face. If either
                    // face list is empty, First() throws and the catch returns the thickness still
                    // at 0.
                    double top = FaceUtils.GetTopFaces(elem, false).First().Triangulate().Vertices.First().Z;
                    double bottom = FaceUtils.GetBottomFaces(elem, false).First().Triangulate().Vertices.First().Z;
                    thickness =top-bottom;
                }

                // Only a Floor whose slab shape editor is enabled counts as shape-edited. Roofs,
                // ceilings and plain floors keep the thickness as read.
                var isSlabShapeEditor = false;
                if (elem is Autodesk.Revit.DB.Floor) {
                     var floor= elem as Autodesk.Revit.DB.Floor;
                    if (floor.SlabShapeEditor != null && floor.SlabShapeEditor.IsEnabled) {
                        isSlabShapeEditor = true;
                    }
                }
                // For a shape-edited floor, the thickness is scaled by the cosine of the angle
                // between the local Z axis and global Z. For example, a 60° tilt halves it, and a
                // zero angle leaves it unchanged.
                if (localTransform != null && isSlabShapeEditor) {
                    thickness = Math.Cos(localTransform.BasisZ.AngleTo(XYZ.BasisZ)) * thickness;
                }
                // Multiplying by 304.8 converts internal feet to millimetres, and Convert.ToInt32
                // rounds to the nearest whole millimetre, with halves going to the even value. For
                // example, 0.5 ft gives 152.4 and returns 152.
                return Convert.ToInt32(thickness * 304.8);
            }catch(System.Exception) {
                return thickness;
            }
        }
        public static XYZ GetFaceCenterPt(PlanarFace face) {
            // The centre is the plain average of every tessellated edge point, so endpoints shared
            // by adjacent edges and densely tessellated arcs weigh more. It is not the area
            // centroid. A face with no edges divides 0 by 0 and gives NaN coordinates.
            List<double> m_xs = new List<double>();
            List<double> m_ys = new List<double>();
            List<double> m_zs = new List<double>();
            foreach (EdgeArray edges in (face as Face).EdgeLoops) {
                foreach (Edge edge in edges) {
                    Curve curve = edge.AsCurve();
                    IList<XYZ> xyzs = curve.Tessellate();
                    foreach (XYZ xyz in xyzs) {
                        m_xs.Add(xyz.X);
                        m_ys.Add(xyz.Y);
                        m_zs.Add(xyz.Z);
                    }
                }
            }

            // The X, Y and Z sums are each divided by their own count, and all three counts are
            // equal because every point adds to all three lists.
            double x = 0;
            foreach (double id in m_xs) {
                x += id;
            }

            x /= m_xs.Count;

            double y = 0;
            foreach (double id in m_ys) {
                y += id;
            }

            y /= m_ys.Count;

            double z = 0;
            foreach (double id in m_zs) {
                z += id;
            }

            z /= m_zs.Count;

            return new XYZ(x, y, z);
        }
        /// <summary>
        /// 获取版的顶面
        /// </summary>
        public static List<Face> GetTopFaces(Element elem, ref Transform trForm,bool bColumnCap=false) {
            // Floors, roofs and ceilings take their top faces from Revit's own host-object
            // queries. Any other element is searched among all its solid faces for planar faces
            // whose normal points straight up. Any exception yields the faces gathered so far.
            List<Face> listFaces = new List<Face>();
            try {
                if (elem is Autodesk.Revit.DB.Floor || elem is Autodesk.Revit.DB.RoofBase || elem is Autodesk.Revit.DB.Ceiling) {
                    foreach (Reference r in HostObjectUtils.GetTopFaces(elem as HostObject)) {
                        GeometryObject gObj = elem.GetGeometryObjectFromReference(r);
                        if (gObj is Face) {
                            listFaces.Add(gObj as Face);
                        }
                    }
                    // Host-object faces are taken straight from the element, so the out transform
                    // is reset to identity for them.
                    trForm=Transform.Identity;
                }else {
                    // In this overload a single non-planar face anywhere on the element makes the
                    // result empty, even when bColumnCap is set.
                    List<Face> faces = GetElementFaces(elem,ref trForm);
                    foreach (Face face in faces) {
                        if ((face is PlanarFace) == false) {
                            return listFaces;
                        }
                    }
                    List<PlanarFace> pFaces = faces.OfType<PlanarFace>().ToList();
                    // The normal's Z must be 1 within 1e-6, so only faces facing exactly up
                    // remain. A face tilted even slightly is dropped.
                    pFaces = pFaces.Where(face => MathUtil.IsAlmostEqual(MultiVersionFunctions.GetPlanceFaceNormal(face).Z, 1, 0.000001)).ToList();
                    // With bColumnCap, every upward face is returned, whatever its height.
                    if (bColumnCap) {
                        listFaces.AddRange(pFaces);
                        return listFaces;
                    }
                    // Otherwise the upward faces must all share the first face's origin Z within
                    // 1e-4. For example, origins at 3.0 and 3.00005 pass, while 3.0 and 3.5 return
                    // an empty list, so stepped tops give no result.
                    double zValue = 0.0;
                    int pFaceIndex = 0;
                    foreach (var pFace in pFaces) {
                        if (pFaceIndex < 1) {
                            zValue = pFace.Origin.Z;
                        }
                        if (Math.Abs(pFace.Origin.Z - zValue) <= 0.0001) {
                            pFaceIndex++;
                        } else {
                            return listFaces;
                        }
                    }
                    listFaces.AddRange(pFaces);
                    return listFaces;
                }
                return listFaces;
            } catch (Exception) {
                return listFaces;
            }

        }
        /// <summary>
        /// Same selection as the overload above, except that non-planar faces are ignored here
        /// instead of emptying the result, and no transform is reported.
        /// </summary>
        public static List<Face> GetTopFaces(this Element elem, bool bColumnCap=false) {
            List<Face> listFaces = new List<Face>();
            try {
                if (elem is Autodesk.Revit.DB.Floor || elem is Autodesk.Revit.DB.RoofBase || elem is Autodesk.Revit.DB.Ceiling) {
                    foreach (Reference r in HostObjectUtils.GetTopFaces(elem as HostObject)) {
                        GeometryObject gObj = elem.GetGeometryObjectFromReference(r);
                        if (gObj is Face) {
                            listFaces.Add(gObj as Face);
                        }
                    }
                }else {
                    List<Face> faces = GetElementFaces(elem);
                    List<PlanarFace> pFaces = faces.OfType<PlanarFace>().ToList();
                    pFaces = pFaces.Where(face => MathUtil.IsAlmostEqual(MultiVersionFunctions.GetPlanceFaceNormal(face).Z, 1, 0.000001)).ToList();
                    if (bColumnCap) {
                        listFaces.AddRange(pFaces);
                        return listFaces;
                    }
                    double zValue = 0.0;
                    int pFaceIndex = 0;
                    foreach (var pFace in pFaces) {
                        if (pFaceIndex < 1) {
                            zValue = pFace.Origin.Z;
                        }
                        if (Math.Abs(pFace.Origin.Z - zValue) <= 0.0001) {
                            pFaceIndex++;
                        } else {
                            return listFaces;
                        }
                    }
                    listFaces.AddRange(pFaces);
                    return listFaces;
                }
                return listFaces;
            } catch (Exception) {
                return listFaces;
            }

        }

        /// <summary>
        /// 获取版的底层面
        /// </summary>
        public static List<Face> GetBottomFaces(Element elem, bool bColumnCap=false) {
            // Bottom-face counterpart of GetTopFaces: the normal's Z must be -1, and the same
            // single-height rule applies unless bColumnCap is set.
            List<Face> listFaces = new List<Face>();
            try {
                if (elem is Autodesk.Revit.DB.Floor || elem is Autodesk.Revit.DB.RoofBase || elem is Autodesk.Revit.DB.Ceiling) {
                    foreach (Reference r in HostObjectUtils.GetBottomFaces(elem as HostObject)) {
                        GeometryObject gObj = elem.GetGeometryObjectFromReference(r);
                        if (gObj is Face) {
                            listFaces.Add(gObj as Face);
                        }
                    }
                }else {
                    List<Face> faces = GetElementFaces(elem);
                    foreach (Face face in faces) {
                        // A non-planar face empties the result only when bColumnCap is false. With
                        // bColumnCap, non-planar faces are simply left out by OfType.
                        if ((face is PlanarFace) == false&&!bColumnCap) {
                            return listFaces;
                        }
                    }
                    List<PlanarFace> pFaces = faces.OfType<PlanarFace>().ToList();
                    pFaces = pFaces.Where(face => MathUtil.IsAlmostEqual(MultiVersionFunctions.GetPlanceFaceNormal(face).Z, -1, 0.000001)).ToList();
                    if (bColumnCap) {
                        listFaces.AddRange(pFaces);
                        return listFaces;
                    }
                    double zValue = 0.0;
                    int pFaceIndex = 0;
                    foreach (var pFace in pFaces) {
                        if (pFaceIndex < 1) {
                            zValue = pFace.Origin.Z;
                        }
                        if (Math.Abs(pFace.Origin.Z - zValue) <= 0.0001) {
                            pFaceIndex++;
                        } else {
                            return listFaces;
                        }
                    }
                    listFaces.AddRange(pFaces);
                    return listFaces;
                }
                return listFaces;
            } catch (Exception) {
                return listFaces;
            }

        }

        /// <summary>
        /// 获取最高的顶面
        /// </summary>
        public static Face GetMaxTopFace(IEnumerable<Face> listFaces) {
            // Picks the face whose lowest triangulated Z is highest. Ties within 1e-6 go to the
            // face with the higher top, compared against the last face that did not tie.
            Face result = null;
            double maxValue = double.MinValue;
            Face facePre = null;
            foreach (Face face in listFaces) {
                // Planar faces whose normal is perpendicular to Z are vertical walls of the solid
                // and are skipped. Non-planar faces are always considered.
                if (face is PlanarFace && GeometryUtil.IsPerpendicular(MultiVersionFunctions.GetPlanceFaceNormal(face as PlanarFace), XYZ.BasisZ))
                    continue;
                // Triangulating each face gives a mesh whose vertex Z values stand in for the
                // face's height range.
                var faceValue = face.Triangulate().Vertices.Min(xyz => xyz.Z);
                // For example, A spans Z 3..3 and B spans Z 3..4. B ties with A on the lowest Z of
                // 3, and its top of 4 beats A's top of 3, so B becomes the result.
                if (MathUtil.IsAlmostEqual(faceValue, maxValue,1e-6)) {
                    if (facePre != null && face.Triangulate().Vertices.Max(xyz => xyz.Z) > facePre.Triangulate().Vertices.Max(xyz => xyz.Z)) {
                        maxValue = faceValue;
                        result = face;
                    }
                } else {
                    if (faceValue > maxValue) {
                        maxValue = faceValue;
                        result = face;
                    }
                    facePre = face;
                }
            }

            return result;
        }

        /// <summary>
        /// 获取最低的底面
        /// </summary>
        public static Face GetMinBottomFace(IEnumerable<Face> listFaces) {
            // Mirror of GetMaxTopFace: picks the face whose highest triangulated Z is lowest, and
            // breaks ties with the lower bottom.
            Face result = null;
            double minValue = double.MaxValue;
            Face facePre = null;
            foreach (Face face in listFaces) {
                if (face is PlanarFace && GeometryUtil.IsPerpendicular(MultiVersionFunctions.GetPlanceFaceNormal(face as PlanarFace), XYZ.BasisZ))
                    continue;
                // Each face is measured by its highest vertex, so a sloped face counts at its top
                // when compared.
                var faceValue = face.Triangulate().Vertices.Max(xyz => xyz.Z);
                if (MathUtil.IsAlmostEqual(faceValue, minValue, 1e-6)) {
                    if (facePre != null && face.Triangulate().Vertices.Min(xyz => xyz.Z)< facePre.Triangulate().Vertices.Min(xyz => xyz.Z)) {
                        minValue = faceValue;
                        result = face;
                    }
                } else {
                    if (faceValue < minValue) {
                        minValue = faceValue;
                        result = face;
                    }
                    facePre = face;
                }
            }

            return result;
        }

        /// <summary>
        /// 判断版厚度是否统一
        /// </summary>
        public static bool IsEqualThick(this Element element) {
            try {
                // The element counts as having uniform thickness only when its top and bottom
                // faces are all planar with equal total area, and for family instances when the
                // single bottom face's plan vertices all appear on the single top face. Any
                // failure or exception returns false.
                List<Face> listAllFaces = new List<Face>();
                List<Face> listTopFaces = FaceUtils.GetTopFaces(element);
                List<Face> listBottomFaces = FaceUtils.GetBottomFaces(element);
                if (listTopFaces.Count == 0 || listBottomFaces.Count == 0) {
                    //元素没有底面或顶面
                    return false;
                }
                // Union removes faces that appear in both lists before the type check.
                listAllFaces.AddRange(listTopFaces.Union(listBottomFaces));
                // The exact type must be PlanarFace, so any other face type makes the element
                // count as not uniform.
                if (listAllFaces.Any(face => face.GetType() != typeof(PlanarFace))) {
                    return false;
                }

                double topArea = listTopFaces.Sum(face => face.Area);
                double bottomArea = listBottomFaces.Sum(face => face.Area);
                // Family instances are held to a stricter rule: exactly one top face and one
                // bottom face, whose triangulated vertices must match in plan.
                if (element is FamilyInstance) {
                    if (listTopFaces.Count != 1 || listBottomFaces.Count != 1) {
                        return false;
                    }

                    // Vertices are dropped to Z = 0 so that only their plan position is compared.
                    // The lookup uses SplitXYZComparer through LINQ Contains, not the set's own
                    // equality.
                    var topXyzs = new HashSet<XYZ>(listTopFaces[0].Triangulate().Vertices.Select(topXyz => new XYZ(topXyz.X, topXyz.Y, 0)));
                    var bottomXyzs = new HashSet<XYZ>(listBottomFaces[0].Triangulate().Vertices.Select(bottomXyz => new XYZ(bottomXyz.X, bottomXyz.Y, 0)));
                    if (bottomXyzs.Any(bottomXyz => topXyzs.Contains(bottomXyz, SplitXYZComparer.Comparer) == false)) {
                        return false;
                    }
                }
                // Areas are in square feet, compared within 1e-4. A top of 10.00005 and a bottom
                // of 10.0 pass.
                return (MathUtil.IsAlmostEqual(topArea, bottomArea, 0.0001));
            } catch (Exception) {
                return false;
            }
        }

        public static double GetTopElev(Element elem) {
            // Each top face overwrites top with its own lowest vertex Z, so the last face returned
            // wins. An element with no top face gives 0.
            double top = 0;
            foreach (Face face in FaceUtils.GetTopFaces(elem)) {
                top = face.Triangulate().Vertices.Min(xyz => xyz.Z);
            }
            // top × 304.8 / 1000 turns feet into metres, for example 10 ft into 3.048, before the
            // precision helper is applied.
            double lessTop = MathUtil.GetLessPrecisionValue(top * 304.8 / 1000);
            return lessTop;
        }
        /// <summary>
        /// 获取面轮廓
        /// </summary>
        /// <param name="bFlat">是否放平到全局，不放平局部坐标系用</param>
        public static List<CurveLoop> GetLoopsbyFace(Face face, Element elem, Transform transform,bool bFlat=true) {
            try {
                // One CurveLoop is built per boundary loop of the face, in the order the loops are
                // returned.
                List<CurveLoop> listCoLoops = new List<CurveLoop>();
                foreach (CurveLoop temCoLoop in MultiVersionFunctions.GetLoopsList(face)) {
                    CurveLoop tempLoop1 = new CurveLoop();
                    foreach (Curve curve in temCoLoop) {
                        var tempCurve = curve;

                        // With bFlat false, each curve is moved into the face's own frame, where
                        // the face lies in that frame's XY plane. With bFlat true, the curves are
                        // kept as returned.
                        if (bFlat==false) {
                            tempCurve = GetLocalCoodCurve(face, tempCurve, transform);
                        }

                        // A curve that maps to null is left out, so the loop may then have fewer
                        // curves than the source loop.
                        if (tempCurve != null) {
                            tempLoop1.Append(tempCurve);
                        }
                    }
                    listCoLoops.Add(tempLoop1);
                }
                return listCoLoops;
            } catch (Exception) {
                // Any failure, including an Append that breaks loop continuity, is rethrown as one
                // generic exception, and the original exception is discarded.
                throw new Exception("面轮廓获取失败");
            }
        }
        public static Curve GetLocalCoodCurve(Face face, Curve curve, Transform curTransform) {
            // The frame is built from the first three vertices of the face's triangulation, placed
            // by curTransform. The face is triangulated again for every curve it maps.
            XYZ xyz1 = curTransform.OfPoint(face.Triangulate().Vertices[0]);
            XYZ xyz2 = curTransform.OfPoint(face.Triangulate().Vertices[1]);
            XYZ xyz3 = curTransform.OfPoint(face.Triangulate().Vertices[2]);

            // If these three points are collinear, their cross product is zero and the frame gets
            // a zero axis, which the next check detects.
            Transform ts1 = CreateTransformByXyzs(xyz1, xyz2, xyz3);
            //有时候会出现零向量的坐标系
            if ((ts1.BasisX.IsAlmostEqualTo(XYZ.Zero) || ts1.BasisY.IsAlmostEqualTo(XYZ.Zero) || ts1.BasisZ.IsAlmostEqualTo(XYZ.Zero))
                && face.Triangulate().Vertices.Count > 3) {
                // The fourth vertex replaces the third only when a zero axis was found and the
                // mesh has more than three vertices. Otherwise the zero-axis frame is used as is.
                XYZ xyz4 = curTransform.OfPoint(face.Triangulate().Vertices[3]);
                ts1 = CreateTransformByXyzs(xyz1, xyz2, xyz4);
            }
            // Multiply applies curTransform first and then the inverse of the face frame. A curve
            // ends up in coordinates where the face's first vertex is the origin.
            ts1 = ts1.Inverse.Multiply(curTransform);
            return curve.CreateTransformed(ts1);
        }
        /// <summary>
        /// 获取坐标转换矩阵
        /// </summary>
        /// <param name="xyz1">原点</param>
        /// <param name="xyz2">X轴方向</param>
        /// <param name="xyz3">与X共面，Y轴方向</param>
        public static Transform CreateTransformByXyzs(XYZ xyz1, XYZ xyz2, XYZ xyz3) {
            //transform是齐次矩阵，要将坐标转到某个标架下，transform运算方向是该标架向当前标架转换
            xyz2 = xyz2 - xyz1;
            // Both direction vectors are taken relative to xyz1, the frame's origin.
            xyz3 = xyz3 - xyz1;
            XYZ x = xyz2;
            XYZ z = xyz2.CrossProduct(xyz3);
            XYZ y = null;
            // The frame's Z is kept pointing upward. For example, p1 (0,0,0), p2 (1,0,0), p3
            // (0,1,0) give z = (0,0,1) and y = (0,1,0). Swapping p2 and p3 gives z = (0,0,-1),
            // which is negated, with x = p3 - p1 = (1,0,0), so the same frame results.
            if (z.Z > 0) {
                y = z.CrossProduct(x);
            } else {
                // This branch also takes vertical faces, where z.Z is 0, so their Z axis is the
                // negated cross product.
                z = z.Negate();
                x = xyz3;
                y = z.CrossProduct(x);
            }
            XYZ origin = xyz1;
            Transform ts = Transform.Identity;
            ts.Origin = origin;
            ts.BasisX = x.Normalize();
            ts.BasisY = y.Normalize();
            ts.BasisZ = z.Normalize();

            return ts;

        }
        /// <summary>
        /// XYZ转UV
        /// </summary>
        public static UV ConvertXYZToUV(XYZ xyz, Face face) {
            // A null point or face returns null instead of throwing.
            if (xyz == null || face == null)
                return null;

            return face.Project(xyz).UVPoint;
        }
        /// <summary>
        /// XYZ转UV
        /// </summary>
        public static List<UV> ConvertXYZToUV(IList<XYZ> xyzs, Face face) {
            List<UV> uvList = new List<UV>();
            if (xyzs == null || face == null)
                return uvList;
            foreach (XYZ xyz in xyzs) {
                // Points are projected in input order, so uvList[i] belongs to xyzs[i].
                uvList.Add(face.Project(xyz).UVPoint);
            }

            return uvList;
        }
        /// <summary>
        /// 判断多段线是否逆时针
        /// </summary>
        public static bool IsAntiClockWise(List<Curve> listCurves) {
            // Each curve is tessellated and its end point dropped, since it is the next curve's
            // start point, so arcs keep their bulge.
            List<XYZ> xyzList = listCurves.SelectMany(curve => { IList<XYZ> pts = curve.Tessellate(); return pts.Take(pts.Count - 1); }).ToList();
            int polySize = xyzList.Count;
            double area = 0;
            for (int i = 0; i < polySize; i++) {
                // The signed area (shoelace sum) decides orientation; a zero area counts as
                // counter-clockwise.
                int j = (i + 1) % polySize;
                area += xyzList[i].X * xyzList[j].Y - xyzList[j].X * xyzList[i].Y;
            }
            // The unit square (0,0), (1,0), (1,1), (0,1) gives a sum of 0 + 1 + 1 + 0 = 2, so it
            // counts as counter-clockwise. The reverse order gives -2. Only X and Y are used, so
            // loops are judged as seen from above.
            if (area < 0) {
                //clockWise
                return false;
            } else {
                //counterclockWise
                return true;
            }
        }
        /// <summary>
        /// 获取族实例面
        /// </summary>
        public static List<Face> GetFamilyInstanceFaces(Element fi) {
            // Only planar faces of solids inside GeometryInstance entries are returned. Loose
            // solids at the top level and non-planar faces are skipped.
            List<Face> faces = new List<Face>();
            Options op = new Options();
            op.DetailLevel = ViewDetailLevel.Fine;
            // Fine detail level asks for the most complete geometry the family provides.
            var ge = fi.get_Geometry(op);
            foreach (var obj in ge) {
                if (obj == null) {
                    continue;
                }

                if (!(obj is GeometryInstance)) {
                    continue;
                }
                // GetSymbolGeometry returns the geometry in the family symbol's own coordinates,
                // without the instance's placement applied.
                var ele1 = (obj as GeometryInstance).GetSymbolGeometry();

                foreach (var so in ele1.OfType<Solid>()) {
                    faces.AddRange(so.Faces.OfType<PlanarFace>());
                }
            }
            return faces;
        }
        /// <summary>
        /// 获取构件面
        /// </summary>
        public static List<Face> GetElementFaces(Element elem,ref Transform trForm) {
            // The trForm argument is accepted but not assigned here. The false flag is passed on
            // to GeometryUtil.GetSolidsAndMeshs.
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshs = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(elem, ref solids, ref meshs,false);
            // Faces of every solid are flattened into one list in solid order. Collected meshes
            // add nothing.
            var faces = solids.SelectMany(solid => solid.Faces.Cast<Face>(), (solid, face) => face).ToList();

            return faces;
        }
        /// <summary>
        /// 获取构件面
        /// </summary>
        public static List<Face> GetElementFaces(Element elem) {
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshs = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(elem, ref solids, ref meshs);
            var faces = solids.SelectMany(solid => solid.Faces.Cast<Face>(), (solid, face) => face).ToList();

            return faces;
        }
        /// <summary>
        /// 计算墙核心层厚度
        /// </summary>
        public static double GetCoreLayersThickness(Element elem) {
            // Walks the type's compound layers from the first core index to the last, both
            // inclusive. An element whose type is not a host-object type, or has no compound
            // structure, gives 0.
            ElementType etype = (elem.Document).GetElement(elem.GetTypeId()) as ElementType;
            if (etype == null)
                return 0;
            if (!(etype is HostObjAttributes))
                return 0;
            HostObjAttributes wallType = (etype) as HostObjAttributes;
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
                return 0;
            double val = 0.0;
            IList<CompoundStructureLayer> layers = cs.GetLayers();
            int firstCoreLayerIndex = cs.GetFirstCoreLayerIndex();
            int lastCoreLayerIndex = cs.GetLastCoreLayerIndex();
            // For example, layer widths [0.05, 0.6, 0.05] with core indices 1..1 give 0.6 ft.
            for (int i = firstCoreLayerIndex; i < lastCoreLayerIndex + 1; i++) {
                CompoundStructureLayer layer = layers[i];
                val += layer.Width;
            }
            return val;
        }
        /// <summary>
        /// 获取构件层组合厚度
        /// </summary>
        public static double GetComStructureThickness(Element elem) {
            // The total width of all layers of the type's compound structure, in feet. It is 0
            // when the type has no compound structure.
            ElementType etype = (elem.Document).GetElement(elem.GetTypeId()) as ElementType;
            if (etype == null)
                return 0;
            if (!(etype is HostObjAttributes))
                return 0;
            HostObjAttributes wallType = (etype) as HostObjAttributes;
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
                return 0;
            // Unlike the per-layer sums, this is the width CompoundStructure reports for the whole
            // structure.
            return cs.GetWidth();
        }
        /// <summary>
        /// 计算墙外部层厚度
        /// </summary>
        public static double GetExteriorLayersThickness(this Element elem) {
            ElementType etype = (elem.Document).GetElement(elem.GetTypeId()) as ElementType;
            if (etype == null)
                return 0;
            if (!(etype is HostObjAttributes))
                return 0;
            HostObjAttributes wallType = (etype) as HostObjAttributes;
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
                return 0;
            double val = 0.0;
            IList<CompoundStructureLayer> layers = cs.GetLayers();
            int firstCoreLayerIndex = cs.GetFirstCoreLayerIndex();
            // Layers before the first core index are the exterior ones. For widths [0.05, 0.6,
            // 0.05] with the core at index 1, this sums to 0.05.
            for (int i = 0; i < firstCoreLayerIndex; i++) {
                CompoundStructureLayer layer = layers[i];
                val += layer.Width;
            }
            return val;
        }
        /// <summary>
        /// 获取计算墙内部层厚度
        /// </summary>
        public static double GetInteriorLayersThickness(this Element elem) {
            ElementType etype = (elem.Document).GetElement(elem.GetTypeId()) as ElementType;
            if (etype == null)
                return 0;
            if (!(etype is HostObjAttributes))
                return 0;
            HostObjAttributes wallType = (etype) as HostObjAttributes;
            CompoundStructure cs = wallType.GetCompoundStructure();
            if (cs == null)
                return 0;
            double val = 0.0;
            IList<CompoundStructureLayer> layers = cs.GetLayers();
            int lastCoreLayerIndex = cs.GetLastCoreLayerIndex();
            // Layers after the last core index are the interior ones, so together with the
            // exterior and core sums every layer is counted exactly once.
            for (int i = lastCoreLayerIndex + 1; i < layers.Count; i++) {
                CompoundStructureLayer layer = layers[i];
                val += layer.Width;
            }
            return val;
        }
        /// <summary>
        /// 判断曲线集合是否与平面平行（Z方向为垂直方向）
        /// </summary>
        public static bool CurvesIsParallerFace(CurveArray curves,PlanarFace pFace) {
            // A curve counts as lying along the face when its direction's dot product with the
            // face normal is below 0.001 in absolute value. A single failing curve returns false,
            // and an empty set returns true.
            XYZ faceNormal = MultiVersionFunctions.GetPlanceFaceNormal(pFace);
            foreach (Curve curve in curves) {
                XYZ curveDir = CurveUtils.GetCurveDirection(curve);
                // A direction perpendicular to the normal, such as (1,0,0) against (0,0,1), gives
                // 0 and passes.
                if (Math.Abs(curveDir.DotProduct(faceNormal)) < 0.001) {
                    continue;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// 判断曲线集合是否与平面平行（Z方向为垂直方向）
        /// </summary>
        public static bool CurvesIsParallerFace(IEnumerable<Curve> curves, PlanarFace pFace) {
            // Same test as the CurveArray overload, for any curve sequence.
            XYZ faceNormal = MultiVersionFunctions.GetPlanceFaceNormal(pFace);
            foreach (Curve curve in curves) {
                XYZ curveDir = CurveUtils.GetCurveDirection(curve);
                if (Math.Abs(curveDir.DotProduct(faceNormal)) < 0.001) {
                    continue;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取板面上一点
        /// </summary>
        public static XYZ GetSlabFacePoint(this Element ele,bool bTop=true) {
            // Returns the Origin of the first planar face among the host's top or bottom face
            // references, which is a point on that face's plane. Elements other than floors, roofs
            // and ceilings, and hosts without a planar face, return null.
            XYZ pt = null;
            if (ele == null) return pt;
            if (!(ele is Autodesk.Revit.DB.Floor) && !(ele is Autodesk.Revit.DB.RoofBase) && !(ele is Autodesk.Revit.DB.Ceiling)) return pt;

            HostObject obj = null;
            Autodesk.Revit.DB.Floor floor = null;
            Autodesk.Revit.DB.RoofBase roofBase = null;
            Autodesk.Revit.DB.Ceiling ceiling = null;
            if(ele is Autodesk.Revit.DB.Floor) {
                floor=ele as Autodesk.Revit.DB.Floor;
                obj = floor;
            } else if (ele is Autodesk.Revit.DB.RoofBase) {
                roofBase = ele as Autodesk.Revit.DB.RoofBase;
                obj= roofBase;
            } else if (ele is Autodesk.Revit.DB.Ceiling) {
                ceiling = ele as Autodesk.Revit.DB.Ceiling;
                obj = ceiling;
            }
            if (obj == null) return pt;

            IList<Reference> frf = null;
            if (bTop) frf = HostObjectUtils.GetTopFaces(obj);
            else frf = HostObjectUtils.GetBottomFaces(obj);

            // Non-planar references are skipped, and the search stops at the first planar one.
            foreach (Reference rf in frf) {
                GeometryObject geoObject = obj.GetGeometryObjectFromReference(rf);
                if(geoObject is PlanarFace) {
                    PlanarFace pFace = geoObject as PlanarFace;
                    pt = pFace.Origin;
                    break;
                }
            }
            
            return pt;
        }
        /// <summary>
        /// 判断板，洞口面是否投影重叠
        /// </summary>
        public static bool JudgeSurfaceAndFloorProject(this Element surface,Element element) {
            // Only floors, slab edges, roofs and ceilings are tested. Other surface types return
            // false.
            if (surface == null) return false;
            if (!(surface is Autodesk.Revit.DB.Floor) && !(surface is Autodesk.Revit.DB.SlabEdge)
                && !(surface is Autodesk.Revit.DB.RoofBase)&& !(surface is Autodesk.Revit.DB.Ceiling)) return false;
            BoundingBoxXYZ surBox = surface.get_BoundingBox(null);
            BoundingBoxXYZ elemBox = element.get_BoundingBox(null);
            // The surface box's plan centre is paired with the element box's mid-height Z.
            XYZ centerXY = new XYZ((surBox.Min.X + surBox.Max.X) / 2, (surBox.Min.Y + surBox.Max.Y) / 2, (elemBox.Min.Z + elemBox.Max.Z) / 2);
            // The result depends on whether the plan centre of the surface lies within the element
            // box's X and Y range, edges included. Both boxes are read in the model's coordinates,
            // with no transform.
            if (centerXY.X >= elemBox.Min.X && centerXY.Y >= elemBox.Min.Y && elemBox.Min.Z >= elemBox.Min.Z
               && centerXY.X <= elemBox.Max.X && centerXY.Y <= elemBox.Max.Y && centerXY.Z <= elemBox.Max.Z)
                return true;

            return false;
        }
        /// <summary>
        /// 判断板，洞口面是否投影重叠
        /// </summary>
        public static bool JudgeSurfaceAndFloorProject(Element surface, Transform surfaceTransform, Element element, Transform elemTransform) {
            if (surface == null) return false;
            if (!(surface is Autodesk.Revit.DB.Floor) && !(surface is Autodesk.Revit.DB.SlabEdge)
                && !(surface is Autodesk.Revit.DB.RoofBase) && !(surface is Autodesk.Revit.DB.Ceiling) ) return false;
            BoundingBoxXYZ surBox = surface.get_BoundingBox(null);
            BoundingBoxXYZ elemBox = element.get_BoundingBox(null);

            // Each box is mapped through its own element's transform. The element's mapped
            // corners are sorted again, since a rotation can swap the roles of Min and Max.
            XYZ surMax=surfaceTransform.OfPoint(surBox.Max);
            // The surface box is used as mapped, Min and Max unchanged, so its plan centre is the
            // midpoint of the two mapped corners.
            XYZ surMin = surfaceTransform.OfPoint(surBox.Min);
            XYZ elemCorner0 = elemTransform.OfPoint(elemBox.Max);
            XYZ elemCorner1 = elemTransform.OfPoint(elemBox.Min);
            // Only the two stored corners are mapped, so under a rotation the rebuilt box spans
            // just those two points, not all eight corners.
            XYZ elemMax = new XYZ(Math.Max(elemCorner0.X, elemCorner1.X), Math.Max(elemCorner0.Y, elemCorner1.Y), Math.Max(elemCorner0.Z, elemCorner1.Z));
            XYZ elemMin = new XYZ(Math.Min(elemCorner0.X, elemCorner1.X), Math.Min(elemCorner0.Y, elemCorner1.Y), Math.Min(elemCorner0.Z, elemCorner1.Z));

            // The plan centre of the mapped surface box is tested against the mapped element box
            // in the same way as the untransformed overload.
            XYZ centerXY = new XYZ((surMin.X + surMax.X) / 2, (surMin.Y + surMax.Y) / 2, (elemMin.Z + elemMax.Z) / 2);
            if (centerXY.X >= elemMin.X && centerXY.Y >= elemMin.Y && elemMin.Z >= elemMin.Z
               && centerXY.X <= elemMax.X && centerXY.Y <= elemMax.Y && centerXY.Z <= elemMax.Z)
                return true;

            return false;
        }
        /// <summary>
        /// 判断小板是否和大板叠加
        /// </summary>
        public static bool JudgeSurfaceAndFloorIntersect(Element elem,IList<Element> listElems) {
            // The element's height range comes from points on its top and bottom slab faces. A
            // missing face leaves double.MinValue in its place.
            bool result = false;

            XYZ tPt = FaceUtils.GetSlabFacePoint(elem);
            // These values are Revit internal feet, taken from the Origin of the first planar top
            // face and bottom face.
            double elemTopH = double.MinValue;
            if (tPt != null) elemTopH =tPt.Z;
            XYZ bPt = FaceUtils.GetSlabFacePoint(elem,false);
            double elemBottomH = double.MinValue;
            if (bPt != null) elemBottomH=bPt.Z;

            double elemH = elemTopH - elemBottomH;
            double elemHCenter = (elemTopH + elemBottomH) / 2;

            foreach (Autodesk.Revit.DB.Element ele in listElems) {
                if (FaceUtils.JudgeSurfaceAndFloorProject(elem, ele) == false) continue;
                // A candidate's missing face defaults to double.MaxValue, the opposite default
                // from the element's own.
                double tempTopH = double.MaxValue;
                double tempBottomH = double.MaxValue;

                tPt =FaceUtils.GetSlabFacePoint(ele);
                if (tPt != null) tempTopH = tPt.Z;
                bPt = FaceUtils.GetSlabFacePoint(ele,false);
                if (bPt != null) tempBottomH = bPt.Z;

                // Each slab is reduced to a centre height and a thickness, so two ranges overlap
                // when their centres are no farther apart than half their summed thicknesses.
                double tempH = tempTopH - tempBottomH;
                double tempHCenter = (tempTopH + tempBottomH) / 2;

                double hD = Math.Abs(elemHCenter - tempHCenter);
                // For example, elem spans 0..0.5 (centre 0.25, thickness 0.5) and a candidate
                // spans 0.4..0.8 (centre 0.6, thickness 0.4). Then hD = 0.35 and minH = 0.45, so
                // they overlap.
                double minH = (tempH + elemH) / 2;

                // Equality counts as overlap, so slabs that only touch, one's top at the other's
                // bottom, return true. The first overlapping candidate ends the search.
                if (hD <= minH) {
                    result = true;
                    break;
                }
            }

            return result;
        }
	}
}
