/*
 * Check box states, including a parent shown checked when several children are.
 */
namespace Revit2GFCControls.ModelCheckReport.Models
{
    public enum CheckBoxState
    {
        eSelected, //复选框选中
        eUnSelected,//复选框未选中
        eMultiSelected//多个子复选框选中，父复选框显示为选中
    }
}
