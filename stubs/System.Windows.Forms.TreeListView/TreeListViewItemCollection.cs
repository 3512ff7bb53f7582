// Stand-in for System.Windows.Forms.TreeListViewItemCollection (TreeListView control library): the
// top-level rows of a TreeListView or the child rows of a TreeListViewItem, kept in the order of
// the control's comparer.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Forms
{
    public class TreeListViewItemCollection : IEnumerable<TreeListViewItem>
    {
        private readonly List<TreeListViewItem> list = new List<TreeListViewItem>();
        private readonly TreeListView view;
        private readonly TreeListViewItem parent;

        internal TreeListViewItemCollection(TreeListView view)
        {
            this.view = view;
        }

        internal TreeListViewItemCollection(TreeListViewItem parent)
        {
            this.parent = parent;
        }

        public int Count => list.Count;

        internal TreeListViewItem this[int index] => list[index];

        /// <summary>Adds a row where the control's comparer puts it and returns its position.</summary>
        public int Add(TreeListViewItem item)
        {
            if (item.Parent != null || item.Root != null)
                throw new ArgumentException("The item is already in a tree; remove it from there first.", nameof(item));
            TreeListView owner = Owner;
            TreeListViewItemCollectionComparer comparer = owner?.Comparer;
            if (comparer != null)
                foreach (TreeListViewItem row in item.Subtree())
                    row.Items.Sort(comparer);

            int index = SortedIndex(list, item, comparer);
            list.Insert(index, item);
            item.Parent = parent;
            item.Root = parent == null ? view : null;

            if (owner != null && (parent == null || (parent.IsShown && parent.IsExpanded)))
                owner.ShowRows(item);
            return index;
        }

        /// <summary>Removes every row (and the rows under them) from the collection.</summary>
        public void Clear()
        {
            TreeListView owner = Owner;
            if (view != null)
                view.ClearRows();
            foreach (TreeListViewItem item in list)
            {
                if (item.IsShown)
                    owner.HideRows(item, true);
                item.Parent = null;
                item.Root = null;
            }
            list.Clear();
        }

        public IEnumerator<TreeListViewItem> GetEnumerator() => list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();

        private TreeListView Owner => parent != null ? parent.TreeListView : view;

        /// <summary>Puts the rows in the comparer's order (a stable sort: equal rows keep their order).</summary>
        internal void Sort(TreeListViewItemCollectionComparer comparer)
        {
            if (comparer.SortOrder == SortOrder.None || list.Count < 2)
                return;
            var sorted = new List<TreeListViewItem>(list.Count);
            foreach (TreeListViewItem item in list)
                sorted.Insert(SortedIndex(sorted, item, comparer), item);
            list.Clear();
            list.AddRange(sorted);
        }

        /// <summary>Where the item goes among the sorted rows: after every row that is not greater.</summary>
        private static int SortedIndex(List<TreeListViewItem> rows, TreeListViewItem item, TreeListViewItemCollectionComparer comparer)
        {
            int index = rows.Count;
            if (comparer != null && comparer.SortOrder != SortOrder.None)
                while (index > 0 && comparer.Compare(rows[index - 1], item) > 0)
                    index--;
            return index;
        }

        /// <summary>Orders rows by the text of one column, ascending or descending; None keeps the order of adding.</summary>
        public class TreeListViewItemCollectionComparer : IComparer
        {
            public SortOrder SortOrder { get; set; } = SortOrder.None;

            public int Column { get; set; }

            public int Compare(object x, object y)
            {
                if (SortOrder == SortOrder.None)
                    return 0;
                int result = string.Compare(CellText((TreeListViewItem)x), CellText((TreeListViewItem)y), StringComparison.CurrentCulture);
                return SortOrder == SortOrder.Descending ? -result : result;
            }

            private string CellText(TreeListViewItem item) =>
                Column < item.SubItems.Count ? item.SubItems[Column].Text : string.Empty;
        }
    }
}
