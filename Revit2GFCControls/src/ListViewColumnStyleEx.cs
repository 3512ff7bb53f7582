namespace Revit2GFCControls
{
    /// <summary>
    /// Sets how a list view column can be edited.
    /// </summary>
    public enum ListViewColumnStyleEx
    {
        /// <summary>
        /// 只读
        /// </summary>
        ReadOnly,
        /// <summary>
        /// 编辑框
        /// </summary>
        EditBox,
        /// <summary>
        /// 下拉框
        /// </summary>
        ComboBox
    }
}
