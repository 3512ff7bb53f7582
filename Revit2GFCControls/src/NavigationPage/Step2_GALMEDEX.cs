using System.Windows.Forms;

namespace Revit2GFCControls.NavigationPage
{
    /// <summary>
    /// The element page whose rows the rules window ElementTransRule refreshes: Step0_SYBENEX's
    /// type tree (rows: name with its system, cost-model category, cost-model type, Revit
    /// material) and its row data (GetRowData, IsProfessionEnable). The page has one tree
    /// listing every type, so it is the current, the full and the unmapped tree at once, and the
    /// page index stays 0, the page on which rules are applied.
    /// </summary>
    public class Step2_GALMEDEX : Step0_SYBENEX
    {
        public int pageIndex = 0;

        public TreeListView curTreeListView = null;

        public TreeListView treeListViewAll = null;

        public TreeListView treeListViewUnMapped = null;

        public Step2_GALMEDEX()
        {
            curTreeListView = (TreeListView)this.Controls.Find("treeListViewGLDType", true)[0];
            treeListViewAll = curTreeListView;
            treeListViewUnMapped = curTreeListView;
        }
    }
}
