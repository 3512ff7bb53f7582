/*
 * Geometry checks for slabs built on extension methods. IsSlabAbnormitySolid flags sloped slabs
 * whose top has become a cylindrical or conical face and otherwise defers to an equal-thickness
 * test. GetSolidMinElev finds the lowest point on an element's solid edges.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;
using System.Linq;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class NORMERIXSolidUtils
    {
        /// <summary>
        /// 异形楼板
        /// 1、有带弧面的边界不为异形(Creo中发现一种带弧孔洞的情况，或者一条边有多个交点的情况等等，就无法将楼板拆分。)
        /// 带有弧面的边界按照带孔洞的常规楼板导出
        /// 改为统一判断楼板厚度是否相等
        /// </summary>
        public static bool IsSlabAbnormitySolid(Element element, bool bSlope=true)
        {
            // The roof slope is read first and the floor structural parameter only when no slope
            // exists; a magnitude above 0.0001 counts as sloped, and face kinds are matched by
            // runtime type name.
            var param = element.get_Parameter(BuiltInParameter.ROOF_SLOPE) ?? element.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
            if (param != null && Math.Abs(param.AsDouble()) > 0.0001)//表示楼板有倾斜
            {
                if (element.GetTopFaces().Any(face => face.GetType().Name == "CylindricalFace" || face.GetType().Name == "ConicalFace"))//变为旋转体了
                {
                    return true;
                }
            }
            // Past the slope check, a slab is abnormal exactly when IsEqualThick reports false.
            return !element.IsEqualThick();
        }

        /// <summary>
        /// 获取Solid元素的最低标高
        /// </summary>
        public static double GetSolidMinElev(Element element)
        {
            // Returns double.MinValue for a null element or when no solid edge yields a point.
            // Otherwise it returns the smallest Z among tessellated edge points, with non-visible
            // geometry included; points at Z 3, -0.5 and 1 sort to give -0.5.
            double elev = double.MinValue;
            if (element == null)
                return elev;
            Options opt = new Options();//获取几何体的选项对象
            opt.DetailLevel = ViewDetailLevel.Fine;//细节等级
            opt.IncludeNonVisibleObjects = true;//包含不可见的对象
            GeometryElement geoElement = element.get_Geometry(opt);//获取几何体
            List<double> elevs = new List<double>();
            foreach (GeometryObject item in geoElement)
            {
                if (item != null)
                {
                    if (item is Solid)//实体
                    {
                        Solid solid = item as Solid;
                        foreach (Edge edge in solid.Edges)
                        {
                            Curve curve = edge.AsCurve();
                            IList<XYZ> points = curve.Tessellate();//获取曲线的点部分
                            foreach (var p in points)
                            {
                                elevs.Add(p.Z);
                            }
                        }
                    }
                }
            }
            elevs.Sort();
            if (elevs.Count > 0)
            {
                elev = elevs.First();
            }

            return elev;
        }
    }
}
