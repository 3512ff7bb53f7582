namespace Revit2GFCControls
{
    /// <summary>
    /// 选择状态
    /// </summary>
    internal enum CheckState
    {
        /// <summary>
        /// 未选择
        /// </summary>
        Unchecked = 0,
        /// <summary>
        /// 已选
        /// </summary>
        Checked = 1,
        /// <summary>
        /// 部分选择
        /// </summary>
        PartChecked = 2,
    }
}
