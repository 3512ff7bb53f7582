// Stand-in for System.Windows.Forms.TreeListViewItem (TreeListView control library): a row of a
// TreeListView that holds child rows. It is a ListViewItem: while it is shown (its parents are all
// expanded), it is in the underlying ListView's Items, in tree order.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    public class TreeListViewItem : ListViewItem
    {
        private bool expanded;
        private bool isChecked;

        public TreeListViewItem()
        {
            Items = new TreeListViewItemCollection(this);
        }

        public TreeListViewItem(string text, int imageIndex) : base(text, imageIndex)
        {
            Items = new TreeListViewItemCollection(this);
        }

        /// <summary>The child rows.</summary>
        public TreeListViewItemCollection Items { get; }

        public TreeListViewItem Parent { get; internal set; }

        /// <summary>The control the row's tree belongs to, or null while it is in none.</summary>
        public TreeListView TreeListView => Parent != null ? Parent.TreeListView : Root;

        /// <summary>0 for a top-level row, 1 for its children, and so on.</summary>
        public int Level => Parent == null ? 0 : Parent.Level + 1;

        /// <summary>The number of rows under this one, at every depth.</summary>
        public int ChildrenCount
        {
            get
            {
                int count = 0;
                foreach (TreeListViewItem child in Items)
                    count += 1 + child.ChildrenCount;
                return count;
            }
        }

        /// <summary>
        /// Whether the row is expanded. Every row keeps the flag, a row without children too; in a
        /// TreeListView a change raises BeforeExpand or BeforeCollapse, which may cancel it.
        /// </summary>
        public bool IsExpanded
        {
            get => expanded;
            set
            {
                if (value == expanded)
                    return;
                if (TreeListView == null)
                    expanded = value;
                else
                    TreeListView.ChangeExpanded(this, value);
            }
        }

        /// <summary>The row's check mark; in a Recursive TreeListView it spreads to the subtree and parents.</summary>
        public new bool Checked
        {
            get => isChecked;
            set
            {
                TreeListView view = TreeListView;
                if (view != null && view.CheckBoxes == CheckBoxesTypes.Recursive)
                    view.CheckRecursive(this, value);
                else
                    isChecked = value;
                view?.Invalidate();
            }
        }

        public Rectangle GetBounds(TreeListViewItemBoundsPortion portion)
        {
            Rectangle row = Bounds;
            Size sign = SystemInformation.SmallIconSize;
            Rectangle plusMinus = new Rectangle(row.X + Level * sign.Width, row.Y, sign.Width, sign.Height);
            if (portion == TreeListViewItemBoundsPortion.PlusMinus)
                return plusMinus;
            if (portion == TreeListViewItemBoundsPortion.Icon)
            {
                TreeListView view = TreeListView;
                int x = plusMinus.Right + (view != null && view.CheckBoxes != CheckBoxesTypes.None ? TreeListView.CheckBoxSlot : 0);
                Size image = view?.SmallImageList?.ImageSize ?? Size.Empty;
                return new Rectangle(x, row.Y, image.Width, Math.Min(image.Height, row.Height));
            }
            return row;
        }

        /// <summary>The top-level control of a top-level row.</summary>
        internal TreeListView Root { get; set; }

        internal bool ExpandedFlag
        {
            get => expanded;
            set => expanded = value;
        }

        internal bool CheckedFlag
        {
            set => isChecked = value;
        }

        /// <summary>Whether the row is in its control's ListView now.</summary>
        internal bool IsShown => ListView != null;

        /// <summary>The check box square, between the plus/minus sign and the icon.</summary>
        internal Rectangle CheckBoxBounds
        {
            get
            {
                Rectangle plusMinus = GetBounds(TreeListViewItemBoundsPortion.PlusMinus);
                return new Rectangle(plusMinus.Right, plusMinus.Y, plusMinus.Width, plusMinus.Height);
            }
        }

        /// <summary>This row and, while it is expanded, the rows shown under it, in tree order.</summary>
        internal void AddShownRows(List<ListViewItem> rows)
        {
            rows.Add(this);
            if (!expanded)
                return;
            foreach (TreeListViewItem child in Items)
                child.AddShownRows(rows);
        }

        /// <summary>The last row of the shown part of this subtree.</summary>
        internal TreeListViewItem LastShownRow()
        {
            TreeListViewItem last = this;
            while (last.expanded && last.Items.Count > 0)
                last = last.Items[last.Items.Count - 1];
            return last;
        }

        internal IEnumerable<TreeListViewItem> Subtree()
        {
            yield return this;
            foreach (TreeListViewItem child in Items)
                foreach (TreeListViewItem item in child.Subtree())
                    yield return item;
        }
    }
}
