/*
 * Classifies a column pier solid from its single top and bottom faces and measures its sections
 * and height in whole millimetres. IsAbnormitySolid finds those faces and stores them in two
 * static fields, which GetColumnBaseInfo and GetColumnBaseType then read, so it has to run first
 * for the same element. A false result from it means both faces are horizontal planar rectangles
 * or circles. GetColumnBaseInfo swaps the stored faces when asked for a lower pier, and that swap
 * carries over to later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class ColumnBaseOperation
    {
        #region EnumType
        /// <summary>
        /// GetColumnBaseType returns these values as plain ints, so the order of the members is
        /// part of its result.
        /// </summary>
        public enum ColumnBaseTypeEnum
        { 
            ENUM_JXSZD = 0,//矩形竖柱墩，顶和底都是矩形
            ENUM_YXSZD,//异形竖柱墩，顶或底是异形
            ENUM_LTXSZD,//里台形竖柱墩，外小内大
            ENUM_YTXSZD,//圆台形竖柱墩，底大顶小
            ENUM_XFSYXSZD,//下方上圆形竖柱墩
            ENUM_JXXZD,//矩形下柱墩
            ENUM_YXXZD,//异形下柱墩
            ENUM_LTXXZD,//里台形下柱墩
            ENUM_YTXXZD,//圆台型下柱墩
        }
        #endregion

        #region 数据成员
        /// <summary>
        /// Set by IsAbnormitySolid and shared by every later call until the next check; they stay
        /// null until some check finds exactly one top and one bottom face.
        /// </summary>
        private static Autodesk.Revit.DB.Face m_TopFace = null;
        private static Autodesk.Revit.DB.Face m_BottomFace = null;
        #endregion

        #region 检查该构件是否为异形体
        /// <summary>
        ///     检查该构件是否为异形体
        /// </summary>
        /// <param name="elem"> 柱墩构件 </param>
        /// <returns> 是否为异形体 </returns>
        public static bool IsAbnormitySolid(Element elem)
        {
            try
            {
                List<Face> lstAllFace = new List<Face>();
                List<Face> lstTopFace = FaceUtils.GetTopFaces(elem, true);
                List<Face> lstBottomFace = FaceUtils.GetBottomFaces(elem, true);
                // Any count other than exactly one top and one bottom face makes the solid
                // irregular.
                if (1 != lstTopFace.Count || 1 != lstBottomFace.Count)
                {
                    return true;
                }
                // The faces are stored before the shape checks, so they stay set even when a later
                // check returns true.
                m_TopFace = lstTopFace[0];
                m_BottomFace = lstBottomFace[0];

                lstAllFace.Add(m_TopFace);
                lstAllFace.Add(m_BottomFace);
                if (!(m_TopFace is PlanarFace) || !(m_BottomFace is PlanarFace))
                {
                    return true;
                }
                // Each face must be a rectangle or a circle built from the curves of its first
                // loop; anything else is irregular.
                foreach (Face face in lstAllFace)
                {
                    PlanarFace pf = face as PlanarFace;
                    if (GeometryUtil.IsRect(pf))
                    {
                        continue;
                    }
                    CurveLoop cl = MultiVersionFunctions.GetLoopsList(face).First<CurveLoop>();
                    CurveArray curveArray = new CurveArray();
                    foreach (Curve curve in cl)
                    {
                        curveArray.Append(curve);
                    }

                    double radius = 0;
                    if (!GeometryUtil.IsCircle(curveArray, ref radius))
                    {
                        return true;
                    }
                }
                // A face whose normal has a Z that is not ±1 within 1e-06 is not horizontal and
                // makes the solid irregular.
                var query = from face in lstAllFace.OfType<PlanarFace>()
                            where (!MathUtil.IsAlmostEqual(Math.Abs(MultiVersionFunctions.GetPlanceFaceNormal(face).Z), 1, 1e-06)) //只处理平面
                            select face;
                if (query.Any())
                {
                    return true;
                }
                // A rectangular top over a non-rectangular bottom is rejected, while a circular
                // top over a rectangular bottom passes.
                if (GeometryUtil.IsRect(lstTopFace[0] as PlanarFace))  // 下柱墩
                {
                    if (!GeometryUtil.IsRect(lstBottomFace[0] as PlanarFace))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the face queries is reported as irregular instead of being
                // passed to the caller.
                return true;
            }
            return false;
        }
        #endregion

        #region 获取图形数据
        /// <summary>
        ///     获取图形数据
        /// </summary>
        /// <param name="element"> 柱墩构件 </param>
        /// <param name="bDownColumnBase"> 是否下柱墩 </param>
        /// <returns> 实体尺寸 </returns>
        public static ColumnBaseInfo GetColumnBaseInfo(Element element, bool bDownColumnBase)
        {
            int width1 = 0, width2 = 0;
            // Height is the Z gap between the first triangulation vertex of each face, converted
            // from feet by 304.8 and rounded by Convert.ToInt32. It is taken before the swap, so
            // it does not depend on bDownColumnBase.
            int height = Convert.ToInt32((m_TopFace.Triangulate().Vertices.First().Z - m_BottomFace.Triangulate().Vertices.First().Z) * 304.8);
            // The swap changes the shared static fields, so a later GetColumnBaseType call sees
            // top and bottom exchanged.
            if (bDownColumnBase) //下柱墩截面颠倒
            {
                Autodesk.Revit.DB.Face tempFace = m_TopFace;
                m_TopFace = m_BottomFace;
                m_BottomFace = tempFace;
            }
            int height1 = 0, height2 = 0;
            // Section 1 comes from the bottom face and section 2 from the top face. For a
            // non-rectangle whose first loop starts with an Arc, the radius fills both width and
            // height, e.g. 1.5 ft gives 457; otherwise the values stay as the rect check left
            // them.
            if (!GeometryUtil.IsRect(m_BottomFace as Autodesk.Revit.DB.PlanarFace, ref width1, ref height1)) // 异形柱墩，宽高取半径
            {
                Arc arc = MultiVersionFunctions.GetLoopsList(m_BottomFace).First<CurveLoop>().First<Curve>() as Arc;
                if (arc != null)
                {
                    height1 = Convert.ToInt32(arc.Radius * 304.8);
                    width1 = height1;
                }
            }
            if (!GeometryUtil.IsRect(m_TopFace as Autodesk.Revit.DB.PlanarFace, ref width2, ref height2))
            {
                Arc arc = MultiVersionFunctions.GetLoopsList(m_TopFace).First<CurveLoop>().First<Curve>() as Arc;
                if (arc != null)
                {
                    height2 = Convert.ToInt32(arc.Radius * 304.8);
                    width2 = height2;
                }
            }
            ColumnBaseInfo ret = new ColumnBaseInfo();
            ret.SectionHeight1 = height1;
            ret.SectionHeight2 = height2;
            ret.SectionWidth1 = width1;
            ret.SectionWidth2 = width2;
            ret.Height = height;
            return ret;
        }
        #endregion

        #region 获取验证具体的柱墩类型
        /// <summary>
        ///     获取验证具体的柱墩类型
        /// </summary>
        /// <param name="element"> 墩柱墩构件 </param>
        /// <returns> 柱墩类型 </returns>
        public static int GetColumnBaseType(Element element)
        {
            int type = 0;
            // Areas equal within 1e-06 mean top and bottom have the same size. The element name
            // containing 下柱墩 then picks the lower kind over the upright one, and the top face
            // alone decides rectangle versus other.
            if (MathUtil.IsAlmostEqual(m_TopFace.Area, m_BottomFace.Area, 1e-06)) // 竖柱墩或者下柱墩
            {
                if (GeometryUtil.IsRect(m_TopFace as Autodesk.Revit.DB.PlanarFace)) // 矩形竖柱墩
                {
                    if (element.Name.Contains("下柱墩"))
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_JXXZD;
                    }
                    else
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_JXSZD;
                    }
                }
                else // 异形竖柱墩
                {
                    if (element.Name.Contains("下柱墩"))
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_YXXZD;
                    }
                    else
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_YXSZD;
                    }
                }
            }
            else // 竖柱墩或者下柱墩
            {
                // With different areas, a larger top picks the lower-pier kind. A rectangular top
                // over a non-rectangular bottom matches no branch and returns 0.
                if (GeometryUtil.IsRect(m_TopFace as Autodesk.Revit.DB.PlanarFace) && GeometryUtil.IsRect(m_BottomFace as Autodesk.Revit.DB.PlanarFace)) // 矩形
                {
                    if (m_TopFace.Area > m_BottomFace.Area)
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_LTXXZD;
                    }
                    else
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_LTXSZD;
                    }
                }
                else if (!GeometryUtil.IsRect(m_TopFace as Autodesk.Revit.DB.PlanarFace) && !GeometryUtil.IsRect(m_BottomFace as Autodesk.Revit.DB.PlanarFace)) // 圆形
                {
                    if (m_TopFace.Area > m_BottomFace.Area)
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_YTXXZD;
                    }
                    else
                    {
                        type = (int)ColumnBaseTypeEnum.ENUM_YTXSZD;
                    }
                }
                else if (!GeometryUtil.IsRect(m_TopFace as Autodesk.Revit.DB.PlanarFace) && GeometryUtil.IsRect(m_BottomFace as Autodesk.Revit.DB.PlanarFace)) //下方上圆
                {
                    type = (int)ColumnBaseTypeEnum.ENUM_XFSYXSZD;
                }
            }
            return type;
        }
        #endregion
    }
}
