/*
 * A tree-list row with helpers that scan the neighbouring rows of its view by tree level, plus a
 * property that tells whether the row sits in a view at all.
 */
namespace Revit2GFCControls
{
    /// <summary>
    /// 自定义的ListItem
    /// </summary>
    public class MyListItem : System.Windows.Forms.TreeListViewItem
    {
        public MyListItem(string text1, int idx) : base(text1, idx) { }
        /// <summary>
        /// 指定层级下是否有构件
        /// </summary>
        /// <param name="level">指定层级</param>
        public bool HasLevelAfterItem(int level)
        {
            // A row outside any view has no neighbours, so the answer is false.
            if (base.TreeListView == null) return false;

            // Must be called on the view's UI thread.
            System.Diagnostics.Debug.Assert(!base.TreeListView.InvokeRequired);
            int level1 = base.Level;
            int num;
            System.Windows.Forms.ListView view = base.TreeListView;
            // Scan forward: return true at the first row at the given level, and false at the
            // first shallower row. Example: with levels 0, 1, 2, 1 and this row at index 1, asking
            // for level 1 skips index 2 (level 2), and index 3 gives true.
            for (int i = base.Index + 1; i < view.Items.Count; i++)
            {
                num = ((System.Windows.Forms.TreeListViewItem)view.Items[i]).Level;
                if (num == level) return true;
                if (num < level) return false;
            }
            return false;
        }

        /// <summary>
        /// 此方法就返回这个item在指定层级下是否有构件
        /// </summary>
        /// <param name="level">指定层级</param>
        public bool HasLevelBeforeItem(int level)
        {
            if (base.TreeListView == null)
            {
                return false;
            }
            System.Diagnostics.Debug.Assert(!base.TreeListView.InvokeRequired);
            int level1 = base.Level;
            int num;
            System.Windows.Forms.ListView view = base.TreeListView;
            // Scan backward: return true at the first earlier row whose level is not greater than
            // the given one, and false when no such row precedes this one.
            for (int i = base.Index - 1; i > -1; i--)
            {
                num = ((System.Windows.Forms.TreeListViewItem)view.Items[i]).Level;
                if (num <= level) return true;
            }
            return false;
        }

        public bool IsInATreeListView
        {
            get
            {
                return base.TreeListView != null;
            }
        }
    }
}
