namespace Revit2GFCControls
{
    /// <summary>
    /// 合并单元格的结构体
    /// </summary>
    public class MergerCellInf
    {
        /// <summary>
        /// 起始行
        /// </summary>
        public int nStartRow;
        /// <summary>
        /// 最终行
        /// </summary>
        public int nEndRow;
        /// <summary>
        /// 起始列
        /// </summary>
        public int nStartCell;
        /// <summary>
        /// 最终列
        /// </summary>
        public int nEndCell;
    }
}
