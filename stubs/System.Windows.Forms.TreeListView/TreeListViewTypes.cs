// Stand-in for the small types of the TreeListView control library (assembly
// System.Windows.Forms.TreeListView): check box kinds, bounds portions, event arguments and
// event handlers.
using System.ComponentModel;

namespace System.Windows.Forms
{
    /// <summary>
    /// None: no check boxes. Recursive: checking a row checks or clears its whole subtree, and a
    /// row is checked when all its children are. Manual: each row's box stands alone.
    /// </summary>
    public enum CheckBoxesTypes
    {
        None,
        Recursive,
        Manual,
    }

    public enum TreeListViewItemBoundsPortion
    {
        /// <summary>The whole row.</summary>
        Entire,
        /// <summary>The item's image, after the indentation, the plus/minus sign and the check box.</summary>
        Icon,
        /// <summary>The square of the plus/minus sign, after the indentation.</summary>
        PlusMinus,
    }

    /// <summary>Raised before a row expands or collapses; Cancel keeps it as it is.</summary>
    public class TreeListViewCancelEventArgs : CancelEventArgs
    {
        public TreeListViewCancelEventArgs(TreeListViewItem item)
        {
            Item = item;
        }

        public TreeListViewItem Item { get; }
    }

    public delegate void TreeListViewCancelEventHandler(object sender, TreeListViewCancelEventArgs e);

    public delegate void TreeListViewLButtonClickEventHandler(object sender, MouseEventArgs e);

    public delegate void TreeListViewBeginDragEventHandler(object sender);

    public delegate void TreeListViewBeginScrollEventHandler(object sender);
}
