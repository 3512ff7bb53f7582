/*
 * Derives the line that stands for a beam-like Revit element's section path. It picks the two end
 * faces that carry the section from the element's main solid, reads the edges of the top or bottom
 * face that run between them, averages each pair of opposite edges into one curve, and shifts it
 * to the section face's top or bottom elevation. IsSectionLineAbnormity drives the whole path,
 * reporting true when a check fails or a step throws and filling the passed LineEdoProperty
 * otherwise. GetSectionFaces, IsSectionFace, CheckSectionFaces and GetBottomCurves share the face
 * selection, while GetAxisOffset separately measures where a curve sits across a section face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using Revit2GFCModel;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    /// <summary>
    /// Every member is static and works only on the geometry passed in; the only shared value is
    /// the dEps tolerance.
    /// </summary>
    public class SectionLineOperation
    {
        /// <summary>
        /// Tolerance for the area and coordinate comparisons made through MathUtil.IsAlmostEqual in
        /// this class.
        /// </summary>
        private const double dEps = 0.0001;
        
        /// <summary>
        /// Returns true when the element's geometry cannot be reduced to a section path, and false
        /// once edoProperty.SectionFace and edoProperty.ActualCurves are filled. ActualCurves is
        /// reset first, so a true result can leave it empty or partly filled, and any exception
        /// also yields true.
        /// </summary>
        public static bool IsSectionLineAbnormity(Element element, LineEdoProperty edoProperty)
        {
            try
            {
                edoProperty.ActualCurves = new List<Curve>();
                // 获得实体和Mesh
                var solids = new List<Solid>();
                var mesh = new List<Mesh>();
                GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref mesh, false);
                // Without haunching exactly one solid is accepted; with haunching several are
                // allowed and the largest is used.
                if (false == edoProperty.bBeamHaunching && 1 != solids.Count) return true;
                // 获得最大的实体
                var maxSolid = GetMaxSoild(solids, edoProperty.bBeamHaunching);
                // 将实体拆分
                var splitSolds = SolidUtils.SplitVolumes(maxSolid).ToList();
                // A solid made of several disjoint volumes has no single section path.
                if (1 != splitSolds.Count) return true;
                // 获取实体的所有面
                var faces = maxSolid.Faces.Cast<Face>().ToList();
                // 若平面个数小于2个，则异常
                if (faces.Count(face => face is PlanarFace) < 2) return true;
                // 获取实体中的所有的平面
                var planarFaces = faces.Where(face => face is PlanarFace).Cast<PlanarFace>().ToList();
                var sectionFaces = new List<PlanarFace>();
                var curve = (element.Location as LocationCurve)?.Curve;
                if (null != (element.Location as LocationCurve))
                {
                    curve = (element.Location as LocationCurve)?.Curve;
                    // 获取截面
                    sectionFaces = CheckSectionFaces(curve, planarFaces);
                    // 检查截面
                    if (2 != sectionFaces.Count || !MathUtil.IsAlmostEqual(sectionFaces[0].Area, sectionFaces[1].Area, dEps))
                    {
                        // The faces found from the location curve's end tangents are rejected when
                        // they are not exactly two or differ in area by more than dEps. The
                        // fallback pairs faces by equal area, then keeps those that still face
                        // along the location curve.
                        sectionFaces = GetSectionFaces(faces);
                        sectionFaces = CheckSectionFaces(curve, sectionFaces);
                        if (2 != sectionFaces.Count) return true;
                    }
                    // For NURBS and ellipse locations the edge pairing is skipped: the location
                    // curve itself is only shifted in Z so that its end nearer the section face
                    // meets that face's top or bottom.
                    if (curve is NurbSpline || curve is Ellipse)
                    {
                        edoProperty.SectionFace = sectionFaces[0];
                        var elev = GetCorrectCurveElev(edoProperty.SectionFace, curve, edoProperty.bTop);
                        curve = curve.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, elev)));
                        edoProperty.ActualCurves.Add(curve);
                        return false;
                    }
                }
                else
                {
                    // Without a location curve the element needs one top (bTop) or bottom face,
                    // and that face must have a single edge loop.
                    var bottomFace = edoProperty.bTop
                        ? FaceUtils.GetMaxTopFace(planarFaces)
                        : FaceUtils.GetMinBottomFace(planarFaces);
                    if (null == bottomFace) return true;
                    var edges = bottomFace.GetEdgesAsCurveLoops();
                    if (1 < edges.Count) return true;
                    // A solid of six planar faces is treated as a box. Among faces whose normal is
                    // not along Z, those of smallest area become the section pair. Example: areas
                    // 0.2, 0.2, 3.0, 3.0 give the two 0.2 faces.
                    if (6 == faces.Count && 6 == planarFaces.Count)
                    {
                        planarFaces = planarFaces.Where(face => !GeometryUtil.IsParallel(face.GetPlanceFaceNormal(), XYZ.BasisZ)).ToList();
                        sectionFaces = planarFaces.Where(face => MathUtil.IsAlmostEqual(face.Area, planarFaces.Min(pFace =>pFace.Area), dEps)).ToList();
                        // bottomFace here is the top face when bTop is set; either way it must be
                        // a four-edge loop.
                        if (4 != bottomFace.GetEdgesAsCurveLoops().First().Count()) return true;
                    }
                    else sectionFaces = GetSectionFaces(faces);
                    // Both branches must end with exactly two section faces.
                    if (2 != sectionFaces.Count) return true;
                }
                // A section face with holes or several loops is rejected.
                if (1 < sectionFaces[0].GetEdgesAsCurveLoops().Count) return true;
                edoProperty.SectionFace = sectionFaces[0];
                var otherCurves = new List<Curve>();
                // 获取实际CurveArray
                var actualCurves = GetActualCurves(sectionFaces, faces, out otherCurves, edoProperty.bTop);
                // 检查actualCurves
                // 数量检查
                if (0 == actualCurves.Count || actualCurves.Count != otherCurves.Count) return true;
                // 检查是否平行
                if (actualCurves.Any(item => GeometryUtil.IsParallel(item, Line.CreateBound(XYZ.Zero, XYZ.BasisZ))))
                    return true;
                // 检查是否系HermiteSpline
                if (!edoProperty.bHermiteSpline)
                {
                    // HermiteSpline edges are accepted only when edoProperty.bHermiteSpline is
                    // set.
                    if (actualCurves.Any(item => (item is HermiteSpline))) return true;
                }
                // 计算修正之后的Curve标高
                var dCurveElev = GetCorrectCurveElev(edoProperty.SectionFace, actualCurves[0], edoProperty.bTop);
                // Both elevations come from the first curve of each side, so every curve on one
                // side is shifted by the same amount before CreateCurve averages each pair.
                var dOtherCurveElev = GetCorrectCurveElev(edoProperty.SectionFace, otherCurves[0], edoProperty.bTop);
                edoProperty.ActualCurves.Clear();
                for (int i = 0; i < actualCurves.Count; i++)
                {
                    edoProperty.ActualCurves.Add(CreateCurve(actualCurves[i], otherCurves[i], dCurveElev, dOtherCurveElev));
                }
                // For non-box solids, a single straight result is cross-checked against the
                // solid's volume in CheckSpecialSolid.
                if (6 != faces.Count && CheckSpecialSolid(maxSolid, edoProperty.SectionFace, edoProperty.ActualCurves)) return true;
                // Only elements with a location curve reach this block, since curve is null
                // otherwise. A single result curve is turned to run the same way as the location
                // curve, judged by the tangents at the middle, and a straight one is then fitted
                // to joined elements.
                if (null != curve && 1 == edoProperty.ActualCurves.Count)
                {
                    var actualCurve = edoProperty.ActualCurves[0];
                    var curveDirction = actualCurve.ComputeDerivatives(0.5, true).BasisX;
                    var locationCurveDirction = curve.ComputeDerivatives(0.5, true).BasisX;
                    // Example: tangents (1,0,0) and (-1,0,0) are π apart, which is above π/2, so
                    // the result is reversed.
                    if (curveDirction.AngleTo(locationCurveDirction) > Math.PI / 2)
                    {
                        actualCurve = actualCurve.CreateReversed();
                    }
                    if (actualCurve is Line)
                    {
                        actualCurve = GetUnJoinedLine(element, curve, actualCurve);
                    }
                    edoProperty.ActualCurves[0] = actualCurve;
                }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true (abnormal) when a single line swept over the section face area misses the
        /// solid's volume by more than 1%. Several curves, or a curve that is not a line, are never
        /// flagged. Example: length 10 and area 0.5 give 5; a volume of 5.2 differs by 0.2, above
        /// the 0.052 allowed.
        /// </summary>
        private static bool CheckSpecialSolid(Solid solid, Face sectionFace, List<Curve> curves)
        {
            const double errorPercent = 0.01;
            if (1 < curves.Count) return false;
            if (!(curves[0] is Line)) return false;
            var curve = curves[0] as Line;
            var dVolume = curve.Length * sectionFace.Area;
            if (Math.Abs(dVolume - solid.Volume) > solid.Volume * errorPercent)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获得体积最大的实体
        /// </summary>
        /// <param name="solids"></param>
        /// <returns></returns>
        private static Solid GetMaxSoild(List<Solid> solids, bool bBeamHaunching)
        {
            // Without haunching the caller has already required exactly one solid, so the first is
            // returned. With haunching the largest volume wins, a tie keeps the earlier solid, and
            // an empty list gives null.
            if (false == bBeamHaunching) return solids.ElementAt(0);
            Solid maxSoild = null;
            var maxVolume = double.MinValue;
            foreach (var solid in solids)
            {
                if (solid.Volume <= maxVolume) continue;
                maxVolume = solid.Volume;
                maxSoild = solid;
            }
            return maxSoild;
        }

        /// <summary>
        /// Adjusts a straight result line at each end where the location curve meets a joined
        /// element's location curve at exactly one point. That end of the line is moved to where
        /// the line crosses the joined curve in plan. An exception returns the line as adjusted so
        /// far.
        /// </summary>
        private static Curve GetUnJoinedLine(Element element, Curve curve, Curve actualCurve)
        {
            try
            {
                var doc = element.Document;
                var joinedIds = JoinGeometryUtils.GetJoinedElements(doc, element);
                foreach (var id in joinedIds)
                {
                    var joinedEle = doc.GetElement(id);
                    var locationCurve = joinedEle.Location as LocationCurve;
                    if (null == locationCurve) continue;
                    var otherCurve = locationCurve.Curve;
                    curve.Intersect(otherCurve, out var outResult);
                    // Joined elements without a location curve, or with zero or several crossings,
                    // are skipped.
                    if (null == outResult || 1 != outResult.Size) continue;
                    var result = outResult[0];
                    if (null == result) continue;
                    // A crossing at the location curve's start moves the line's start, and one at
                    // its end moves the line's end; one joined element can trigger both.
                    var intersectionXyz = result.XYZPoint;
                    // 判断截面线的起点与交点
                    if (curve.GetEndPoint(0).IsAlmostEqualTo(intersectionXyz))
                    {
                        // 调整实际曲线的起始点
                        var vector = GetIntersectionXyz(actualCurve, otherCurve, intersectionXyz);
                        actualCurve = Line.CreateBound(vector, actualCurve.GetEndPoint(1));
                    }
                    if (curve.GetEndPoint(1).IsAlmostEqualTo(intersectionXyz))
                    {
                        var vector = GetIntersectionXyz(actualCurve, otherCurve, intersectionXyz, false);
                        actualCurve = Line.CreateBound(actualCurve.GetEndPoint(0), vector);
                    }
                }
                return actualCurve;
            }
            catch (Exception)
            {
                return actualCurve;
            }
        }

        /// <summary>
        /// Flattens the result line and the chord through the joined curve's end points to Z = 0,
        /// makes both unbound and intersects them, so the line is extended or cut to the joined
        /// axis in plan. Example: moving the end of (0,0,3)-(10,0,3) against the chord
        /// (12,-5)-(12,5) gives (12,0,3).
        /// </summary>
        private static XYZ GetIntersectionXyz(Curve actualCurve, Curve otherCurve, XYZ intersectionXyz, bool bStart = true)
        {
            try
            {
                var actualCurveStartXyz = actualCurve.GetEndPoint(0);
                var actualCurveEndXyz = actualCurve.GetEndPoint(1);
                var otherCurveStartXyz = otherCurve.GetEndPoint(0);
                var otherCurveEndXyz = otherCurve.GetEndPoint(1);
                var newActualCurve = Line.CreateBound(
                    new XYZ(actualCurveStartXyz.X, actualCurveStartXyz.Y, 0),
                    new XYZ(actualCurveEndXyz.X, actualCurveEndXyz.Y, 0));
                var newOtherCurve = Line.CreateBound(new XYZ(otherCurveStartXyz.X, otherCurveStartXyz.Y, 0),
                    new XYZ(otherCurveEndXyz.X, otherCurveEndXyz.Y, 0));
                newActualCurve.MakeUnbound();
                newOtherCurve.MakeUnbound();
                if (bStart)
                {
                    intersectionXyz = new XYZ(intersectionXyz.X, intersectionXyz.Y, actualCurveStartXyz.Z);
                }
                else
                {
                    intersectionXyz = new XYZ(intersectionXyz.X, intersectionXyz.Y, actualCurveEndXyz.Z);
                }
                newActualCurve.Intersect(newOtherCurve, out var outResult);
                // With no single crossing, the location-curve intersection point is returned,
                // carrying the Z of the end being moved.
                if (null == outResult || 1 != outResult.Size) return intersectionXyz;
                var result = outResult[0];
                if (null == result) return intersectionXyz;
                var newXyz = result.XYZPoint;
                // Each end keeps the Z of the end being moved.
                newXyz = new XYZ(newXyz.X, newXyz.Y, intersectionXyz.Z);
                return newXyz;
            }
            catch (Exception)
            {
                return intersectionXyz;
            }
        }

        /// <summary>
        /// 利用两条平行的曲线重新生成一个新的曲线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="otherCurve"></param>
        /// <param name="dCurveElev"></param>
        /// <param name="dOtherCurveElev"></param>
        /// <returns></returns>
        private static Curve CreateCurve(Curve curve, Curve otherCurve, double dCurveElev, double dOtherCurveElev)
        {
            // Builds one curve midway between two opposite edges. The other edge is reversed when
            // its middle tangent points away from the first, and both edges are shifted by their
            // elevation corrections. The builder is then chosen by the first curve's runtime type
            // name; any other type gives null.
            var curveDir = curve.ComputeDerivatives(0.5, true).BasisX;
            var otherCurveDir = otherCurve.ComputeDerivatives(0.5, true).BasisX;
            if (curveDir.AngleTo(otherCurveDir) > Math.PI / 2)
            {
                otherCurve = otherCurve.CreateReversed();
            }
            curve = curve.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, dCurveElev)));
            otherCurve = otherCurve.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, dOtherCurveElev)));
            switch (curve.GetType().Name)
            {
                case "Line":
                    // Both edges are cast to the first curve's type, so each pair must be the same
                    // kind of curve.
                    return CreateLine(curve as Line, otherCurve as Line);
                case "Arc":
                    return CreateArc(curve as Arc, otherCurve as Arc);
                case "CylindricalHelix":
                    return CreateCylindricalHelix(curve as CylindricalHelix, otherCurve as CylindricalHelix);
                case "HermiteSpline":
                    return CreateHermiteSpline(curve as HermiteSpline, otherCurve as HermiteSpline);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 利用两条平行直线重新生成一条直线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="otherCurve"></param>
        /// <returns></returns>
        private static Curve CreateLine(Line curve, Line otherCurve)
        {
            // Endpoints are averaged pairwise, for example (0,0,0)-(10,0,0) and (0,2,0)-(10,2,0)
            // give (0,1,0)-(10,1,0). The pairing relies on CreateCurve having already aligned
            // directions.
            var startXyz = (curve.GetEndPoint(0) + otherCurve.GetEndPoint(0)) / 2;
            var endXyz = (curve.GetEndPoint(1) + otherCurve.GetEndPoint(1)) / 2;
            return Line.CreateBound(startXyz, endXyz);
        }

        /// <summary>
        /// 利用两条圆弧重新生成一个曲线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="otherCurve"></param>
        /// <returns></returns>
        private static Curve CreateArc(Arc curve, Arc otherCurve)
        {
            // Averages the end points and the values returned by CurveUtils.GetCurveCenter. This
            // Arc.Create overload takes two end points and, as its third argument, a point the arc
            // passes through.
            var startXyz = (curve.GetEndPoint(0) + otherCurve.GetEndPoint(0)) / 2;
            var endXyz = (curve.GetEndPoint(1) + otherCurve.GetEndPoint(1)) / 2;
            var centerXyz = (CurveUtils.GetCurveCenter(curve) + CurveUtils.GetCurveCenter(otherCurve)) / 2;
            return Arc.Create(startXyz, endXyz, centerXyz);
        }

        /// <summary>
        /// 利用两条圆心螺线重新生成一个曲线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="otherCurve"></param>
        /// <returns></returns>
        private static Curve CreateCylindricalHelix(CylindricalHelix curve, CylindricalHelix otherCurve)
        {
            // Keeps the first helix's axes and pitch and averages the base point and radius. The
            // start and end parameters are the angles about Z from each end tangent to the X axis.
            var basePoint = (curve.BasePoint + otherCurve.BasePoint) / 2;
            var radius    = (curve.Radius + otherCurve.Radius) / 2;
            var startDir  = curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX;
            var endDir    = curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX;
            var startParameter = startDir.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ);
            var endParameter = endDir.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ);
            return CylindricalHelix.Create(basePoint, radius, curve.XVector, curve.ZVector, curve.Pitch, startParameter,
                endParameter);
        }

        private static Curve CreateHermiteSpline(HermiteSpline curve, HermiteSpline otherCurve)
        {
            // The result follows only the longer spline's control points and keeps the first
            // spline's periodicity; the shorter spline's points are not blended in.
            var isPeriodic = curve.IsPeriodic;
            var curvePoints = curve.ControlPoints.ToList();
            var otherCurvePoints = otherCurve.ControlPoints.ToList();
            if (curve.Length < otherCurve.Length)
            {
                otherCurvePoints = curve.ControlPoints.ToList();
                curvePoints = otherCurve.ControlPoints.ToList();
            }
            return HermiteSpline.Create(curvePoints, isPeriodic);
        }

        /// <summary>
        /// 获取实际曲线
        /// </summary>
        /// <param name="sectionFaces"></param>
        /// <param name="faces"></param>
        /// <param name="otherCurves"></param>
        /// <param name="bTop"></param>
        /// <returns></returns>
        private static List<Curve> GetActualCurves(List<PlanarFace> sectionFaces, List<Face> faces,
            out List<Curve> otherCurves, bool bTop)
        {
            // Takes the topmost or bottommost non-section face, chosen by bTop, and reads the
            // edges that run between the two section faces. One side is returned and the opposite
            // side is given back in otherCurves.
            var actualCurves = new List<Curve>();
            var restFaces = faces.Where(face => !sectionFaces.Contains(face)).ToList();
            if (bTop)
            {
                var topFace = FaceUtils.GetMaxTopFace(restFaces);
                actualCurves = GetBottomCurves(topFace, sectionFaces, out otherCurves);
            }
            else
            {
                var bottomFace = FaceUtils.GetMinBottomFace(restFaces);
                actualCurves = GetBottomCurves(bottomFace, sectionFaces, out otherCurves);
            }
            // For a loop that starts on the first side, the opposite side comes back in loop
            // order, which runs against it. Reversing it puts otherCurves[i] across from
            // actualCurves[i] for CreateCurve.
            otherCurves.Reverse();
            return actualCurves;
        }

        /// <summary>
        /// 获取截面面
        /// </summary>
        /// <param name="faces"></param>
        /// <returns></returns>
        private static List<PlanarFace> GetSectionFaces(List<Face> faces)
        {
            // Pairs planar faces of equal area (within dEps) as candidate end faces. Each area
            // must occur exactly twice and is recorded only once. Horizontal pairs are dropped:
            // those stacked at the same X and Y with a horizontal face, and those with opposed
            // normals along Z.
            var planarFaces = faces.Where(face => face is PlanarFace).Cast<PlanarFace>().ToList();
            var sectionFaces = new List<PlanarFace>();
            var sectionFacesList = new List<List<PlanarFace>>();
            foreach (var pFace in planarFaces)
            {
                var bAdd = true;
                // 取出所有面积与该面一样的面
                var sameAreaFaces
                    = planarFaces.Where(face => MathUtil.IsAlmostEqual(face.Area, pFace.Area, dEps)).ToList();
                // sameAreaFaces includes pFace itself, so a count of 2 means exactly one partner
                // face.
                if (2 != sameAreaFaces.Count) continue;
                // 检查该面中是否已存在面积相同的情况
                foreach (var faceList in sectionFacesList)
                {
                    if (!MathUtil.IsAlmostEqual(sameAreaFaces[0].Area, faceList[0].Area, dEps)) continue;
                    bAdd = false;
                    break;
                }
                if (!bAdd) continue;
                // 剔除位于相同Z轴上的面
                if (sameAreaFaces.Any(face => GeometryUtil.IsParallel(face.GetPlanceFaceNormal(), XYZ.BasisZ))
                    && MathUtil.IsAlmostEqual(sameAreaFaces[0].Origin.X, sameAreaFaces[1].Origin.X, dEps)
                    && MathUtil.IsAlmostEqual(sameAreaFaces[0].Origin.Y, sameAreaFaces[1].Origin.Y, dEps))
                {
                    bAdd = false;
                }
                // 检查方向是否相反
                if (sameAreaFaces[0].GetPlanceFaceNormal().Negate().IsAlmostEqualTo(sameAreaFaces[1].GetPlanceFaceNormal()))
                {
                    // Opposed normals whose Z is ±1 within 0.01 mark a top and bottom pair.
                    if (MathUtil.IsAlmostEqual(Math.Abs(sameAreaFaces[0].GetPlanceFaceNormal().Z), 1, 0.01))
                    {
                        bAdd = false;
                    }
                }
                if (bAdd) sectionFacesList.Add(sameAreaFaces);
            }
            // No candidate gives an empty list, and a single candidate is taken without further
            // checks. Among several, the smallest-area pair that passes IsSectionFace wins, or
            // none does and the list is empty. Example: passing pairs of area 0.2 and 0.5 give the
            // 0.2 pair.
            if (0 == sectionFacesList.Count)
            {
                return sectionFaces;
            }
            else if (1 == sectionFacesList.Count)
            {
                return sectionFacesList[0];
            }
            else
            {
                var dMinArea = double.MaxValue;
                foreach (var list in sectionFacesList)
                {
                    if (!IsSectionFace(list, faces)) continue;
                    if (!(list[0].Area < dMinArea)) continue;
                    sectionFaces = list;
                    dMinArea = list[0].Area;
                }
                return sectionFaces;
            }
        }

        /// <summary>
        /// 检查能否正确获取实际的曲线
        /// </summary>
        /// <param name="sectionFaces"></param>
        /// <param name="faces"></param>
        /// <returns></returns>
        private static bool IsSectionFace(List<PlanarFace> sectionFaces, List<Face> faces)
        {
            // Accepts a candidate pair when the edges between it on both the bottom and top faces
            // give four non-empty lists of equal length. Their curve types must match position by
            // position after the opposite sides are reversed. With one curve per list, each
            // curve's end tangents must also face both candidate faces.
            var restFaces = faces.Where(face => !sectionFaces.Contains(face)).ToList();
            var bottomFace = FaceUtils.GetMinBottomFace(restFaces);
            var topFace = FaceUtils.GetMaxTopFace(restFaces);
            var bottomOtherCurves = new List<Curve>();
            var topOtherCurves = new List<Curve>();
            var bottomCurves = GetBottomCurves(bottomFace, sectionFaces, out bottomOtherCurves);
            var topCurves = GetBottomCurves(topFace, sectionFaces, out topOtherCurves);

            if (0 == bottomCurves.Count || 0 == topCurves.Count || 0 == bottomOtherCurves.Count ||
                0 == topOtherCurves.Count) return false;
            if (bottomCurves.Count != topCurves.Count || topCurves.Count != bottomOtherCurves.Count ||
                bottomOtherCurves.Count != topOtherCurves.Count)
                return false;
            if (1 == bottomCurves.Count && 1 == topCurves.Count && 1 == bottomOtherCurves.Count && 1 == topOtherCurves.Count)
            {
                // 检查能否获得4个Curve重合的PlannerFace
                var verifyBottomFaces = CheckSectionFaces(bottomCurves[0], sectionFaces);
                var verifyTopFaces = CheckSectionFaces(topCurves[0], sectionFaces);
                var verifyBortomOtherFaces = CheckSectionFaces(bottomOtherCurves[0], sectionFaces);
                var verifyTopOtherFaces = CheckSectionFaces(topOtherCurves[0], sectionFaces);
                if (2 != verifyBottomFaces.Count || 2 != verifyTopFaces.Count || 2 != verifyBortomOtherFaces.Count ||
                    2 != verifyTopOtherFaces.Count)
                {
                    return false;
                }
            }
            bottomOtherCurves.Reverse();
            topOtherCurves.Reverse();
            for (int i = 0; i < bottomCurves.Count; i++)
            {
                if (bottomCurves[i].GetType() != topCurves[i].GetType() ||
                    topCurves[i].GetType() != bottomOtherCurves[i].GetType() ||
                    bottomOtherCurves[i].GetType() != topOtherCurves[i].GetType())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 检查与之重合的PlanarFace
        /// </summary>
        /// <param name="actualCurve"></param>
        /// <returns></returns>
        private static List<PlanarFace> CheckSectionFaces(Curve actualCurve, List<PlanarFace> planarFaces)
        {
            // Keeps the planar faces whose normal GeometryUtil.IsParallel finds parallel to the
            // curve's tangent at its start or end. For a curved path, the start and end tangents
            // differ, so each end face is matched by its own end.
            var verifyFaces = new List<PlanarFace>();
            var sDir = actualCurve.ComputeDerivatives(actualCurve.GetEndParameter(0), false).BasisX;
            var eDir = actualCurve.ComputeDerivatives(actualCurve.GetEndParameter(1), false).BasisX;
            foreach (var face in planarFaces)
            {
                if (GeometryUtil.IsParallel(face.GetPlanceFaceNormal(), sDir)
                    || GeometryUtil.IsParallel(face.GetPlanceFaceNormal(), eDir))
                {
                    verifyFaces.Add(face);
                }
            }
            return verifyFaces;
        }

        /// <summary>
        /// 获得底面的CurveLoops
        /// </summary>
        /// <param name="bottomFace"></param>
        /// <returns></returns>
        private static List<Curve> GetBottomCurves(Face bottomFace, List<PlanarFace> sectionFaces, out List<Curve> otherCurves)
        {
            // Splits the face's first edge loop into edges shared with the section faces' first
            // loops (matched by CurveComparer) and the rest. It then walks from the first
            // remaining edge through edges sharing an end point until half of the rest is taken.
            // Example: box sides L1 and L2 give otherCurves [L1, L2], and the walk keeps [L1] and
            // leaves [L2].
            var actualCurves = new List<Curve>();
            var edges = bottomFace.GetEdgesAsCurveLoops();
            var bottomCurves = edges[0].ToList();
            var sectionCurves = sectionFaces[0].GetEdgesAsCurveLoops()[0].Union(sectionFaces[1].GetEdgesAsCurveLoops()[0]).ToList();
            otherCurves = new List<Curve>();
            foreach (var curve in bottomCurves)
            {
                var bContains = sectionCurves.Contains(curve, CurveComparer.Comparer);
                if (false == bContains) otherCurves.Add(curve);
            }
            // An empty rest, or fewer than two section faces above, makes the indexing throw;
            // IsSectionLineAbnormity catches it.
            var actualCurve = otherCurves[0];
            actualCurves.Add(actualCurve);
            var iCount = otherCurves.Count;
            while (otherCurves.Count > iCount / 2)
            {
                var bBreak = false;
                for (var i = 0; i < otherCurves.Count; i++)
                {
                    // The starting curve stays in otherCurves until the first pass meets and
                    // removes it; curves picked later are removed as they are picked.
                    if (actualCurve == otherCurves[i])
                    {
                        otherCurves.RemoveAt(i);
                        --i;
                        continue;
                    }
                    var sPoint = actualCurve.GetEndPoint(0);
                    var ePoint = actualCurve.GetEndPoint(1);
                    if (sPoint.IsAlmostEqualTo(otherCurves[i].GetEndPoint(0)) ||
                        sPoint.IsAlmostEqualTo(otherCurves[i].GetEndPoint(1)) ||
                        ePoint.IsAlmostEqualTo(otherCurves[i].GetEndPoint(0)) ||
                        ePoint.IsAlmostEqualTo(otherCurves[i].GetEndPoint(1)))
                    {
                        actualCurve = otherCurves[i];
                        actualCurves.Add(actualCurve);
                        otherCurves.RemoveAt(i);
                        bBreak = false;
                        break;
                    }
                    // A pass that finds no neighbour ends the walk, leaving the unmatched side in
                    // otherCurves.
                    bBreak = true;
                }
                if (bBreak) break;
            }
            return actualCurves;
        }

        /// <summary>
        /// 当两条曲线的端点不相同时，修正实际曲线的标高
        /// </summary>
        /// <param name="planarFace"></param>
        /// <param name="curve"></param>
        /// <param name="bTop"></param>
        /// <returns></returns>
        private static double GetCorrectCurveElev(PlanarFace planarFace, Curve curve, bool bTop)
        {
            // Returns the Z shift that places the curve's end nearer the section face at that
            // face's highest or lowest point, chosen by bTop. Nearness is measured from the first
            // vertex of the face's default triangulation. Example: a lowest Z of 3.0 and a nearer
            // end at Z 3.5 give -0.5.
            var dElev = 0.0;
            var dZ = 0.0;
            if (bTop)
            {
                dZ = planarFace.Triangulate(1.0).Vertices.Max(xyz => xyz.Z);
            }
            else
            {
                dZ = planarFace.Triangulate(1.0).Vertices.Min(xyz => xyz.Z);
            }
            // 修正Z轴
            var pCurve = curve;
            var xyzOrigin = planarFace.Triangulate().Vertices[0];
            if (xyzOrigin.DistanceTo(pCurve.GetEndPoint(0)) <
                xyzOrigin.DistanceTo(pCurve.GetEndPoint(1)))
            {
                dElev = dZ - pCurve.GetEndPoint(0).Z;
            }
            else
            {
                dElev = dZ - pCurve.GetEndPoint(1).Z;
            }
            return dElev;
        }
        /// <summary>
        /// 获取构件轴偏距
        /// </summary>
        /// <param name="element"></param>
        /// <param name="face"></param>
        /// <param name="actualCurve"></param>
        /// <param name="sectionWidth"></param>
        /// <returns></returns>
        public static double GetAxisOffset(Element element, PlanarFace face, Curve actualCurve, ref double sectionWidth)
        {
            // Measures how far the end of actualCurve nearer the face origin lies from one side of
            // the section face, writing the section width into sectionWidth. A rectangle
            // short-cuts to half its length. Otherwise the triangulation vertices are projected
            // and their U range gives the width.
            var faceCurveArray = new CurveArray();
            var bRet = GeometryUtil.GetFaceCurves(face, ref faceCurveArray);

            CurveArray curveArray = null;
            if (!bRet)
            {
                curveArray = GeometryUtil.CombainLoop(faceCurveArray);
            }
            else
            {
                curveArray = faceCurveArray;
            }
            // 获得实际截面的变化矩阵
            var totalTransform = Transform.Identity;
            var tempLoop = new CurveArray();
            // For a FamilyInstance, the inverse total transform brings the loop into the
            // instance's own coordinates before IsRect tests it.
            if (element is FamilyInstance)
            {
                totalTransform = (element as FamilyInstance).GetTotalTransform();
                foreach (Curve item in curveArray)
                {
                    tempLoop.Append(item.CreateTransformed(totalTransform.Inverse));
                }
                curveArray = tempLoop;
            }
            var iLength = 0;
            var iWidth = 0;
            // 是否是矩形
            if (GeometryUtil.IsRect(curveArray, ref iLength, ref iWidth))
            {
                // In this branch sectionWidth is IsRect's integer length, which UnitConverter does
                // not convert as it does in the other branch.
                sectionWidth = iLength;
                return sectionWidth / 2;
            }


            var uvCollection = new List<UV>();
            var actualCurveProj = GCLBeamOperation.GetFaceProjectionMatrix(face, actualCurve);
            // 以Origin为基准计算教具平面边界线投影到actualCurve平面上的点
            for (int i = face.Triangulate().Vertices.Count - 1; i >= 0; i--)
            {
                UV uv = null;
                var xyz0 = face.Triangulate().Vertices[i];
                // OfVector applies only the rotation part of the projection, so the vertices and
                // the curve end are projected without translation.
                var xyz = actualCurveProj.OfVector(xyz0);
                uv = new UV(xyz.X, xyz.Y);
                uvCollection.Add(uv);
            }
            var xyzActual = actualCurve.GetEndPoint(0);
            if (xyzActual.DistanceTo(face.Origin) > actualCurve.GetEndPoint(1).DistanceTo(face.Origin))
            {
                xyzActual = actualCurve.GetEndPoint(1);
            }
            // 将actualCurve投影到平面
            var uvOriginal = new UV(actualCurveProj.OfVector(xyzActual).X, actualCurveProj.OfVector(xyzActual).Y);
            // 调整该UV的方向
            var nodes = GeometryUtil.GetOutPoints(uvCollection);
            var orientation = GeometryUtil.ClockWise(nodes);
            if (1 == orientation)
            {
                uvCollection.Reverse();
            }

            var dXMin = 0.0;
            var dXMax = 0.0;
            for (var i = 0; i < uvCollection.Count; i++)
            {
                var uv = uvCollection[i];
                if (0 == i)
                {
                    dXMin = uv.U;
                    dXMax = uv.U;
                }
                else
                {
                    if (MathUtil.CompareValue(dXMin, uv.U) == 1) dXMin = uv.U;
                    if (MathUtil.CompareValue(dXMax, uv.U) == -1) dXMax = uv.U;
                }
            }
            // Widths are converted by UnitConverter to millimetres. Example in internal units: U
            // from -0.5 to 0.5 with the end at 0.2 gives 0.7 of width 1.0. An end at 0.8 gives
            // 1.3, outside the width, so half the width is returned.
            var dWidthLeft = UnitConverter.CovertFromAPI(uvOriginal.U - dXMin, "Millimeters");
            sectionWidth = UnitConverter.CovertFromAPI(dXMax - dXMin, "Millimeters");
            // A HermiteSpline path takes the full width as its offset.
            if (actualCurve is HermiteSpline)
            {
                dWidthLeft = sectionWidth;
            }
            if (dWidthLeft < 0 || dWidthLeft > sectionWidth)
            {
                dWidthLeft = sectionWidth/2;
            }
            return dWidthLeft;
        }

        /// <summary>
        /// 移动生成的曲线
        /// </summary>
        /// <param name="actualCurve"></param>
        /// <param name="sectionFaces"></param>
        /// <param name="bTop"></param>
        /// <returns></returns>
        private static Curve MoveCurve(Curve actualCurve, List<PlanarFace> sectionFaces, bool bTop)
        {
            // Translates the curve so its start moves to the top or bottom edge centre, chosen by
            // bTop, of whichever section face is nearer that start. The curve's shape and length
            // stay unchanged.
            XYZ point1 = null;
            XYZ point2 = null;
            if (bTop)
            {
                point1 = GeometryUtil.GetTopEdgeCenter(sectionFaces[0]);
                point2 = GeometryUtil.GetTopEdgeCenter(sectionFaces[1]);
            }
            else
            {
                point1 = GeometryUtil.GetBottomEdgeCenter(sectionFaces[0]);
                point2 = GeometryUtil.GetBottomEdgeCenter(sectionFaces[1]);
            }
            var xyz1 = point1 - actualCurve.GetEndPoint(0);
            if (actualCurve.GetEndPoint(0).DistanceTo(point1) > actualCurve.GetEndPoint(0).DistanceTo(point2))
            {
                xyz1 = point2 - actualCurve.GetEndPoint(0);
            }
            actualCurve = actualCurve.CreateTransformed(Transform.CreateTranslation(xyz1));
            return actualCurve;
        }
        
    }
}
