using Autodesk.Revit.DB;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    /// <summary>
    ///     柱墩（竖柱墩和下柱墩）
    /// </summary>
    public class ColumnBaseInfo
    {
        #region 数据成员
        /// <summary>
        ///     截面宽度1
        /// </summary>
        public int SectionWidth1 { set; get; }
        /// <summary>
        ///     截面宽度2
        /// </summary>
        public int SectionWidth2 { set; get; }
        /// <summary>
        ///     截面高度1
        /// </summary>
        public int SectionHeight1 { set; get; }
        /// <summary>
        ///     截面高度2
        /// </summary>
        public int SectionHeight2 { set; get; }
        /// <summary>
        ///     高度
        /// </summary>
        public int Height { set; get; }
        #endregion
    }
}
