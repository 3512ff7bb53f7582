namespace Revit2GFCControls.DocumentChanged
{
    /// <summary>
    /// The factory maps every value except Other to a response.
    /// </summary>
    public enum DocumentChangedType
    {
        /// <summary>
        /// 增加
        /// </summary>
        Add,
        /// <summary>
        /// 删除
        /// </summary>
        Delete,
        /// <summary>
        /// 名称改变
        /// </summary>
        NameChanged,
        /// <summary>
        /// 属性改变（属性值，如宽高变化）
        /// </summary>
        PropertyChanged,
        /// <summary>
        /// 撤销
        /// </summary>
        Undo,
        /// <summary>
        /// 变换类型
        /// </summary>
        Other
    }
}
