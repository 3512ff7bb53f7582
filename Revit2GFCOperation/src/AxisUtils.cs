/*
 * Turns a group of Revit grids into axis tables, with distances in millimetres. Straight grid sets
 * become spacing lists plus an axis angle, an offset rotation and an insert point. Arc-and-radial
 * sets become radius steps and angle steps around the arc centre. Both analysis methods sort the
 * group first, then fill the lists and ref values the caller passes in. Each item gets a name
 * cleaned by GetCorrectAxisName and a bubble position from SetAxisPos. The product name of the
 * current model decides whether each spacing is measured to the previous grid or to the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.AutoCAD.Geometry;
using NORMERIXRevitAPI;
using RevitGeometryUtil;
using Revit2GFCModel;

namespace Revit2GFCOperation
{
    /// <summary>
    ///     轴网的处理类
    /// </summary>
    public class AxisUtils
    {
        #region GetCorrectAxisName
        /// <summary>
        ///     获取正确的轴网名
        /// </summary>
        /// <param name="axisName"> 待处理的轴网 </param>
        /// <returns> 处理后的轴网 </returns>
        public static string GetCorrectAxisName(string axisName)
        {
            // Letters that read like digits become those digits, in both cases: I/i to 1, O/o to
            // 0, Z/z to 2; for example "ZIO" becomes "210". Each Replace works on the result of
            // the one before, so the order only matters if a new rule maps one target letter onto
            // another.
            axisName = axisName.Replace('I', '1');
            axisName = axisName.Replace('O', '0');
            axisName = axisName.Replace('Z', '2');
            axisName = axisName.Replace('i', '1');
            axisName = axisName.Replace('o', '0');
            axisName = axisName.Replace('z', '2');
            axisName = axisName.Replace(',', '\0');
            axisName = axisName.Replace('，', '\0');
            return axisName;
        }
        #endregion

        #region SetAxisPos
        /// <summary>
        ///     设置轴线位置:0 => icAxisNone;
        ///                   1 => icAxisOne;
        ///                   2 => icAxisTwo;
        ///                   3 => icAxisBoth
        /// </summary>
        /// <param name="grid"> 轴网 </param>
        /// <param name="refVal"> 比较值 </param>
        /// <param name="type"> 类型：水平=1，竖直=2 </param>
        /// <param name="isCompareRefVal"> 是否比较轴网扩展线长短后再设置位置 </param>
        public static int SetAxisPos(Grid grid, double refVal, int type, bool isCompareRefVal)
        {
            int axisNoPos = 0;
            GridType gridType = MultiVersionFunctions.GetGridType(grid);
            // botBubble follows the grid type's end-bubble default and topBubble its start-bubble
            // default, and a parameter value of 1 means shown.
            bool botBubble = gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE_END_DEFAULT).AsInteger() == 1;
            bool topBubble = gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE_START_DEFAULT).AsInteger() == 1;
            bool bBigger = false;
            // bBigger can only become true when comparison is requested, the curve is a Line and
            // type is 1 (compare X) or 2 (compare Y); arcs and other type values leave it false.
            if (isCompareRefVal)
            {
                Line line = grid.Curve as Line;
                if (null != line)
                {
                    XYZ ptEnd = line.GetEndPoint(1);
                    if (1 == type)
                    {
                        // refVal is in millimetres, so the end point is converted from Revit
                        // internal units before comparing, and equality counts as bigger.
                        bBigger = refVal >= UnitConverter.CovertFromAPI(ptEnd.X, "Millimeters");
                    }
                    else if (2 == type)
                    {
                        bBigger = refVal >= UnitConverter.CovertFromAPI(ptEnd.Y, "Millimeters");
                    }
                }
            }
            if (botBubble && topBubble) // 两端都显示
            {
                axisNoPos = 3;
            }
            else if (botBubble) // 仅尾部显示
            {
                // Example: with only the end bubble shown, refVal 5000 and an end X of 3000 mm
                // give bBigger true and so 2, while an end X of 6000 mm leaves 1.
                if (isCompareRefVal && bBigger)
                {
                    axisNoPos = 2; // 相反
                }
                else
                {
                    axisNoPos = 1; // 保持不变
                }
            }
            else if (topBubble) // 仅头部显示
            {
                if (isCompareRefVal && bBigger) //相反
                {
                    axisNoPos = 1;
                }
                else
                {
                    axisNoPos = 2;
                }
            }
            // When the type shows neither bubble, the result stays 0.
            return axisNoPos;
        }
        #endregion

        #region GetAxisExtent
        /// <summary>
        ///     获取轴网矩形
        /// </summary>
        /// <param name="axis"> 轴网组 </param>
        /// <param name="ptDown"> 矩形轴网左下角点 </param>
        /// <param name="ptUp"> 矩形轴网右上角点 </param>
        public static void GetAxisExtent(GfcAxis axis, 
            ref XYZ ptDown, ref XYZ ptUp)
        {
            // Both grid lists must be non-empty and hold Line curves, because index 0 and Last()
            // pick the outer grids in the order SortAxisLines leaves.
            axis.SortAxisLines();
            List<Grid> axisVer = axis.GetAxisByType(0);
            List<Grid> axisHor = axis.GetAxisByType(1);

            Grid axisVerFirst = axisVer[0];
            Grid axisHorFirst = axisHor[0];
            Line lineVerFirst = axisVerFirst.Curve as Line;
            Line lineHorFirst = axisHorFirst.Curve as Line;

            Grid axisVerLast = axisVer.Last();
            Grid axisHorLast = axisHor.Last();
            Line lineVerLast = axisVerLast.Curve as Line;
            Line lineHorLast = axisHorLast.Curve as Line;

            // ptDown is where the last type-1 grid crosses the first type-0 grid, and ptUp is
            // where the first type-1 grid crosses the last type-0 grid. When a pair does not
            // intersect, that ref argument keeps the value it came in with.
            IntersectionResultArray ir = new IntersectionResultArray();
            lineHorLast.Intersect(lineVerFirst, out ir);
            if (!ir.IsEmpty)
            {
                IntersectionResult irFirst = ir.get_Item(0);
                ptDown = irFirst.XYZPoint;
            }
            lineHorFirst.Intersect(lineVerLast, out ir);
            if (!ir.IsEmpty)
            {
                IntersectionResult irLast = ir.get_Item(0);
                ptUp = irLast.XYZPoint;
            }
        }
        #endregion

        #region AnalysisLineAxisData
        /// <summary>
        ///     分析直角轴网
        /// </summary>
        /// <param name="axis"> 轴网对象 </param>
        /// <param name="verDatas"> GCL格式垂直轴线数据 </param>
        /// <param name="horDatas"> GCL格式水平轴线数据 </param>
        /// <param name="offsetAngle"> GCL第二象限X轴方向与参考圆中心X轴方向夹角 </param>
        /// <param name="axisAngle"> GCL第二象限内轴交角 </param>
        /// <param name="insertPt"> GCL插入点 </param>
        public static void AnalysisLineAxisData(GfcAxis axis,
            ref List<AxisDataItem> verDatas,
            ref List<AxisDataItem> horDatas,
            ref double offsetAngle, ref double axisAngle, ref UV insertPt)
        {
            // The first grid of each sorted list forms the reference pair: their crossing is the
            // insert point, and each spacing below is measured along one of them.
            axis.SortAxisLines();
            List<Grid> vers = axis.GetAxisByType(0);
            List<Grid> hors = axis.GetAxisByType(1);

            Grid axisVer = vers[0];
            Grid axisHor = hors[0];
            Line lineVer = axisVer.Curve as Line;
            Line lineHor = axisHor.Curve as Line;

            // The angle is shifted by π when outside 0..π and then turned into degrees; for
            // example, -π/2 becomes π/2 and then 90.
            axisAngle = MathUtil.GetTwoLineAngle(lineVer, lineHor);
            if (axisAngle < 0)
            {
                axisAngle += Math.PI;
            }
            if (axisAngle > Math.PI) // 直角轴网在平面图中不能画成钝角轴线
            {
                axisAngle -= Math.PI;
            }
            axisAngle = axisAngle * 180 / Math.PI;

            // An angle within 2e-05 of 0 or of ±π is snapped to 0, so reversing the first grid's
            // direction does not produce an offset.
            offsetAngle = MathUtil.GetLineRotationAngle(lineVer);
            if (Math.Abs(Math.Abs(offsetAngle) - Math.PI) < 2e-05 || Math.Abs(offsetAngle) < 2e-05)
            {
                offsetAngle = 0;
            }

            // 插入点
            IntersectionResultArray ir = new IntersectionResultArray();
            // Revit coordinates are in feet, so 304.8 turns the crossing into millimetres (10 ft
            // becomes 3048); with no crossing, insertPt keeps the caller's value.
            lineVer.Intersect(lineHor, out ir);
            if (!ir.IsEmpty)
            {
                IntersectionResult irone = ir.get_Item(0);
                insertPt = new UV(irone.XYZPoint.X * 304.8, irone.XYZPoint.Y * 304.8);
            }
            Point2d pt = new Point2d(insertPt.U, insertPt.V);
            Vector2d vec0 = new Vector2d(0, 0);
            Vector2d vec1 = new Vector2d(0, 0);

            // Starting from null lets the check below notice corners that GetAxisExtent could not
            // find, in which case both edge vectors stay zero.
            XYZ ptDown = null;
            XYZ ptUp = null;
            GetAxisExtent(axis, ref ptDown, ref ptUp);
            if (null != ptDown && null != ptUp)
            {
                Point2d ptd = new Point2d(UnitConverter.CovertFromAPI(ptDown.X, "Millimeters"), UnitConverter.CovertFromAPI(ptDown.Y, "Millimeters"));
                vec0 = ptd - pt;
                Point2d ptu = new Point2d(UnitConverter.CovertFromAPI(ptUp.X, "Millimeters"), UnitConverter.CovertFromAPI(ptUp.Y, "Millimeters"));
                vec1 = ptu - pt;
            }
            // The extent stored on the group is the insert point plus the vectors from it to the
            // two corners, all in millimetres.
            BoundBlock2d bx = new BoundBlock2d(pt, vec0, vec1);
            axis.ParallelogramExtent = bx;
            // 垂直轴线
            for (int i = 0; i < vers.Count; i++)
            {
                // Items built from the type-0 list are appended to horDatas, and items from the
                // type-1 list further down go into verDatas.
                AxisDataItem verData = new AxisDataItem();
                Grid gCur = vers[i];
                verData.axisName = AxisUtils.GetCorrectAxisName(gCur.Name);
                
                Line lineCur = gCur.Curve as Line;

                // 扩展线长度
                if (Revit2GFCModel.RevitModel.Current().ProductName.CompareTo("GCL") == 0)
                {
                    if (0 == i)
                    {
                        verData.distance = 0;
                    }
                    else
                    {
                        Grid gLast = vers[i - 1];
                        Line lineLast = gLast.Curve as Line;

                        IntersectionResultArray irs = new IntersectionResultArray();
                        lineHor.Intersect(lineCur, out irs);
                        // Spacing is the distance between the points where the two grids cross the
                        // first type-1 line, so get_Item(0) needs every grid to cross that line.
                        XYZ ptCur = irs.get_Item(0).XYZPoint;
                        lineHor.Intersect(lineLast, out irs);
                        XYZ ptLast = irs.get_Item(0).XYZPoint;
                        double distFt = ptLast.DistanceTo(ptCur);
                        verData.distance = UnitConverter.CovertFromAPI(distFt, "Millimeters");
                    }
                }
                else
                {
                    if (vers.Count - 1 == i)
                    {
                        verData.distance = int.MinValue;
                    }
                    else
                    {
                        // In this branch gLast holds the next grid in the list, not the previous
                        // one.
                        Grid gLast = vers[i + 1];
                        Line lineLast = gLast.Curve as Line;

                        IntersectionResultArray irs = new IntersectionResultArray();
                        lineHor.Intersect(lineCur, out irs);
                        XYZ ptCur = irs.get_Item(0).XYZPoint;
                        lineHor.Intersect(lineLast, out irs);
                        XYZ ptLast = irs.get_Item(0).XYZPoint;
                        double distFt = ptLast.DistanceTo(ptCur);
                        verData.distance = UnitConverter.CovertFromAPI(distFt, "Millimeters");
                    }
                }
                // 设置轴线显示位置
                int axisNoPos = AxisUtils.SetAxisPos(gCur, insertPt.U, 1, true);
                verData.axisNoPos = axisNoPos;

                horDatas.Add(verData);
            }
            // 水平轴线
            for (int i = 0; i < hors.Count; i++)
            {
                AxisDataItem horData = new AxisDataItem();
                Grid gCur = hors[i];
                Line lineCur = gCur.Curve as Line;

                // 扩展线长度
                if (Revit2GFCModel.RevitModel.Current().ProductName.CompareTo("GCL") == 0)
                {
                    if (0 == i)
                    {
                        horData.distance = 0;
                    }
                    else
                    {
                        Grid gLast = hors[i - 1];
                        Line lineLast = gLast.Curve as Line;

                        IntersectionResultArray irs = new IntersectionResultArray();
                        // Crossings for this list are taken on the first type-0 line, which every
                        // grid here must cross.
                        lineVer.Intersect(lineCur, out irs);
                        XYZ ptCur = irs.get_Item(0).XYZPoint;
                        lineVer.Intersect(lineLast, out irs);
                        XYZ ptLast = irs.get_Item(0).XYZPoint;
                        double distFt = ptLast.DistanceTo(ptCur);
                        horData.distance = UnitConverter.CovertFromAPI(distFt, "Millimeters");
                    }
                }
                else
                {
                    if (hors.Count - 1 == i)
                    {
                        horData.distance = int.MinValue;
                    }
                    else
                    {
                        Grid gLast = hors[i + 1];
                        Line lineLast = gLast.Curve as Line;

                        IntersectionResultArray irs = new IntersectionResultArray();
                        lineVer.Intersect(lineCur, out irs);
                        XYZ ptCur = irs.get_Item(0).XYZPoint;
                        lineVer.Intersect(lineLast, out irs);
                        XYZ ptLast = irs.get_Item(0).XYZPoint;
                        double distFt = ptLast.DistanceTo(ptCur);
                        horData.distance = UnitConverter.CovertFromAPI(distFt, "Millimeters");
                    }
                }
                horData.axisName = AxisUtils.GetCorrectAxisName(gCur.Name);
                // 设置轴线显示位置
                int axisNoPos = AxisUtils.SetAxisPos(gCur, insertPt.V, 2, true);
                horData.axisNoPos = axisNoPos;

                verDatas.Add(horData);
            }
        }
        #endregion

        #region AnalysisPolarAxisData
        /// <summary>
        ///     分析弧形轴网
        /// </summary>
        /// <param name="axis"> 轴网对象 </param>
        /// <param name="verDatas"> GCL格式垂直轴线数据 </param>
        /// <param name="horDatas"> GCL格式水平轴线数据 </param>
        /// <param name="startAngle"> 起始轴线编号与水平轴线的夹角 </param>
        /// <param name="insertPt"> GCL插入点 </param>
        public static void AnalysisPolarAxisData(GfcAxis axis,
            ref List<AxisDataItem> verDatas,
            ref List<AxisDataItem> horDatas,
            ref double startAngle, ref UV insertPt)
        {
            axis.SortAxisLines();

            // The first arc grid supplies the centre, which serves both as the insert point and as
            // the hub the radial lines are oriented from.
            Grid axisCur = axis.GetAt(0, GridArrayType.eParalle);
            Line gLast = null;

            Arc arcCenter = axisCur.Curve as Arc;
            insertPt = new UV(arcCenter.Center.X * 304.8, arcCenter.Center.Y * 304.8);
            XYZ ptCenter = arcCenter.Center;
            XYZ ptX = new XYZ(1, 0, 0);
            // vUp points down (-Z), so angles measured about it run the opposite way to those
            // measured about +Z.
            XYZ vUp = new XYZ(0, 0, -1);
            int i = 0;
            // A leading item with an empty name goes into horDatas before any arc item, with
            // distance 0 for GCL and int.MinValue otherwise.
            AxisDataItem horData = new AxisDataItem();
            horData.axisName = "";
            if (Revit2GFCModel.RevitModel.Current().ProductName.CompareTo("GCL") == 0)
            {
                horData.distance = 0;
            }
            else
            {
                horData.distance = int.MinValue;
            }
            horDatas.Add(horData);

            double lastRadius = 0;
            // Each arc item holds its radius step in millimetres: the first holds its full radius
            // and later ones the difference from the previous arc, so radii 3000, 5000 and 8000
            // give 3000, 2000 and 3000.
            for (; i < axis.Size(GridArrayType.eParalle); i++)  // 弧形轴线
            {
                axisCur = axis.GetAt(i, GridArrayType.eParalle);
                arcCenter = axisCur.Curve as Arc;
                // No comparison is requested, so the bubble position depends only on the grid
                // type's bubble defaults.
                int axisNoPos = AxisUtils.SetAxisPos(axisCur, 0, 0, false);
                AxisDataItem verData = new AxisDataItem();
                verData.distance = int.MinValue;
                verData.axisName = AxisUtils.GetCorrectAxisName(axisCur.Name);
                verData.axisNoPos = axisNoPos;
                double curRadius = UnitConverter.CovertFromAPI(arcCenter.Radius, "Millimeters");
                if (0 == i)
                {
                    verData.distance = curRadius;
                }
                else
                {
                    verData.distance = curRadius - lastRadius;
                }
                lastRadius = curRadius;
                horDatas.Add(verData);
            }

            int intersectionAxisSize = axis.Size(GridArrayType.eIntersection);
            for (i = 0; i < intersectionAxisSize; i++) // 径向直线
            {
                axisCur = axis.GetAt(i, GridArrayType.eIntersection);
                XYZ curDir = null;
                gLast = axisCur.Curve as Line;

                int axisNoPos = AxisUtils.SetAxisPos(axisCur, 0, 0, false);
                AxisDataItem horAngleData = new AxisDataItem();
                horAngleData.axisNoPos = axisNoPos;
                // The direction is made to point away from the centre: start to end when the start
                // point lies within 0.001 of the centre, otherwise from the end point to the start
                // point.
                if (ptCenter.IsAlmostEqualTo(gLast.GetEndPoint(0), 0.001))
                {
                    curDir = gLast.GetEndPoint(1) - gLast.GetEndPoint(0);
                }
                else
                {
                    curDir = gLast.GetEndPoint(0) - gLast.GetEndPoint(1);
                }

                if (Revit2GFCModel.RevitModel.Current().ProductName.CompareTo("GCL") == 0)
                {
                    if (0 == i)
                    {
                        horAngleData.distance = 0;
                        if (0 == i)
                        {
                            // startAngle is the angle from the first radial direction to the X
                            // axis, measured about -Z and left in radians, while item distances
                            // are in degrees.
                            double axisAngle = curDir.AngleOnPlaneTo(ptX, vUp);
                            startAngle = axisAngle; // 起始角
                        }
                    }
                    else
                    {
                        Grid gLastLine = axis.GetAt(i - 1, GridArrayType.eIntersection);
                        Line gLast2 = gLastLine.Curve as Line;
                        XYZ lastDir = null;
                        if (ptCenter.IsAlmostEqualTo(gLast2.GetEndPoint(0), 0.001))
                        {
                            lastDir = gLast2.GetEndPoint(1) - gLast2.GetEndPoint(0);
                        }
                        else
                        {
                            lastDir = gLast2.GetEndPoint(0) - gLast2.GetEndPoint(1);
                        }

                        // Each later GCL item holds the angle, in degrees, from the previous
                        // radial direction to this one, measured about +Z.
                        double axisAngle = lastDir.AngleOnPlaneTo(curDir, -vUp); // 范围：-Pi ～ +Pi
                        horAngleData.distance = axisAngle * 180 / Math.PI;
                    }
                }
                else
                {
                    // Outside GCL, each item holds the angle from the next radial direction to
                    // this one about -Z, and the last gets int.MinValue. startAngle is set only at
                    // index 0 while a next line exists, so with one radial line or none it keeps
                    // the caller's value.
                    if (intersectionAxisSize - 1 == i)
                    {
                        horAngleData.distance = int.MinValue;
                    }
                    else
                    {
                        Grid gLastLine = axis.GetAt(i + 1, GridArrayType.eIntersection);
                        Line gLast2 = gLastLine.Curve as Line;
                        XYZ lastDir = null;
                        // The neighbouring line gets the same outward orientation as the current
                        // one before the angle is measured.
                        if (ptCenter.IsAlmostEqualTo(gLast2.GetEndPoint(0), 0.001))
                        {
                            lastDir = gLast2.GetEndPoint(1) - gLast2.GetEndPoint(0);
                        }
                        else
                        {
                            lastDir = gLast2.GetEndPoint(0) - gLast2.GetEndPoint(1);
                        }

                        double axisAngle = lastDir.AngleOnPlaneTo(curDir, vUp); // 范围：-Pi ～ +Pi
                        horAngleData.distance = axisAngle * 180 / Math.PI;
                        if (0 == i)
                        {
                            double axisAngle2 = curDir.AngleOnPlaneTo(ptX, vUp);
                            startAngle = axisAngle2; // 起始角
                        }
                    }
                }
                horAngleData.axisName = AxisUtils.GetCorrectAxisName(axisCur.Name);

                verDatas.Add(horAngleData);
            }
        }
        #endregion
    }
}
