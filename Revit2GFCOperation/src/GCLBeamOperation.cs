/*
 * Turns Revit beam-like elements into section and centerline data. It finds the element a lintel
 * rests on, resets beam justification and offset parameters, rebuilds a beam's location curve from
 * its extensions and stored transforms, and sorts a beam's geometry into rectangular, circular,
 * polygonal, varying-section or haunched shapes. The geometry checks share one pattern:
 * GeometryUtil.GetSolidsAndMeshs supplies the solids, IsBasicSoild requires six planar faces, and
 * the faces are then paired or split by their normals before GeometryUtil.IsRect measures them.
 * Section outlines are carried into a face-local frame by GetFaceProjectionMatrix, which is built
 * with AutoCAD's Matrix3d.AlignCoordinateSystem and converted back to a Revit Transform.
 * IsAbnormality and both IsNonLinearEdoAbnormal overloads return true to reject a shape and return
 * false once their ref or property outputs are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using RevitGeometryUtil;
using Revit2GFCCore;

namespace Revit2GFCOperation
{
    /// <summary>
    /// Holds no state: every member is static and depends only on its arguments and the Revit
    /// elements they reach.
    /// </summary>
    public class GCLBeamOperation
    {
        /// <summary>
        /// Splits a host curve at the projection of pt into two lengths, start side and end side,
        /// each reduced by half of width and floored at zero; the results come back through the ref
        /// parameters.
        /// </summary>
        public static void GetLintelInWallInfo(double width, Autodesk.Revit.DB.XYZ pt, Curve curve, ref double dStLength, ref double dEndLength)
        {
            // Project returns the nearest point on the curve, so a point lying beside a wall line
            // still lands on it.
            Autodesk.Revit.DB.XYZ result = curve.Project(pt).XYZPoint;
            // Curve distances are in Revit's internal feet, and 304.8 turns them into millimetres
            // before width is subtracted. Example: a projection 10 ft from the start with width
            // 200 gives 3048 − 100 = 2948.
            dStLength = curve.GetEndPoint(0).DistanceTo(result) * 304.8 - width / 2;
            dEndLength = curve.GetEndPoint(1).DistanceTo(result) * 304.8 - width / 2;
            // A point closer to an end than half the width would give a negative length, so both
            // sides are clamped to 0.
            if (dStLength < 0)
                dStLength = 0;
            if (dEndLength < 0)
                dEndLength = 0;
        }

        // get lintel host
        public static Element GetLintelBeamHost(Element element, RevitData data)
        {
            // Chooses a host for element from the elements the data filter returns for the three
            // type names. It keeps candidates whose bounding boxes overlap the element's box;
            // among several, it keeps those reaching lower than the element, then picks the one
            // with the nearest box center.
            IList<Element> eleClist = data.FilterElementByNORMERIXType(new string[] { "门", "窗", "墙洞" });
            IList<ElementId> eleHosts = new List<ElementId>();
            foreach (Element house in eleClist)
            {
                eleHosts.Add(house.Id);
            }
            // Returns at once when there are no candidates, because the FilteredElementCollector
            // constructor does not accept an empty id collection.
            if (eleHosts.Count == 0)
            {
                return null;
            }
            // Limiting the collector to these ids means the intersection test below only sees the
            // candidates.
            FilteredElementCollector col = new FilteredElementCollector(data.Document, eleHosts);

            // A null view asks for the model bounding box; an element without one ends the search
            // with null.
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb == null)
                return null;
            Outline outline = new Outline(bb.Min, bb.Max);
            // The filter compares axis-aligned boxes, not the solids themselves, so it is a coarse
            // overlap test.
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);
            col.WherePasses(filter);
            IList<Element> elements = col.ToElements();
            // Zero matches returns null, and a single match is returned without further checks.
            if (elements == null || elements.Count == 0)
                return null;
            else if (elements.Count == 1)
                return elements[0];
            else
            {
                List<Element> eles = new List<Element>();
                foreach (Element ele in elements)
                {
                    BoundingBoxXYZ bb1 = ele.get_BoundingBox(null);
                    // Keeps only candidates whose box bottom lies strictly below the element's box
                    // bottom; a candidate with an equal bottom Z is dropped.
                    if (bb1.Min.Z < bb.Min.Z)
                    {
                        eles.Add(ele);
                    }
                }
                // A single survivor is returned directly; no survivors gives null rather than a
                // fallback to the overlapping set.
                if (eles.Count == 1)   // 找到一个
                    return eles[0];
                else if (eles.Count == 0)
                    return null;
                //找到空间距离梁最近的主体
                double dMini = double.MaxValue;
                Element eleHost=null;
                foreach (Element ele in eles)
                {
                    BoundingBoxXYZ bb1 = ele.get_BoundingBox(null);
                    // Compares the centers of the two bounding boxes; for example, centers at
                    // (0,0,3) and (0,0,1) are 2 apart.
                    double dDis = GeometryUtil.MidPoint(bb.Max, bb.Min).DistanceTo(GeometryUtil.MidPoint(bb1.Max, bb1.Min));
                    // The strict less-than keeps the earlier candidate when two distances tie.
                    if (dDis < dMini)
                    {
                        eleHost = ele;
                        dMini = dDis;
                    }
                }

                return eleHost;
            }
           
        }

        // get lintel host
        public static Element GetLintelBeamHost(Element element, List<RevitData> listData)
        {
            // Follows the same selection as the single-document overload. Here the candidates come
            // from every RevitData in listData, and the overlap step is done by
            // RevitController.GetParentRelation for these type names.
            string[] gldTypes = new string[] { "门", "窗", "墙洞" };
            List<Element> eleClist = new List<Element>();


            foreach (RevitData data in listData)
            {
                // Queries FilterElementByNORMERIXType_All on each data set and joins the results
                // into one list.
                eleClist.AddRange(data.FilterElementByNORMERIXType_All(gldTypes));
            }

            IList<ElementId> eleHosts = new List<ElementId>();
            foreach (Element house in eleClist)
            {
                eleHosts.Add(house.Id);
            }
            // Returns null when no data set yields an element of these types, before any relation
            // query runs.
            if (eleHosts.Count == 0)
            {
                return null;
            }

            // The element's own box is still needed for the Z test and the distance ranking, so a
            // missing box returns null.
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb == null)
                return null;

            // The candidate list here comes from GetParentRelation, not from the ids gathered
            // above.
            IList<Element> elements = Revit2GFCCore.RevitController.GetParentRelation(element, listData, gldTypes);
            if (elements == null || elements.Count == 0)
                return null;
            else if (elements.Count == 1)
                return elements[0];
            else
            {
                List<Element> eles = new List<Element>();

                foreach (Element ele in elements)
                {
                    BoundingBoxXYZ bb1 = ele.get_BoundingBox(null);
                    // Applies the same strict lower-bottom rule as the other overload.
                    if (bb1.Min.Z < bb.Min.Z)
                    {
                        eles.Add(ele);
                    }
                }
                if (eles.Count == 1)   // 找到一个
                    return eles[0];
                else if (eles.Count == 0)
                    return null;

                //找到空间距离梁最近的主体
                double dMini = double.MaxValue;
                Element eleHost = null;
                foreach (Element ele in eles)
                {
                    BoundingBoxXYZ bb1 = ele.get_BoundingBox(null);
                    // Ranks survivors by box-center distance, as the other overload does; ties go
                    // to the first candidate found.
                    double dDis = GeometryUtil.MidPoint(bb.Max, bb.Min).DistanceTo(GeometryUtil.MidPoint(bb1.Max, bb1.Min));
                    if (dDis < dMini)
                    {
                        eleHost = ele;
                        dMini = dDis;
                    }
                }

                return eleHost;
            }

        }

        #region 实例参数处理

        /// <summary>
        /// Forces one set of justification parameters to these values: Y justification Origin, Y
        /// offset 0, Z justification Top and Z offset 0. It reports whether any of the four had to
        /// be written, and skips any parameter the instance lacks.
        /// </summary>
        public static bool IsParamSetChanged(FamilyInstance instance, BuiltInParameter yJustificationParamName, BuiltInParameter yOffsetValueParamName,
            BuiltInParameter zJustificationParamName, BuiltInParameter zOffsetValueParamName)
        {
            // Stays false only when every parameter that is present already holds its target
            // value.
            bool bChanged = false;
            //y轴过滤
            Parameter paramYJustification = instance.get_Parameter(yJustificationParamName);
            if (paramYJustification != null)
            {
                // The enum is compared as an integer because these justification parameters store
                // integer values.
                if ((int)Autodesk.Revit.DB.Structure.YJustification.Origin != paramYJustification.AsInteger())
                {
                    bChanged = true;
                    // Parameter.Set changes the document, so callers must run this inside an open
                    // Revit transaction.
                    paramYJustification.Set((int)Autodesk.Revit.DB.Structure.YJustification.Origin);
                }

            }
            Parameter paramYOffsetValue = instance.get_Parameter(yOffsetValueParamName);
            if (paramYOffsetValue != null)
            {
                // An offset within 1e-6 internal units of zero counts as already zero, so
                // floating-point noise does not trigger a write.
                if (Math.Abs(paramYOffsetValue.AsDouble()) >= 1e-6)
                {
                    bChanged = true;
                    paramYOffsetValue.Set(0);
                }
            }
            //z轴过滤
            Parameter paramZJustification = instance.get_Parameter(zJustificationParamName);
            if (paramZJustification != null)
            {
                // The Z justification target is Top, unlike the Origin target used for Y.
                if (paramZJustification.AsInteger() != (int)Autodesk.Revit.DB.Structure.ZJustification.Top)
                {
                    bChanged = true;
                    paramZJustification.Set((int)Autodesk.Revit.DB.Structure.ZJustification.Top);
                }

            }
            Parameter paramZOffsetValue = instance.get_Parameter(zOffsetValueParamName);
            if (paramZOffsetValue != null)
            {
                if (Math.Abs(paramZOffsetValue.AsDouble()) >= 1e-6)
                {
                    bChanged = true;
                    paramZOffsetValue.Set(0);
                }
            }
            return bChanged;
        }

        /// <summary>
        /// Returns true when the beam's justification or offsets differed from the values
        /// IsParamSetChanged enforces, and resets them as a side effect. An instance without
        /// YZ_JUSTIFICATION returns false and is left untouched.
        /// </summary>
        public static bool IsInstanceOffseted(FamilyInstance instance)
        {
            Parameter refLevelOffsetParam = instance.get_Parameter(BuiltInParameter.YZ_JUSTIFICATION);
            if (refLevelOffsetParam == null)
            {
                return false;
            }
            bool bChanged = false;
            int nAttachStyleA = refLevelOffsetParam.AsInteger();
            // Uniform means one shared set of Y and Z parameters; any other value is treated as
            // separate start and end sets.
            if (nAttachStyleA == (int)Autodesk.Revit.DB.Structure.YZJustificationOption.Uniform)
            {
                bChanged = IsParamSetChanged(instance, BuiltInParameter.Y_JUSTIFICATION, BuiltInParameter.Y_OFFSET_VALUE, BuiltInParameter.Z_JUSTIFICATION, BuiltInParameter.Z_OFFSET_VALUE);
            }
            else
            {
                bChanged = IsParamSetChanged(instance, BuiltInParameter.START_Y_JUSTIFICATION, BuiltInParameter.START_Y_OFFSET_VALUE, BuiltInParameter.START_Z_JUSTIFICATION, BuiltInParameter.START_Z_OFFSET_VALUE);
                // The end-set call runs whatever the start result was, so both ends are reset, and
                // |= joins their flags.
                bChanged |= IsParamSetChanged(instance, BuiltInParameter.END_Y_JUSTIFICATION, BuiltInParameter.END_Y_OFFSET_VALUE, BuiltInParameter.END_Z_JUSTIFICATION, BuiltInParameter.END_Z_OFFSET_VALUE);
            }
            return bChanged;
        }
        #endregion

        #region 中心线处理
        /// <summary>
        /// Builds the curve used for the beam. It takes the location curve, lengthens line beams by
        /// the start and end extension parameters, then moves the curve by the element's stored
        /// transforms when transformInfos has an entry for it. An element whose Location is not a
        /// LocationCurve returns null.
        /// </summary>
        public static Curve GetActualLocationCurve(Dictionary<int, InstanceTransformInfo> transformInfos, Element element)
        {
            Curve result = null;
            Curve originCurve = null;
            if ((null != element.Location))
            {
                LocationCurve curveLocation = (element.Location as LocationCurve);
                if (curveLocation != null)
                {
                    // Clone keeps the edits below off the element's own location curve.
                    originCurve = curveLocation.Curve.Clone();
                }
            }
            if (null != originCurve)
            {
                Parameter pStartZ = element.get_Parameter(BuiltInParameter.START_EXTENSION);
                double dStartZ = 0;
                // A missing extension parameter, or one that is not stored as a double, counts as
                // zero extension.
                if (pStartZ != null && pStartZ.StorageType == StorageType.Double)
                {
                    dStartZ = pStartZ.AsDouble();
                }
                Parameter pEndZ = element.get_Parameter(BuiltInParameter.END_EXTENSION);
                double dEndZ = 0;
                if (pEndZ != null && pEndZ.StorageType == StorageType.Double)
                {
                    dEndZ = pEndZ.AsDouble();
                }
                // Only Line curves are extended; arcs and other curve types keep their original
                // ends.
                if (originCurve is Line)
                {
                    Line line = (originCurve as Line);
                    Autodesk.Revit.DB.XYZ dir = line.GetEndPoint(1) - line.GetEndPoint(0);
                    dir = dir.Normalize();
                    // The start moves backwards along the direction and the end moves forwards, so
                    // positive extensions lengthen the line and negative ones shorten it. Example:
                    // (0,0,0)–(10,0,0) with a start extension of 1 and an end extension of 2
                    // becomes (−1,0,0)–(12,0,0).
                    Autodesk.Revit.DB.XYZ ptStart = line.GetEndPoint(0) - dir * dStartZ;
                    Autodesk.Revit.DB.XYZ ptEnd = line.GetEndPoint(1) + dir * dEndZ;
                    // Line.CreateBound throws if negative extensions bring the two ends within
                    // Revit's short-curve tolerance.
                    Line newLine = Line.CreateBound(ptStart, ptEnd);
                    originCurve = newLine;
                }
                // Without transform data, the extended curve is returned as it is.
                if (transformInfos == null)
                {
                    return originCurve;
                }


                // The lookup uses the element id's integer value as the key.
                if (transformInfos.ContainsKey(element.Id.IntegerValue))
                {
                    Autodesk.Revit.DB.Transform preOffsetMat = transformInfos[element.Id.IntegerValue].PreOffsetMat;
                    Autodesk.Revit.DB.Transform posOffsetMat = transformInfos[element.Id.IntegerValue].PosOffsetMat;
                    // Applies the inverse of PreOffsetMat first and PosOffsetMat second; swapping
                    // them gives a different curve whenever the two transforms do not commute.
                    Curve curveAfterStartTransform = originCurve.CreateTransformed(preOffsetMat.Inverse);
                    result = curveAfterStartTransform.CreateTransformed(posOffsetMat);
                }
                // An element with no entry in transformInfos falls back to the extended curve.
                if (null == result)
                {
                    result = originCurve;
                }
            }
            return result;
        }

        /// <summary>
        /// 是否是顺时针旋转
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="center"></param>
        /// <returns></returns>
        public static bool IsCurveClockwise(Curve curve, Autodesk.Revit.DB.XYZ center, Autodesk.Revit.DB.XYZ refDirection)
        {
            // Decides the turning direction from angles measured on the plane normal to
            // refDirection. Both angles start from the start vector around center: one goes to a
            // sample point at parameter 0.5, the other to the end point.
            bool isReverse = false;
            //起点、中间、终点
            Autodesk.Revit.DB.XYZ ptStart = curve.GetEndPoint(0);
            Autodesk.Revit.DB.XYZ ptMid = curve.Evaluate(0.5, false);
            Autodesk.Revit.DB.XYZ ptEnd = curve.GetEndPoint(1);
            Autodesk.Revit.DB.XYZ vStart = ptStart - center;
            Autodesk.Revit.DB.XYZ vMid = ptMid - center;
            Autodesk.Revit.DB.XYZ vEnd = ptEnd - center;
            // AngleOnPlaneTo gives a counterclockwise angle in the range [0, 2π) about
            // refDirection, so a counterclockwise curve reaches its sample point before its end.
            double angleStartMid = vStart.AngleOnPlaneTo(vMid, refDirection);
            double angleStartEnd = vStart.AngleOnPlaneTo(vEnd, refDirection);
            // Example: a clockwise half circle starting at angle 0 has its middle at 270° and its
            // end at 180°; 180 < 270 gives true. The counterclockwise case (90°, then 180°) gives
            // false.
            if (angleStartEnd < angleStartMid)
            {
                isReverse = true;
                // 顺时钟为true
            }
            return isReverse;
        }
        #endregion

        #region 截面数据


        /// <summary>
        /// Reverses each loop: every curve is reversed and the curves are taken in the opposite
        /// order, so each new loop stays closed. The input loops are left unchanged.
        /// </summary>
        public static System.Collections.Generic.List<CurveLoop> ReverseCurves(System.Collections.Generic.List<CurveLoop> listLoops)
        {
            System.Collections.Generic.List<CurveLoop> newLoops = new System.Collections.Generic.List<CurveLoop>();
            foreach (CurveLoop loop in listLoops)
            {
                // 逆转每个CurveLoop
                CurveLoop newloop = new CurveLoop();
                foreach (Curve curve in loop.Reverse())
                {
                    // CurveLoop.Append needs each curve to start where the previous one ends,
                    // which is why the order and each curve's direction are reversed together.
                    Curve cu = NORMERIXRevitAPI.MultiVersionFunctions.ReverseCurve(curve);
                    newloop.Append(cu);
                }
                newLoops.Add(newloop);
            }
            return newLoops;
        }


        /// <summary>
        /// Builds a transform from the face's plane into a local frame. The origin is face.Origin,
        /// local Z runs along the oriented normal, local Y along world Z, and local X along world Z
        /// × normal. Points on the face therefore map to local Z of 0.
        /// </summary>
        public static Autodesk.Revit.DB.Transform GetFaceProjectionMatrix(PlanarFace face, Curve location)
        {
            // 01 position
            Autodesk.Revit.DB.XYZ center = face.Origin;
            // 02 direction
            Autodesk.Revit.DB.XYZ normal = NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face).Normalize();
            // The first derivative at the curve's start parameter serves as the beam's start
            // tangent.
            Autodesk.Revit.DB.XYZ refer = location.ComputeDerivatives(location.GetEndParameter(0), false).BasisX;

            // Turns the normal to point against the start tangent, so the frame does not depend on
            // which way the face normal faced. Example: tangent (1,0,0) and normal (1,0,0) give a
            // dot product of 1 > −1, so the normal becomes (−1,0,0).
            if (refer.DotProduct(normal) > refer.DotProduct(-normal))
            {
                normal = -normal;
            }

            // AlignCoordinateSystem maps the frame listed first onto the world axes listed last.
            // Local X, ZAxis × normal, is horizontal and lies in the face.
            Autodesk.AutoCAD.Geometry.Matrix3d acMat = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(
                   GeometryConverter.ToCadPoint3d(center),
                   Autodesk.AutoCAD.Geometry.Vector3d.ZAxis.CrossProduct(GeometryConverter.ToCadVector3d(normal)),
                   Autodesk.AutoCAD.Geometry.Vector3d.ZAxis,
                   GeometryConverter.ToCadVector3d(normal),
                   Autodesk.AutoCAD.Geometry.Point3d.Origin,
                   new Autodesk.AutoCAD.Geometry.Vector3d(1, 0, 0),
                   new Autodesk.AutoCAD.Geometry.Vector3d(0, 1, 0),
                   new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1));
            Autodesk.Revit.DB.Transform rMat = GeometryConverter.ToRvtMatrix3d(acMat);

            return rMat;
        }

        /// <summary>
        /// Builds the same frame as the face overload, but takes the origin and normal directly;
        /// the normal is used without being normalized.
        /// </summary>
        public static Autodesk.Revit.DB.Transform GetFaceProjectionMatrix(Autodesk.Revit.DB.XYZ origin, Autodesk.Revit.DB.XYZ normal, Curve location)
        {
            // 02 direction
            Autodesk.Revit.DB.XYZ refer = location.ComputeDerivatives(location.GetEndParameter(0), false).BasisX;

            if (refer.DotProduct(normal) > refer.DotProduct(-normal))
            {
                normal = -normal;
            }

            Autodesk.AutoCAD.Geometry.Matrix3d acMat = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(
                   GeometryConverter.ToCadPoint3d(origin),
                   Autodesk.AutoCAD.Geometry.Vector3d.ZAxis.CrossProduct(GeometryConverter.ToCadVector3d(normal)),
                   Autodesk.AutoCAD.Geometry.Vector3d.ZAxis,
                   GeometryConverter.ToCadVector3d(normal),
                   Autodesk.AutoCAD.Geometry.Point3d.Origin,
                   new Autodesk.AutoCAD.Geometry.Vector3d(1, 0, 0),
                   new Autodesk.AutoCAD.Geometry.Vector3d(0, 1, 0),
                   new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1));
            Autodesk.Revit.DB.Transform rMat = GeometryConverter.ToRvtMatrix3d(acMat);

            return rMat;
        }

        /// <summary>
        /// A variant that swaps the in-plane axes: local X follows world Z and local Y follows
        /// ZAxis × normal. A face whose normal points straight up or down gets Identity, because
        /// ZAxis × normal would be a zero vector there.
        /// </summary>
        public static Autodesk.Revit.DB.Transform GetFaceProjectionMatrix_Ex(PlanarFace face, Curve location)
        {
            // 01 position
            Autodesk.Revit.DB.XYZ center = face.Origin;
            // 02 direction
            Autodesk.Revit.DB.XYZ normal = NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face).Normalize();

            if (normal.IsAlmostEqualTo(new XYZ(0, 0, 1)) || normal.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                return Autodesk.Revit.DB.Transform.Identity;

            Autodesk.Revit.DB.XYZ refer = location.ComputeDerivatives(location.GetEndParameter(0), false).BasisX;

            if (refer.DotProduct(normal) > refer.DotProduct(-normal))
            {
                normal = -normal;
            }

            Autodesk.AutoCAD.Geometry.Matrix3d acMat = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(
                   GeometryConverter.ToCadPoint3d(center),
                   Autodesk.AutoCAD.Geometry.Vector3d.ZAxis,
                   Autodesk.AutoCAD.Geometry.Vector3d.ZAxis.CrossProduct(GeometryConverter.ToCadVector3d(normal)),
                   GeometryConverter.ToCadVector3d(normal),
                   Autodesk.AutoCAD.Geometry.Point3d.Origin,
                   new Autodesk.AutoCAD.Geometry.Vector3d(1, 0, 0),
                   new Autodesk.AutoCAD.Geometry.Vector3d(0, 1, 0),
                   new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1));
            Autodesk.Revit.DB.Transform rMat = GeometryConverter.ToRvtMatrix3d(acMat);

            return rMat;
        }
        /// <summary>
        /// get geo data description of beam 
        /// </summary>
        /// <param name="face"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static PolySection GetSectionByFace(PlanarFace face, Curve location)
        {
            // Classifies a section face as a RectSection, a CircleSection or a plain PolySection.
            // All three get Edges and BoundaryUV filled; a null face yields null.
            PolySection result = null;
            if (null != face)
            {
                CurveArray curveArray = new CurveArray();
                bool bMakeClockwise = GeometryUtil.GetFaceCurves(face, ref curveArray);
                CurveArray curves = null;
                // When GeometryUtil.GetFaceCurves returns false, the collected curves first go
                // through GeometryUtil.CombainLoop; when it returns true, they are used as
                // collected.
                if (!bMakeClockwise)
                {
                    curves = GeometryUtil.CombainLoop(curveArray);
                }
                else
                {
                    curves = curveArray;
                }
                double width = 0;
                double height = 0;

                // IsStrictRect is tried first, so a rectangle never falls through to the circle or
                // polygon branch.
                bool isRect = GeometryUtil.IsStrictRect(curves, ref width, ref height);
                if (isRect)
                {
                    RectSection section = new RectSection();
                    section.Width = width;
                    section.Height = height;
                    result = section;
                }
                else
                {

                    // A circle is recognized only when a single Arc makes up the whole boundary;
                    // its radius stays in internal units.
                    if (curves.Size == 1 && curves[0] is Arc)
                    {
                        Arc arc = (curves[0] as Arc);
                        CircleSection section = new CircleSection();
                        section.Radius = arc.Radius;
                        result = section;
                    }
                    else
                    {
                        result = new PolySection();
                    }
                }
                // GetFaceProjectionMatrix expresses the profile points in the face's own frame,
                // with the normal pointing against the location curve's start tangent.
                Autodesk.Revit.DB.Transform projMat = GetFaceProjectionMatrix(face, location);

                // save boundary of section
                List<List<Autodesk.Revit.DB.UV>> listProfile = new List<List<Autodesk.Revit.DB.UV>>();
                foreach (Curve curveItem in curves)
                {
                    List<Autodesk.Revit.DB.UV> profile = new List<Autodesk.Revit.DB.UV>();
                    Curve curveTransformed = curveItem.CreateTransformed(projMat);
                    // Each curve is tessellated on its own, so BoundaryUV holds one point list per
                    // edge curve rather than one per closed loop, and arcs become chains of
                    // points.
                    IList<Autodesk.Revit.DB.XYZ> points = curveTransformed.Tessellate();
                    foreach (Autodesk.Revit.DB.XYZ p in points)
                    {
                        // Dropping Z is valid because points on the face sit at local Z ≈ 0 after
                        // the transform.
                        Autodesk.Revit.DB.UV pUV = new Autodesk.Revit.DB.UV(p.X, p.Y);
                        profile.Add(pUV);
                    }
                    listProfile.Add(profile);
                }

                result.Edges = curves;
                result.BoundaryUV = listProfile;
            }
            return result;
        }

        /// <summary>
        /// imilar to comparere method
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        private static int compareFace(PlanarFace left, PlanarFace right)
        {
            // An ordering for sorting faces by origin height, highest first, with null faces
            // placed after non-null ones.
            if (null == left)
            {
                return 1;
            }
            else if (null == right)
            {
                return -1;
            }
            else if (left.Origin.Z < right.Origin.Z)
                return 1;

            return -1;
        }


        /// <summary>
        /// 判断起点
        /// </summary>
        /// <param name="element"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static bool IsAbnormality(Element element, Curve location, ref PlanarFace sectionFace, ref int varyingSectionHeight, bool bFDBeam)
        {
            // Tests whether the element's single solid is a six-faced beam whose two end faces are
            // rectangles of equal width, returning true to reject it. On a false result,
            // sectionFace is the end face nearer the curve start and varyingSectionHeight is the
            // other end face's height.
            Autodesk.Revit.DB.XYZ start = location.ComputeDerivatives(location.GetEndParameter(0), false).BasisX;
            Autodesk.Revit.DB.XYZ end = location.ComputeDerivatives(location.GetEndParameter(1), false).BasisX;
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshes = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshes, false);
            if (solids.Count != 1)
            {
                return true;
            }
            Solid solid = solids.ElementAt(0);
            List<PlanarFace> tmpFaces = new List<PlanarFace>();
            if (!IsBasicSoild(solid, ref tmpFaces))
            {
                return true;
            }
            List<PlanarFace> xyFaces = new List<PlanarFace>();
            List<PlanarFace> xzFaces = new List<PlanarFace>();
            foreach (PlanarFace face in tmpFaces)
            {
                // 3 * Math.PI / 180 is a 3° tolerance; faces whose normals run along the start or
                // end tangent become end faces, and the rest become side faces.
                if (GeometryUtil.IsParallel(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face), start, 3 * Math.PI / 180) ||
                    GeometryUtil.IsParallel(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face), end, 3 * Math.PI / 180))
                {
                    xyFaces.Add(face);
                }
                else
                {
                    xzFaces.Add(face);
                }
            }
            // Exactly two end faces and four side faces are required; any other split is rejected.
            if (xyFaces.Count != 2 || xzFaces.Count != 4)
            {
                return true;
            }
            // With bFDBeam the lowest side face by Origin.Z is the reference instead of the
            // highest, and both end faces must be perpendicular to it.
            PlanarFace topXzFace = bFDBeam ? GetBottomPlanarFace(xzFaces) : GetTopPlanarFace(xzFaces);
            if (!GeometryUtil.IsPerpendicular(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(xyFaces.First()), NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(topXzFace)) ||
                !GeometryUtil.IsPerpendicular(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(xyFaces.Last()), NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(topXzFace)))
            {
                return true;
            }

            int firstWidth = 0, lastWidth = 0, firstHeight = 0, lastHeight = 0;
            bool isRect1 = GeometryUtil.IsRect(xyFaces.First(), ref firstWidth, ref firstHeight);
            bool isRect2 = GeometryUtil.IsRect(xyFaces.Last(), ref lastWidth, ref lastHeight);
            // Widths must match exactly as the integers IsRect returns; heights may differ, and
            // the far face's height is reported below.
            if (!isRect1 || !isRect2 || firstWidth != lastWidth)   //宽相等
            {
                return true;
            }
            Autodesk.Revit.DB.XYZ startPt = location.GetEndPoint(0);
            double dStartDis = startPt.DistanceTo(xyFaces.First().Origin);
            double dEndDis = startPt.DistanceTo(xyFaces.Last().Origin);
            // The end face whose origin is nearer the curve start becomes the section. For
            // example, distances of 0.2 and 12 pick the first face and take the last face's
            // height.
            if (dStartDis < dEndDis)
            {
                sectionFace = xyFaces.First();
                varyingSectionHeight = lastHeight;
            }
            else
            {
                sectionFace = xyFaces.Last();
                varyingSectionHeight = firstHeight;
            }
            return false;
        }

        /// <summary>
        /// Returns the face with the greatest Origin.Z; an empty sequence gives null, and ties keep
        /// the first face.
        /// </summary>
        private static PlanarFace GetTopPlanarFace(IEnumerable<PlanarFace> listFaces)
        {
            PlanarFace result = null;
            double dValue = double.MinValue;
            foreach (PlanarFace face in listFaces)
            {
                if (face.Origin.Z > dValue)
                {
                    dValue = face.Origin.Z;
                    result = face;
                }
            }


            return result;
        }

        /// <summary>
        /// Mirrors GetTopPlanarFace: it returns the lowest Origin.Z, null when empty, and the first
        /// face on ties.
        /// </summary>
        private static PlanarFace GetBottomPlanarFace(IEnumerable<PlanarFace> listFaces)
        {
            PlanarFace result = null;
            double dValue = double.MaxValue;

            foreach (PlanarFace face in listFaces)
            {
                if (face.Origin.Z < dValue)
                {
                    dValue = face.Origin.Z;
                    result = face;
                }
            }

            return result;
        }

        /// <summary>
        /// 是否为基本形体
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="faces"></param>
        /// <returns></returns>
        private static bool IsBasicSoild(Solid solid, ref List<PlanarFace> faces)
        {
            // Accepts a solid only when there are exactly six faces, every face is planar, and
            // GeometryUtil.GetFaceCurves returns false for each. Accepted faces are appended to
            // the caller's list, which is not cleared first.
            if (solid == null)
            {
                return false;
            }

            FaceArray arrFaces = solid.Faces;
            foreach (Face face in arrFaces)
            {
                PlanarFace pf = face as PlanarFace;
                if (null == pf)
                {
                    return false;
                }
                CurveArray curveArray = new CurveArray();
                bool GetFaceCurves = GeometryUtil.GetFaceCurves(pf, ref curveArray);
                // A face for which GetFaceCurves returns true rejects the whole solid.
                if (GetFaceCurves)
                {
                    return false;
                }
                faces.Add(pf);
            }
            if (faces.Count != 6)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pairs the six faces of a box-like solid and takes one vertical pair. The line between
        /// the two faces' top-edge centers (bottom-edge centers when isStripFD) becomes
        /// actualCurve, and the pair's first face becomes sectionFace. Returns true to reject the
        /// shape.
        /// </summary>
        public static bool IsNonLinearEdoAbnormal(Element element, ref Curve actualCurve, ref PlanarFace sectionFace, bool isStripFD = false)
        {
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshes = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshes, false);
            if (solids.Count != 1)
            {
                return true;
            }

            Solid solid = solids.ElementAt(0);
            List<PlanarFace> faces = new List<PlanarFace>();
            if (!IsBasicSoild(solid, ref faces))
            {
                return true;
            }

            Dictionary<int, KeyValuePair<PlanarFace, PlanarFace>> grups = new Dictionary<int, KeyValuePair<PlanarFace, PlanarFace>>();

            if (!SetFacesGroup(faces, grups))
            {
                return true;
            }

            // Exactly three pairs are required: one under key 0 and the vertical pairs under keys
            // 1 and 2.
            if (grups.Count != 3)
            {
                return true;
            }

            // Chooses between keys 1 and 2 by the area of each pair's second face, taking the
            // smaller; a tie keeps key 1. Example: areas of 4 and 2.5 choose key 2.
            int maxArea = 1;
            double tmp1 = grups[1].Value.Area;
            double tmp2 = grups[2].Value.Area;
            if (tmp1 > tmp2)  
            {
                maxArea = 2;
            }
            Autodesk.Revit.DB.XYZ centerTop = GeometryUtil.GetTopEdgeCenter(grups[maxArea].Key);
            Autodesk.Revit.DB.XYZ centerBottom = GeometryUtil.GetTopEdgeCenter(grups[maxArea].Value);

            if (isStripFD)
            {
                centerTop = GeometryUtil.GetBottomEdgeCenter(grups[maxArea].Key);
                centerBottom = GeometryUtil.GetBottomEdgeCenter(grups[maxArea].Value);
            }


            // If either edge center is missing, the shape cannot be used and the method returns
            // true.
            if (null != centerTop && null != centerBottom)
            {
                Line newLine = Line.CreateBound(centerTop, centerBottom);
                actualCurve = newLine;
                sectionFace = grups[maxArea].Key;
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pairs faces by parallel normals alone and picks, among all three keys, the pair whose
        /// second face is smallest. It checks that face against the element's top face (bottom face
        /// when bFDBeam), then fills SectionFace, ActualCurve and VaryingSectionHeight on
        /// edoProperty.
        /// </summary>
        public static bool IsNonLinearEdoAbnormal(Element element, LineEdoProperty edoProperty, bool bFDBeam)
        {
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshes = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshes, false);
            if (solids.Count != 1)
            {
                return true;
            }

            Solid solid = solids.ElementAt(0);
            List<PlanarFace> faces = new List<PlanarFace>();
            if (!IsBasicSoild(solid, ref faces))
            {
                return true;
            }

            Dictionary<int, KeyValuePair<PlanarFace, PlanarFace>> grups = new Dictionary<int, KeyValuePair<PlanarFace, PlanarFace>>();

            if (!SetFacesGroupEx(faces, grups))
            {
                return true;
            }

            if (grups.Count != 3)
            {
                return true;
            }

            int maxArea = 1;
            double minValue = double.MaxValue;
            // The search includes key 0, so the non-vertical pair is chosen if its second face is
            // the smallest.
            foreach (int key in grups.Keys)
            {
                if (grups[key].Value.Area < minValue)
                {
                    minValue = grups[key].Value.Area;
                    maxArea = key;
                }
            }
            edoProperty.SectionFace = grups[maxArea].Key;


            PlanarFace tmpFace = grups[maxArea].Value;
            // Cast throws InvalidCastException if any element face is not planar, and nothing in
            // this method catches it.
            List<PlanarFace> listFaces = FaceUtils.GetElementFaces(element).Cast<PlanarFace>().ToList();
            // With bFDBeam the element's lowest face must be perpendicular to the section face;
            // otherwise the highest face must be.
            if (!GeometryUtil.IsPerpendicular(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(GetBottomPlanarFace(listFaces)), NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(edoProperty.SectionFace)) && bFDBeam)
            {
                return true;
            }

            if (!GeometryUtil.IsPerpendicular(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(GetTopPlanarFace(listFaces)), NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(edoProperty.SectionFace)) && !bFDBeam)
            {
                return true;
            }

            Autodesk.Revit.DB.XYZ centerTop = GeometryUtil.GetTopEdgeCenter(edoProperty.SectionFace);
            Autodesk.Revit.DB.XYZ centerBottom = GeometryUtil.GetTopEdgeCenter(tmpFace);
            // Giving the far point the section face's Z makes ActualCurve horizontal, at the
            // height of the section face's top-edge center.
            centerBottom = new Autodesk.Revit.DB.XYZ(centerBottom.X, centerBottom.Y, centerTop.Z);

            if (null != centerTop && null != centerBottom)
            {
                Line newLine = Line.CreateBound(centerTop, centerBottom);
                edoProperty.ActualCurve = newLine;

                int width1 = 0, height1 = 0, width2 = 0, height2 = 0;
                bool bIsRect1 = GeometryUtil.IsRect(edoProperty.SectionFace, ref width1, ref height1);
                bool bIsRec2 = GeometryUtil.IsRect(tmpFace, ref width2, ref height2);
                // Both faces must be rectangles of the same integer width; the far face's height
                // becomes VaryingSectionHeight.
                if (!bIsRect1 || !bIsRec2 || width1 != width2) // 宽度方向不等则判定为变截面的逆序
                {
                    return true;
                }
                edoProperty.VaryingSectionHeight = height2;
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判定左右两边面集合
        /// </summary>
        /// <param name="faces"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private static bool SetFacesGroup(List<PlanarFace> faces, Dictionary<int, KeyValuePair<PlanarFace, PlanarFace>> group)
        {
            // Groups faces into pairs whose normals are parallel within 3° and whose areas are
            // equal. Pairs with a normal perpendicular to world Z go to key 1, then key 2; all
            // others go to key 0. Matched faces are removed from the caller's list, and any
            // exception yields false.
            try
            {
                for (int i = faces.Count - 1; i >= 0; i--)
                {
                    PlanarFace face1 = faces[i];
                    for (int j = faces.Count - 2; j >= 0; j--)
                    {
                        PlanarFace face2 = faces[j];
                        if (GeometryUtil.IsParallel(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face1), NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face2), 3 * Math.PI / 180) && MathUtil.CompareValue(face1.Area, face2.Area) == 0)
                        {
                            KeyValuePair<PlanarFace, PlanarFace> kvp = new KeyValuePair<PlanarFace, PlanarFace>(face1, face2);
                            if (GeometryUtil.IsPerpendicular(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face1), Autodesk.Revit.DB.XYZ.BasisZ))
                            {
                                if (group.ContainsKey(1))
                                {
                                    // A third vertical pair overwrites key 2, and a second
                                    // non-vertical pair overwrites key 0, so the dictionary never
                                    // holds more than three entries.
                                    group[2] = kvp;
                                }
                                else
                                {
                                    group[1] = kvp;
                                }
                            }
                            else
                            {
                                group[0] = kvp;
                            }
                            // Removing the matched faces shrinks the list being scanned, so i is
                            // stepped down one extra place to keep up.
                            faces.Remove(face1);
                            faces.Remove(face2);
                            i--;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Pairs faces the same way as SetFacesGroup but without the equal-area test, so parallel
        /// faces of different area still form a pair.
        /// </summary>
        private static bool SetFacesGroupEx(List<PlanarFace> faces, Dictionary<int, KeyValuePair<PlanarFace, PlanarFace>> group)
        {
            try
            {
                for (int i = faces.Count - 1; i >= 0; i--)
                {
                    PlanarFace face1 = faces[i];
                    for (int j = faces.Count - 2; j >= 0; j--)
                    {
                        PlanarFace face2 = faces[j];
                        if (GeometryUtil.IsParallel(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face1), NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face2), 3 * Math.PI / 180))
                        {
                            KeyValuePair<PlanarFace, PlanarFace> kvp = new KeyValuePair<PlanarFace, PlanarFace>(face1, face2);
                            if (GeometryUtil.IsPerpendicular(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face1), Autodesk.Revit.DB.XYZ.BasisZ))
                            {
                                if (group.ContainsKey(1))
                                {
                                    group[2] = kvp;
                                }
                                else
                                {
                                    group[1] = kvp;
                                }
                            }
                            else
                            {
                                group[0] = kvp;
                            }
                            faces.Remove(face1);
                            faces.Remove(face2);
                            i--;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 梁加腋
        /// </summary>
        /// <param name="element"></param>
        /// <param name="nHaunchingLength"></param>
        /// <param name="nHaunchingWidth"></param>
        /// <returns></returns>
        public static bool IsBeamHaunching(Autodesk.Revit.DB.Element element, ref int nHaunchingLength, ref int nHaunchingWidth)
        {
            // Treats the largest solid as the beam body and the other solids as haunch pieces. It
            // succeeds only with one piece, or two of nearly equal volume, whose first piece has
            // five planar faces including a rectangular upward face and a rectangular vertical
            // face. Any exception yields false.
            try
            {
                List<Solid> solids = new List<Solid>();
                List<Mesh> meshes = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshes, false);
                // With only one solid there is no separate haunch piece, so the method returns
                // false.
                if (solids.Count <= 1)
                {
                    return false;
                }

                Solid maxSolid = null;
                double maxVolume = double.MinValue;
                foreach (Solid solid in solids)
                {
                    if (solid.Volume > maxVolume)
                    {
                        maxVolume = solid.Volume;
                        maxSolid = solid;
                    }
                }

                solids.Remove(maxSolid);
                List<Solid> listHaunchingSolids = new List<Solid>();
                foreach (Solid solid in solids)
                {
                    // SplitVolumes separates disconnected lumps inside one solid, so two pieces
                    // held in a single solid still count as two.
                    listHaunchingSolids.AddRange(SolidUtils.SplitVolumes(solid));
                }

                if (listHaunchingSolids.Count > 2 || listHaunchingSolids.Count < 1)
                {
                    return false;
                }
                else if (listHaunchingSolids.Count == 2)
                {
                    // Two pieces may differ in volume by at most 0.01 cubic feet, Revit's internal
                    // volume unit; only the first piece is measured afterwards.
                    if (Math.Abs(listHaunchingSolids[0].Volume - listHaunchingSolids[1].Volume) > 0.01)
                    {
                        return false;
                    }
                }

                // Exactly five faces are required. Cast throws if a face is not planar, and the
                // catch turns that into false.
                List<PlanarFace> listFace = listHaunchingSolids[0].Faces.Cast<PlanarFace>().ToList();
                if (listFace.Count != 5)
                {
                    return false;
                }


                // The base face is the first face whose normal points straight up, with Z within
                // 1e-6 of 1.
                PlanarFace baseFace = listFace.FirstOrDefault(face =>
                     MathUtil.IsAlmostEqual(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face).Z, 1, 1e-6));

                int width1 = 0, height1 = 0;

                if (!GeometryUtil.IsRect(baseFace, ref width1, ref height1))
                {
                    return false;
                }

                int nSideWidth = 0;
                int nSideHeight = 0;

                List<PlanarFace> sideFaces = listFace.Where(face =>
                 MathUtil.IsAlmostEqual(NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(face).Z, 0, 1e-6)).ToList();
                PlanarFace selectedFace = null;
                // The Where predicate calls IsRect with the shared ref variables for every side
                // face it tests. After the loop, nSideWidth and nSideHeight hold what IsRect wrote
                // for the last side face tested, and selectedFace is the last side face that
                // passed.
                foreach (PlanarFace sideFace in sideFaces.Where(face => GeometryUtil.IsRect(face, ref nSideWidth, ref nSideHeight)))
                {
                    selectedFace = sideFace;
                }

                if (selectedFace == null)
                {
                    return false;
                }

                // The haunch length is the base face's height from IsRect, and the width is the
                // side face's height.
                nHaunchingLength = height1;
                nHaunchingWidth = nSideHeight;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// uniform section elevations of GFC file must convert to meter
        /// </summary>
        /// <param name="topElevation"></param>
        /// <param name="bottomElevation"></param>
        /// <returns></returns>
        public static bool GetElevation(Curve curve, ref double topElevation, ref double bottomElevation)
        {
            // Reads elevations from the curve ends: the start point's Z becomes topElevation and
            // the end point's Z becomes bottomElevation. Each is converted to millimetres by
            // UnitConverter and divided by 1000 to give metres. A null curve returns false and
            // leaves both values untouched.
            bool bResult = false;
            if (null != curve)
            {
                Autodesk.Revit.DB.XYZ start = curve.GetEndPoint(0);
                Autodesk.Revit.DB.XYZ end = curve.GetEndPoint(1);
                // Example: a converted value of 3048 mm becomes 3.048.
                topElevation = UnitConverter.CovertFromAPI(start.Z, "Millimeters") / 1000;
                bottomElevation = UnitConverter.CovertFromAPI(end.Z, "Millimeters") / 1000;
                bResult = true;
            }
            return bResult;
        }
        #endregion

    }
}
