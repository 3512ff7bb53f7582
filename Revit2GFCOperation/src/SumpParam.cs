using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public class SumpParam
    {
        /// <summary>
        /// 底部所有边界的超挖值，自动使用
        /// </summary>
        public List<double> BottomWide { get; set; }


        /// <summary>
        /// 所有边界的外延值，自动使用,比BottomWide多aa最后一个值
        /// </summary>
        public List<double> Outside { get; set; }

        /// <summary>
        /// 板高度
        /// </summary>
        public double SlabTopElev { get; set; }

        /// <summary>
        /// 底板厚度
        /// </summary>
        public double BottomSlabThick{ get; set; }

        /// <summary>
        /// 坑底边界,顶面的边界
        /// </summary>
        public CurveArray SumpSection { get; set; }
        /// <summary>
        /// 插入点，一般是最高处，要比加上 SlabTopElev 高一些
        /// </summary>
        public XYZ InsertPt { get; set; }
    }
}
