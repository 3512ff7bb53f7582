using Autodesk.AutoCAD.Geometry;
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using RevitGeometryUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class FoundationOperation
    {
        /// <summary>
        /// Key 1 is used where a standard stepped footing is recognized (type 1 in ParseSolid); key
        /// 2 is not referenced in this class.
        /// </summary>
        public static Dictionary<int, string> PolyID = new Dictionary<int, string>() { { 1, "四棱锥台形独立基础" }, { 2,"杯形基础"} };
        /// <summary>
        /// 获取面高度，平行于XY平面算同一高度
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        private static double GetFacePoint(PlanarFace face)
        {
            CurveArray curveArray = new CurveArray();
            GeometryUtil.GetFaceCurves(face, ref curveArray);
            double z = 0;
            for (int i = 0; i < curveArray.Size; i++)
            {
                try
                {
                    if (curveArray[i] is Line)
                    {
                        Line line = curveArray[i] as Line;
                        if (null == line)
                        {
                            continue;
                        }
                        Vector3d direction = line.Direction.ToCadVector3d();
                        bool preZ = direction.IsPerpendicularTo(Vector3d.ZAxis);
                        if (preZ)
                        {
                            //与Z垂直说明为侧面
                            if (i == 0)
                            {
                                z = line.Evaluate(0.5, true).Z;

                            }
                        }
                        else
                        {
                            z = line.Evaluate(0.5, true).Z;
                            break;
                        }
                    }
                }
                catch (Exception)
                {

                    continue;
                }
            }
            return z;
        }

        public static int CompareFace(PlanarFace x, PlanarFace y)
        {
            double xz = GetFacePoint(x);
            double yz = GetFacePoint(y);
            if (MathUtil.CompareValue(yz, xz) == 0)
            {
                return MathUtil.CompareValue(x.Area, y.Area);
            }
            else
            {
                return MathUtil.CompareValue(yz, xz);
            }
        }

        public static int CompareLine(Line x, Line y)
        {
            return MathUtil.CompareValue(y.GetEndPoint(0).Z, x.GetEndPoint(0).Z);
        }



        private static bool AnalysisFaces(PlanarFace curFace, PlanarFace nextFace, List<PlanarFace> faces, ref double upWidth, ref double upLength, ref double downWidth, ref double downLength, ref double height)
        {
            bool isOK = true;
            if (faces.Count != 4)
            {
                return false;
            }
            List<Line> lines = new List<Line>();
            foreach (PlanarFace planFace in faces)
            {
                CurveArray curveArray = new CurveArray();
                GeometryUtil.GetFaceCurves(planFace, ref curveArray);
                // Edges are merged first, so collinear segments count as one side before the
                // four-edge check.
                if (null == curveArray) return false;
                curveArray = GeometryUtil.CombainLoop(curveArray);
                if (curveArray.Size != 4) return false;
                foreach (Curve curve in curveArray)
                {
                    if (curve is Line)
                    {
                        Line line = curve as Line;
                        Vector3d direction = line.Direction.ToCadVector3d();
                        if (direction.IsPerpendicularTo(Vector3d.ZAxis))
                        {
                            lines.Add(line);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            lines.Sort(CompareLine);
            // Eight horizontal edges means each side face has exactly one top and one bottom edge.
            // A face with a split edge or a vertical-only profile fails here.
            if (lines.Count != 8) return false;

            CurveArray upCurves = new CurveArray();
            CurveArray downCurves = new CurveArray();
            for (int i = 0; i < lines.Count; i++)
            {
                if (i < 4) upCurves.Append(lines.ElementAt(i));
                else downCurves.Append(lines.ElementAt(i));
            }
            if (upCurves.Size > 0 && downCurves.Size > 0)
            {
                height = upCurves[0].GetEndPoint(0).Z - downCurves[0].GetEndPoint(0).Z;
            }
            isOK = GeometryUtil.IsPlaneRect(upCurves, ref upWidth, ref upLength);
            if (!isOK) return false;
            isOK = GeometryUtil.IsPlaneRect(downCurves, ref downWidth, ref downLength);
            if (!isOK) return false;
            return isOK;
        }

        private static bool IsSameOrigin(List<XYZ> horFaceOrigins)
        {
            bool op = true;
            if (horFaceOrigins.Count < 2)
            {
                return false;
            }
            LineSegment3d line = new LineSegment3d(horFaceOrigins.First().ToCadPoint3d(), horFaceOrigins.Last().ToCadPoint3d());
            // With the first and last centers on one vertical segment, the inner centers only need
            // an on-segment test.
            if (!line.Direction.IsParallelTo(Vector3d.ZAxis)) return false;
            for (int i = 1; i < horFaceOrigins.Count - 1; i++)
            {
                if (!line.IsOn(horFaceOrigins[i].ToCadPoint3d()))
                {
                    return false;
                }
            }
            return op;
        }

        /// <summary>
        /// 获取四棱台的立面方向是否一致
        /// </summary>
        /// <param name="faces"></param>
        /// <returns></returns>
        private static int FaceDirection(List<PlanarFace> faces)
        {
            int type = -1;
            int downCount = 0;
            int upCount = 0;
            foreach (var face in faces)
            {
                var faceNormal = face.GetPlanceFaceNormal();
                bool z = faceNormal.ToCadVector3d().IsPerpendicularTo(Vector3d.ZAxis);
                if (z)
                {
                    downCount++;
                }
                else
                {
                    upCount++;
                }
            }
            if (downCount == faces.Count)
            {
                type = 0;
            }
            if (upCount == faces.Count)
            {
                type = 1;
            }
            return type;
        }

        public static bool GetSortedFaces(List<Solid> solids, ref List<PlanarFace> faces)
        {
            bool isOk = true;
            foreach (var solid in solids)
            {
                if (null == solid)
                {
                    continue;
                }
                foreach (Face face in solid.Faces)
                {
                    PlanarFace preFace = face as PlanarFace;
                    if (null == preFace)
                    {
                        return false;
                    }
                    CurveArray curveArray = new CurveArray();
                    bool hasCirle = GeometryUtil.GetFaceCurves(preFace, ref curveArray);
                    if (hasCirle)
                    {
                        return false;
                    }
                    faces.Add(preFace);
                }
            }
            faces.Sort(CompareFace);
            return isOk;
        }

        private static bool IsRectOverlap(double refUpWidth, double refUpLength, double refDownWidth, double refDownLength,
            double upWidth, double upLength, double downWidth, double downLength)
        {
            bool isOk = true;
            if ((0 == MathUtil.CompareValue(upWidth, refUpWidth) && 0 == MathUtil.CompareValue(upLength, refUpLength)) ||
                (0 == MathUtil.CompareValue(upWidth, refUpLength) && 0 == MathUtil.CompareValue(upLength, refUpWidth)))
            {
                if ((0 == MathUtil.CompareValue(downWidth, refDownWidth) && 0 == MathUtil.CompareValue(downLength, refDownLength)) ||
                (0 == MathUtil.CompareValue(downWidth, refDownLength) && 0 == MathUtil.CompareValue(downLength, refDownWidth)))
                {
                    isOk = true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return isOk;
        }

        public static XYZ GetFaceCenter(PlanarFace face)
        {
            XYZ faceCenter = null;
            double max = 0;
            EdgeArray edgeArray = GeometryUtil.GetOutLoop(face, ref max);
            XYZ p1 = null;
            XYZ p2 = null;
            XYZ p3 = null;
            if (null != edgeArray)
            {
                foreach (Edge eitem in edgeArray)
                {
                    Curve curve = eitem.AsCurve();
                    if (null != curve)
                    {
                        if (curve is Line)
                        {
                            Line line = curve as Line;
                            if (null == p1)
                            {
                                p1 = line.GetEndPoint(0);
                                p2 = line.GetEndPoint(1);
                            }
                            else
                            {
                                // The 0.001 tolerance is in Revit internal units (feet).
                                if (line.GetEndPoint(0).IsAlmostEqualTo(p1, 0.001))
                                {
                                    p3 = line.GetEndPoint(1);
                                    break;
                                }
                                else if (line.GetEndPoint(1).IsAlmostEqualTo(p1, 0.001))
                                {
                                    p3 = line.GetEndPoint(0);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (null != p1 && null != p2 && null != p3)
            {
                Line line = Line.CreateBound(p2, p3);
                faceCenter = GeometryUtil.MidPoint(line.GetEndPoint(0), line.GetEndPoint(1));
            }
            return faceCenter;
        }


        /// <summary>
        /// 获取索引和中心点(索引从低到高)
        /// </summary>
        /// <param name="faces"></param>
        /// <param name="horFaceIndexs"></param>
        /// <param name="horFaceOrigins"></param>
        public static void GetPlanesInfo(List<PlanarFace> faces, ref List<int> horFaceIndexs, ref List<XYZ> horFaceOrigins)
        {
            for (int i = 0; i < faces.Count; i++)
            {
                PlanarFace face = faces.ElementAt(i);
                if (GeometryUtil.IsParallel(face.GetPlanceFaceNormal(), XYZ.BasisZ, Math.PI / 60))
                {
                    XYZ orign = GetFaceCenter(face);
                    // An index is recorded even when its center is null, so the two lists can
                    // differ in length.
                    if (null != orign)
                    {
                        horFaceOrigins.Add(orign);
                    }
                    horFaceIndexs.Add(i);
                }
            }
        }

        /// <summary>
        /// type:0.台阶(垂直面) 1.四棱台独立基础 5.特殊T型
        /// info 每层参数，台阶为4位，四棱台为7位
        /// </summary>
        /// <param name="solids"></param>
        /// <param name="info"></param>
        /// <param name="type"></param>
        public static bool ParseSolid(List<Solid> solids, ref List<List<double>> info, ref int type)
        {
            bool isOk = true;
            info = new List<List<double>>();
            List<PlanarFace> faces = new List<PlanarFace>();
            // Faces are sorted highest first, so layer data is gathered from the top of the
            // footing downward.
            bool isGet = GetSortedFaces(solids, ref faces);
            if (!isGet)
            {
                return false;
            }
            List<int> horIndexs = new List<int>();
            List<XYZ> horFaceOrigins = new List<XYZ>();
            GetPlanesInfo(faces, ref horIndexs, ref horFaceOrigins);
            bool isSame = IsSameOrigin(horFaceOrigins);
            if (!isSame)
            {
                return false;
            }
            int count = horIndexs.Count;
            // Exactly two horizontal faces means one frustum, optionally with a vertical prism
            // below it. The first index is the higher face, even though the variable is named
            // down.
            if (count == 2)
            {
                //正倒四棱台,几何体必须存在两个平行平面
                int down = horIndexs[0];
                int up = horIndexs[1];
                //第一个判断块上平面是矩形
                CurveArray downCurve = new CurveArray();
                GeometryUtil.GetFaceCurves(faces.ElementAt(down), ref downCurve);
                double downWidth = 0;
                double downLength = 0;
                bool downOne = GeometryUtil.IsPlaneRect(downCurve, ref downWidth, ref downLength);
                if (!downOne)
                {
                    return false;
                }
                downCurve.Clear();
                GeometryUtil.GetFaceCurves(faces.ElementAt(up), ref downCurve);
                double upWidth2 = 0;
                double upLength2 = 0;
                bool upOne = GeometryUtil.IsPlaneRect(downCurve, ref upWidth2, ref upLength2);
                if (!upOne)
                {
                    return false;
                }

                List<PlanarFace> faces0 = new List<PlanarFace>();
                List<PlanarFace> faces1 = new List<PlanarFace>();
                // The faces between the two horizontal faces in sorted order are the side faces.
                // The first four form the sloped band, and any remaining faces form a lower
                // vertical band.
                for (int idx = down + 1; idx < up; idx++)
                {
                    if (faces0.Count < 4)
                    {
                        faces0.Add(faces.ElementAt(idx));
                    }
                    else
                    {
                        faces1.Add(faces.ElementAt(idx));
                    }

                }
                // The sloped band must have exactly four faces, and all of them must be inclined
                // (type 1).
                if (faces0.Count != 4)
                {
                    return false;
                }
                int type1 = FaceDirection(faces0);
                if (1 != type1)
                {
                    return false;
                }

                // A second band of four faces must be all vertical, i.e. a straight plinth under
                // the slope.
                if (faces1.Count == 4)
                {
                    type1 = FaceDirection(faces1);
                    if (type1 != 0)
                    {
                        return false;
                    }
                }

                double upWidth = 0;
                double upLength = 0;
                double downWidth1 = 0;
                double downLength1 = 0;
                double height = 0;
                isOk = AnalysisFaces(faces.ElementAt(down), faces.ElementAt(up), faces0, ref upWidth, ref upLength, ref downWidth1, ref downLength1, ref height);
                if (!isOk)
                {
                    return false;
                }
                //判断块是否与上下平面重合
                bool res = IsRectOverlap(downWidth, downLength, upWidth2, upLength2,
                upWidth, upLength, downWidth1, downLength1);
                if (!res)
                {
                    return false;
                }

                // Width and length are swapped on export, and so are the upper and lower pairs.
                double infoUpWidth = downLength1;
                double infoUpLength = downWidth1;
                double infoDownWidth = upLength;
                double infoDownLength = upWidth;

                XYZ p1 = GetFaceCenter(faces.ElementAt(down));
                XYZ p2 = GetFaceCenter(faces.ElementAt(up));
                // Total height from the lower face to the upper face. It is reduced by the plinth
                // height below when a plinth exists.
                double offsetZ = p1.Z - p2.Z;//偏移量Z
                double TT = 0;//T坡度
                double TTT = p2.Z;//T坡度底
                if (faces1.Count == 4)
                {
                    //1棱台
                    double downWidth11 = 0;
                    double downLength11 = 0;
                    double upWidth11 = 0;
                    double upLength11 = 0;
                    height = 0;
                    // The plinth's top and bottom must both match the lowest face; its height becomes
                    // the plinth height TT.
                    isOk = AnalysisFaces(faces.ElementAt(down), faces.ElementAt(up), faces1, ref downWidth11, ref downLength11, ref upWidth11, ref upLength11, ref height);
                    if (!isOk)
                    {
                        return false;
                    }
                    res = IsRectOverlap(upWidth2, upLength2, upWidth2, upLength2, downWidth11, downLength11,
                upWidth11, upLength11);
                    if (!res)
                    {
                        return false;
                    }
                    TT = height;
                    offsetZ -= height;
                }
                // With a 0.3 m plinth and a 1.0 m total, TT = 0.3 and offsetZ = 0.7 (shown in
                // metres; values are in feet).
                List<double> dbs = new List<double> { infoUpWidth, infoUpLength, infoDownWidth, infoDownLength, TT, offsetZ, TTT };
                info.Add(dbs);
                type = 1;
                return isOk;
            }
            else
            {
                // Three or more horizontal faces means stacked layers, read top down in pairs of
                // consecutive horizontal faces. Each pair gives either a vertical step (tFlag
                // true) or a sloped frustum (tFlag false).
                int downType = -1;
                List<bool> tFlags = new List<bool>();
                for (int i = 0; i < horIndexs.Count; i++)
                {
                    if (i + 1 < horIndexs.Count)
                    {
                        int iNum = horIndexs[i];
                        int nextNum = horIndexs[i + 1];
                        // Consecutive indices are two horizontal faces with no side face between
                        // them, such as a ledge and the top of the next layer. Unequal areas mark
                        // the special T shape. The pair is then skipped forward so the lower face
                        // pairs with the next horizontal face.
                        if (nextNum == iNum + 1)
                        {
                            //相邻的两个平行面，面积不同时为特殊T型
                            double curArea = faces.ElementAt(iNum).Area;
                            double nextArea = faces.ElementAt(nextNum).Area;
                            if (MathUtil.CompareValue(curArea, nextArea) != 0)
                            {
                                downType = 5;
                            }
                            iNum = nextNum;
                            if (i + 2 >= horIndexs.Count)
                            {
                                continue;
                            }
                            nextNum = horIndexs[i + 2];
                            i++;
                        }
                        //第一个判断块上平面是矩形
                        CurveArray downCurve = new CurveArray();
                        double outM = 0;
                        // The outer loop of the upper face and the inner loop of the lower face
                        // give the rectangles where the band meets each level. The lower face may
                        // be a ring around the band.
                        EdgeArray OutLoop = GeometryUtil.GetOutLoop(faces.ElementAt(iNum), ref outM);
                        if (null != OutLoop)
                        {
                            foreach (Edge oitem in OutLoop)
                            {
                                Curve curve = oitem.AsCurve();
                                if (null != curve)
                                {
                                    downCurve.Append(curve);
                                }
                            }
                        }
                        double downWidth = 0;
                        double downLength = 0;
                        bool downOne = GeometryUtil.IsPlaneRect(downCurve, ref downWidth, ref downLength);
                        if (!downOne)
                        {
                            return false;
                        }
                        downCurve.Clear();
                        double inM = 0;
                        EdgeArray InLoop = GeometryUtil.GetInLoop(faces.ElementAt(nextNum), ref inM);
                        if (null != InLoop)
                        {
                            foreach (Edge oitem in InLoop)
                            {
                                Curve curve = oitem.AsCurve();
                                if (null != curve)
                                {
                                    downCurve.Append(curve);
                                }
                            }
                        }
                        double upWidth2 = 0;
                        double upLength2 = 0;
                        bool upOne = GeometryUtil.IsPlaneRect(downCurve, ref upWidth2, ref upLength2);
                        if (!upOne)
                        {
                            return false;
                        }

                        List<PlanarFace> faces0 = new List<PlanarFace>();
                        for (int idx = iNum + 1; idx < nextNum; idx++)
                        {
                            faces0.Add(faces.ElementAt(idx));
                        }
                        if (faces0.Count != 4)
                        {//保证有四个面
                            return false;
                        }


                        double upWidth = 0;
                        double upLength = 0;
                        double downWidth1 = 0;
                        double downLength1 = 0;
                        double height = 0;
                        bool isRight = AnalysisFaces(faces.ElementAt(iNum), faces.ElementAt(nextNum), faces0, ref upWidth, ref upLength, ref downWidth1, ref downLength1, ref height);
                        // When a band cannot be read as a frustum, reading stops and the layers
                        // already gathered are judged below like any others.
                        if (!isRight)
                        {//直接去第一块
                            break;
                        }
                        //判断块是否与上下平面重合
                        bool res = IsRectOverlap(downWidth, downLength, upWidth2, upLength2, upWidth, upLength,
                    downWidth1, downLength1);
                        if (res)
                        {
                            int type1 = FaceDirection(faces0);
                            XYZ p1 = GetFaceCenter(faces.ElementAt(iNum));
                            XYZ p2 = GetFaceCenter(faces.ElementAt(nextNum));
                            if (type1 == 0)
                            {
                                // A vertical step directly under a frustum is merged into that
                                // frustum's seven-value entry. Its height becomes the slope field
                                // and its base Z becomes the base. For type 5 the band dimensions
                                // are prepended, giving nine values.
                                if (tFlags.Count > 0 && !tFlags.Last())
                                {
                                    //多个上面有台阶底标,对应信息合并，台阶高度取最小底标
                                    if (info.Count > 0 && info.Last().Count == 7)
                                    {
                                        info.Last()[4] = height;
                                        info.Last()[6] = p2.Z;
                                        if (downType == 5)//特殊T型
                                        {
                                            info.Last().Insert(0, downWidth1);
                                            info.Last().Insert(0, downLength1);
                                        }
                                    }
                                    tFlags.Add(true);
                                }
                                else
                                {
                                    //下面一个台阶
                                    List<double> downds = new List<double>() { downLength, downWidth, p1.Z - p2.Z, p2.Z };
                                    info.Add(downds);
                                    tFlags.Add(true);
                                }
                            }
                            else if (1 == type1)
                            {//上面一个台阶
                                double dj6 = downLength1;
                                double dj5 = downWidth1;
                                // Upper and lower pairs are swapped here, in the same order as the
                                // two-face case.
                                double dj4 = upLength;//顺序大小写颠倒,上小下大到下小下大
                                double dj3 = upWidth;
                                double dj2 = p1.Z - p2.Z;
                                double dj1 = 0;
                                double dj = p2.Z;
                                List<double> ups = new List<double>() { dj6, dj5, dj4, dj3, dj1, dj2, dj };
                                info.Add(ups);
                                tFlags.Add(false);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // At least two layers are needed. A top frustum followed by exactly one vertical
                // step is type 1, or type 5 for the T shape. All vertical steps is type 0. Any
                // other mix is rejected.
                if (tFlags.Count < 2) return false;
                if (!tFlags.First())
                {
                    tFlags.RemoveAt(0);
                    if (tFlags.Count == 1 && !tFlags.Contains(false))
                    {
                        if (downType == 5)
                        {
                            type = 5;
                        }
                        else
                        {
                            type = 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (!tFlags.Contains(false))
                {
                    type = 0;
                }
                else return false;
            }
            return isOk;
        }

        /// <summary>
        /// 判断是否是异型基础
        /// </summary>
        /// <param name="element"></param>
        /// <param name="info"></param>
        /// <param name="type"></param>
        public static bool IsAbnormality(Element element, ref List<List<double>> info, ref int type)
        {
            bool isOK = false;
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshs = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshs, false);
            if (solids.Count == 0)
            {
                return true;
            }
            bool isOk = ParseSolid(solids, ref info, ref type);
            if (!isOk)
            {
                return true;
            }
            return isOK;
        }




        public static bool IsStripFDAbnormality(Element element,LineEdoProperty edoProperty, ref List<PlanarFace> listFace, ref List<double> listHeight)
        {
            try
            {
                listFace = new List<PlanarFace>();
                listHeight = new List<double>();
                List<Solid> solids = new List<Solid>();
                List<Mesh> meshs = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshs, false);
                if (solids.Count == 0)
                    return true;
                List<List<Face>> faceSols = new List<List<Face>>();
                foreach (Solid one in solids)
                {
                    List<Face> faces = new List<Face>();
                    faces.AddRange(one.Faces.Cast<Face>());
                    // 01 不包含曲面
                    if (faces.Any(face => null == face as PlanarFace))
                        return true;
                    faceSols.Add(faces);
                }

                // Solids are ordered bottom-up, with larger volume first at equal height, so
                // listFace and listHeight follow that order.
                solids.Sort(CompareSolid);
                // 最低面
                var baseFace = FaceUtils.GetMinBottomFace(FaceUtils.GetElementFaces(element)) as PlanarFace;
                foreach (Solid one in solids)
                {
                    // 02 水平面   侧面 
                    List<PlanarFace> faces = one.Faces.Cast<PlanarFace>().ToList();
                    var sideFace = GetStripFDSideFace(faces, edoProperty.ActualCurve);
                    // 02 只有2个侧面
                    if (sideFace.Count != 2 || !MathUtil.IsAlmostEqual(sideFace[0].Area, sideFace[1].Area))
                        return true;
                    // 两侧面必须平行
                    if (!sideFace[0].GetPlanceFaceNormal().IsParallel(sideFace[1].GetPlanceFaceNormal(), Math.PI / 60))
                        return true;
                    PlanarFace minBottom = FaceUtils.GetMinBottomFace(one.Faces.Cast<Face>()) as PlanarFace;
                    if (minBottom == null || baseFace == null)
                        return true;
                    listHeight.Add(minBottom.Origin.Z - baseFace.Origin.Z);
                    listFace.Add(sideFace[0]);
                    // 如果没拿到筏形底边曲线则用条形底边中心点的中点生成一条线
                    XYZ midPoint1 = sideFace[0].GetBottomEdgeCenter();
                    XYZ midPoint2 = sideFace[1].GetBottomEdgeCenter();
                    // When no axis curve was supplied, the first solid's end-face bottom midpoints
                    // define it. Later solids then use this curve to pick their side faces.
                    if (midPoint1 != null && midPoint2 != null && edoProperty.ActualCurve == null)
                    {
                        Line lineAB = Line.CreateBound(midPoint1, midPoint2);
                        edoProperty.ActualCurve = lineAB;
                    }
                }
				return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
        private static List<PlanarFace> GetStripFDSideFace(List<PlanarFace> faces, Curve actualCurve)
        {
            //侧面按照 face.GetPlanceFaceNormal()的Z值为0来排查其他面，即面法线不为竖直方向
            faces = faces.Where(face => face.GetPlanceFaceNormal().Z.IsAlmostEqual(0)).ToList();
            List<PlanarFace> sideFace = faces.Where(face => !face.IsRect()).ToList();
            if (sideFace.Count == 0)
            {
                if (actualCurve == null)
                {
                    double minArea = double.MaxValue;
                    Face minFace = null;
                    foreach (Face face in faces)
                    {
                        if (face.Area < minArea)
                        {
                            minArea = face.Area;
                            minFace = face;
                        }
                    }
                    sideFace = faces.Where(face => minFace != null && MathUtil.IsAlmostEqual(face.Area, minFace.Area)).ToList();
                }
                else
                {
                    Curve tempLine = actualCurve;
                    XYZ dir = tempLine.GetEndPoint(0) - tempLine.GetEndPoint(1);
                    foreach (PlanarFace one in faces)
                    {
                        if (GeometryUtil.IsParallel(one.GetPlanceFaceNormal(), dir, Math.PI / 60))
                        {
                            sideFace.Add(one);
                        }
                    }
                }
            }
            return sideFace;
        }
        public static int CompareSolid(Solid x, Solid y)
        {
            try
            {
                var baseFaceX = FaceUtils.GetMinBottomFace(x.Faces.Cast<Face>());
                var baseFaceY = FaceUtils.GetMinBottomFace(y.Faces.Cast<Face>());
                var origXZ = (baseFaceX as PlanarFace).Origin.Z;
                var origYZ = (baseFaceY as PlanarFace).Origin.Z;
                if ( 0d == MathUtil.CompareValue(origYZ, origXZ) )
                    return MathUtil.CompareValue(y.Volume, x.Volume);
                return MathUtil.CompareValue(origXZ, origYZ);
            }
            catch (Exception )
            {
                return 0;
            }
        }

        /// <summary>
        /// 坑识别
        /// </summary>
        /// <param name="element"></param>
        /// <param name="sumpParam"></param>
        /// <returns></returns>
        public static bool IsSumpAbnormality(Element element, ref SumpParam sumpParam)
        {
            try
            {
                // 01 判断能否读到
                List<Solid> solids = new List<Solid>();
                List<Mesh> meshs = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshs, false);
                if (solids.Count != 1)
                    return true;

                //02 判断筏形是否为异型
                List<Face> faces = solids[0].Faces.Cast<Face>().ToList();
                List<PlanarFace> planFace = faces.Where(face => face is PlanarFace).Cast<PlanarFace>()
                    .Where(face => face.GetPlanceFaceNormal().IsParallel(XYZ.BasisZ, Math.PI / 60)).ToList();
                if (planFace.Count != 3) // 最小底标平面 + 顶部环形面(2面)
                    return true;
                PlanarFace topFace = FaceUtils.GetMaxTopFace(planFace) as PlanarFace;
                PlanarFace bottomFace = FaceUtils.GetMinBottomFace(planFace) as PlanarFace;
                PlanarFace faceOtherSide = null;
                // The remaining horizontal face is the one that is neither top nor bottom, i.e.
                // the pit floor.
                foreach (var one in planFace.Where(face => !face.Equals(topFace) && !face.Equals(bottomFace)))
                {
                    faceOtherSide = one;
                }
                if (topFace == null || bottomFace == null || faceOtherSide == null)
                    return true;
                //底部必须为矩形
                if (!bottomFace.IsRect() || !faceOtherSide.IsRect())
                    return true;
                // 03 判断顶部开洞
                IList<CurveLoop> curveLoops = topFace.GetEdgesAsCurveLoops();
                if (curveLoops.Count != 2)
                    return true;
                CurveArray outCurves = new CurveArray();
                CurveArray innerCurves = new CurveArray();
                GetTopLoops(curveLoops, ref outCurves, ref innerCurves);
                if (!outCurves.IsRect() || !innerCurves.IsRect())
                    return true;
                CurveArray botLoopCurves = new CurveArray();
                CurveArray opsLoopCurves = new CurveArray();
                // GetFaceCurves returns true when a circle is present, which makes the element
                // non-standard.
                if (GeometryUtil.GetFaceCurves(bottomFace, ref botLoopCurves))
                    return true;
                if (GeometryUtil.GetFaceCurves(faceOtherSide, ref opsLoopCurves))
                    return true;
                List<double> listOutsides = new List<double>();
                if (CalcOutside(innerCurves, botLoopCurves, ref listOutsides, true))
                    return true;
                // The slab thickness is the pit floor Z minus the bottom Z, taken from the first
                // curve of each loop. This is valid because both faces are horizontal.
                double bottomSlabThick = opsLoopCurves[0].GetEndPoint(0).Z - botLoopCurves[0].GetEndPoint(0).Z;
                double slabTopElev = opsLoopCurves[0].GetEndPoint(0).Z;
                List<double> listBottomWides = new List<double>();
                if (CalcOutside(innerCurves, outCurves, ref listBottomWides, false))
                    return true;

                // The opening outline is stored in the family's local coordinates by applying the
                // inverse instance transform.
                Transform insertTransform = Transform.Identity;
                if (element is FamilyInstance)
                {
                    insertTransform = ((FamilyInstance)element).GetTotalTransform().Inverse;
                }

                CurveArray sumpSection = new CurveArray();
                foreach (Curve item in innerCurves)
                {
                    sumpSection.Append(item.CreateTransformed(insertTransform));
                }

                sumpParam = new SumpParam();
                sumpParam.BottomSlabThick = bottomSlabThick;
                sumpParam.BottomWide = listBottomWides;
                sumpParam.Outside = listOutsides;
                sumpParam.SlabTopElev = slabTopElev;
                sumpParam.SumpSection = sumpSection;
                sumpParam.InsertPt = GetSumpInsertPt(faceOtherSide);
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static void GetTopLoops(IList<CurveLoop> topLoops, ref CurveArray topOutCurves,
            ref CurveArray topInCurves)
        {
            double max = topLoops[0].Sum(curve => curve.Length);
            double max2 = topLoops[1].Sum(curve => curve.Length);
            foreach (Curve curve in topLoops[0])
            {
                if (max > max2)
                {
                    topOutCurves.Append(curve);
                }
                else
                {
                    topInCurves.Append(curve);
                }
            }

            foreach (Curve curve in topLoops[1])
            {
                if (max < max2)
                {
                    topOutCurves.Append(curve);
                }
                else
                {
                    topInCurves.Append(curve);
                }
            }
        }

        public static bool CalcOutside(CurveArray topInCurves, CurveArray outCurves,
            ref List<double> listOutsides, bool bBottom = false)
        {
            foreach (Curve topIn in topInCurves)
            {
                double distance = 0;
                foreach (Curve outCurce in outCurves)
                {
                    if (!GeometryUtil.IsParallel(topIn, outCurce))
                        continue;
                    if (bBottom)
                    {
                        if (!GeometryUtil.IsDirectionSame(topIn, outCurce))
                            continue;
                    }
                    else
                    {
                        if (GeometryUtil.IsDirectionSame(topIn, outCurce))
                            continue;
                    }

                    Curve _tOutCurve = outCurce.Clone();
                    _tOutCurve.MakeUnbound();
                    var pointProject = _tOutCurve.Project(topIn.GetEndPoint(0));
                    if (null == pointProject)
                        return true;
                    // Z is dropped so that loops at different levels compare by plan offset only.
                    distance = new XYZ(pointProject.XYZPoint.X, pointProject.XYZPoint.Y, 0d).DistanceTo(
                        new XYZ(topIn.GetEndPoint(0).X, topIn.GetEndPoint(0).Y, 0d));
                }

                listOutsides.Add(Convert.ToInt32(distance * 304.8));
            }

            if (listOutsides.Count != 4)
                return true;
            return false;
        }

        /// <summary>
        /// 判断是否是坑
        /// </summary>
        /// <param name="listOutsides"></param>
        /// <param name="listBottomWides"></param>
        /// <returns></returns>
        public static bool IsEdgeSump(List<double> listOutsides, List<double> listBottomWides)
        {
            foreach (double outSide in listOutsides)
            {
                if (!MathUtil.IsAlmostEqual(outSide, listOutsides[0]))
                {
                    return true;
                }
            }

            foreach (double botWide in listBottomWides)
            {
                if (!MathUtil.IsAlmostEqual(botWide, listBottomWides[0]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取坑插入点
        /// </summary>
        /// <param name="pitFace"></param>
        public static XYZ GetSumpInsertPt(PlanarFace pitFace)
        {
            IList<XYZ> verts = pitFace.Triangulate().Vertices;
            XYZ insertPt = new XYZ();
            foreach (XYZ item in verts)
            {
                insertPt += item;
            }

            insertPt /= verts.Count;
            return insertPt;
        }
    }
}
