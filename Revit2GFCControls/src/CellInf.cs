/*
 * CellInf : 表格定位结构
 * 用于chartCell事件中,表格位置定位 
 */

namespace Revit2GFCControls
{
    /// <summary>
    /// 定位结构
    /// </summary>
    public struct CellInf
    {
        /// <summary>
        /// Row and column position of a table cell.
        /// </summary>
        public int nRow;
        public int nCell;
    }
}
