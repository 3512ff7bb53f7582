// Stand-in for System.Windows.Forms.TreeListView (TreeListView control library, assembly
// System.Windows.Forms.TreeListView): a ListView in Details view that shows a tree of
// TreeListViewItem rows, indented by level, with plus/minus signs to expand and collapse, optional
// check boxes and sorted children. The underlying ListView's Items hold the rows that are shown,
// in tree order; Items here holds the top-level rows. The control draws its rows itself; a caller
// that sets OwnerDraw draws them through the DrawItem/DrawSubItem events instead, using
// GetBounds. The assembly embeds the resource plusMinusImageList.ImageStream (blank placeholder
// images) under this type's name, which callers load for their own drawing.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace System.Windows.Forms
{
    public class TreeListView : ListView
    {
        /// <summary>The room for a check box before the icon: the box and a 4 pixel gap.</summary>
        internal const int CheckBoxSlot = 20;

        private const int WM_HSCROLL = 0x114, WM_VSCROLL = 0x115;
        private const int SB_THUMBTRACK = 5, SB_ENDSCROLL = 8;

        private readonly TreeListViewItemCollection items;
        private TreeListViewItemCollection.TreeListViewItemCollectionComparer comparer =
            new TreeListViewItemCollection.TreeListViewItemCollectionComparer();
        private CheckBoxesTypes checkBoxes = CheckBoxesTypes.None;
        private bool ownerDraw;
        private bool rowsSuspended;
        private bool scrolling;
        private readonly ScrollBar horizontalBar, verticalBar;

        public TreeListView()
        {
            items = new TreeListViewItemCollection(this);
            View = View.Details;
            base.OwnerDraw = true;

            // Mono draws the scroll bars as its own child controls and sends no scroll message,
            // so the bars are found there and listened to.
            horizontalBar = MonoScrollBar("h_scroll");
            verticalBar = MonoScrollBar("v_scroll");
            foreach (ScrollBar bar in new[] { horizontalBar, verticalBar }.Where(b => b != null))
                bar.Scroll += (sender, e) => OnScrollBar(e.Type);
        }

        public event TreeListViewCancelEventHandler BeforeExpand;

        public event TreeListViewCancelEventHandler BeforeCollapse;

        /// <summary>A left button press in the list, after the control has handled it.</summary>
        public event TreeListViewLButtonClickEventHandler LButtonClick;

        /// <summary>The user starts dragging a scroll box.</summary>
        public event TreeListViewBeginDragEventHandler BeginDrag;

        /// <summary>The user starts scrolling the list (scroll bar or mouse wheel).</summary>
        public event TreeListViewBeginScrollEventHandler BeginScroll;

        /// <summary>The top-level rows.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new TreeListViewItemCollection Items => items;

        public new CheckBoxesTypes CheckBoxes
        {
            get => checkBoxes;
            set
            {
                checkBoxes = value;
                Invalidate();
            }
        }

        /// <summary>The order of the rows under each parent; setting it sorts the tree again.</summary>
        public TreeListViewItemCollection.TreeListViewItemCollectionComparer Comparer
        {
            get => comparer;
            set
            {
                comparer = value ?? new TreeListViewItemCollection.TreeListViewItemCollectionComparer();
                items.Sort(comparer);
                foreach (TreeListViewItem item in AllItems())
                    item.Items.Sort(comparer);
                RebuildRows();
            }
        }

        /// <summary>Whether the caller draws the rows (DrawItem, DrawSubItem, DrawColumnHeader).</summary>
        public new bool OwnerDraw
        {
            get => ownerDraw;
            set
            {
                ownerDraw = value;
                Invalidate();
            }
        }

        /// <summary>The checked rows of the whole tree, shown or not, in tree order.</summary>
        public new TreeListViewItem[] CheckedItems => AllItems().Where(i => i.Checked).ToArray();

        /// <summary>Checks or clears every row of the tree.</summary>
        public void setCheckStatus(bool check)
        {
            foreach (TreeListViewItem item in AllItems())
                item.CheckedFlag = check;
            Invalidate();
        }

        public void ExpandAll() => SetAllExpanded(true);

        public void CollapseAll() => SetAllExpanded(false);

        /// <summary>The shown row at the point (client coordinates), anywhere across its width.</summary>
        public TreeListViewItem GetItemAt(Point point)
        {
            if (base.Items.Count == 0)
                return null;
            for (int i = TopItem?.Index ?? 0; i < base.Items.Count; i++)
            {
                Rectangle row = base.Items[i].Bounds;
                if (point.Y < row.Top)
                    break;
                if (point.Y < row.Bottom)
                    return (TreeListViewItem)base.Items[i];
            }
            return null;
        }

        /// <summary>Scrolls the list by dx, dy pixels (as far as it can go).</summary>
        public void Scroll(int dx, int dy)
        {
            if (verticalBar != null)
            {
                Nudge(horizontalBar, dx);
                Nudge(verticalBar, dy);
                return;
            }

            // Without Mono's bars, scroll whole rows: at least one for any dy.
            if (dy == 0 || base.Items.Count == 0 || TopItem == null)
                return;
            int rowHeight = Math.Max(1, base.Items[0].Bounds.Height);
            int rows = Math.Sign(dy) * ((Math.Abs(dy) + rowHeight - 1) / rowHeight);
            TopItem = base.Items[Math.Max(0, Math.Min(base.Items.Count - 1, TopItem.Index + rows))];
        }

        internal IEnumerable<TreeListViewItem> AllItems() => items.SelectMany(i => i.Subtree());

        /// <summary>Expands or collapses a row of this tree, unless a Before... handler cancels it.</summary>
        internal void ChangeExpanded(TreeListViewItem item, bool expand)
        {
            var args = new TreeListViewCancelEventArgs(item);
            (expand ? BeforeExpand : BeforeCollapse)?.Invoke(this, args);
            if (args.Cancel)
                return;
            item.ExpandedFlag = expand;
            if (!rowsSuspended && item.IsShown)
            {
                HideRows(item, false);
                if (expand)
                    InsertRows(item.Index + 1, item.Items.SelectMany(ShownRows));
            }
            Invalidate();
        }

        /// <summary>Checks or clears a row and its subtree; each parent is then checked when all its children are.</summary>
        internal void CheckRecursive(TreeListViewItem item, bool check)
        {
            foreach (TreeListViewItem row in item.Subtree())
                row.CheckedFlag = check;
            for (TreeListViewItem parent = item.Parent; parent != null; parent = parent.Parent)
                parent.CheckedFlag = parent.Items.All(c => c.Checked);
        }

        /// <summary>Shows a row that was added where it can be seen, with the rows under it.</summary>
        internal void ShowRows(TreeListViewItem item)
        {
            if (rowsSuspended)
                return;
            TreeListViewItemCollection siblings = item.Parent?.Items ?? items;
            int position = siblings.Count - 1;
            while (siblings[position] != item)
                position--;
            int index = position > 0 ? siblings[position - 1].LastShownRow().Index + 1
                : item.Parent == null ? 0 : item.Parent.Index + 1;
            InsertRows(index, ShownRows(item));
        }

        /// <summary>Takes out the shown rows under a row, and the row itself if asked.</summary>
        internal void HideRows(TreeListViewItem item, bool itself)
        {
            int first = item.Index;
            int last = first;
            while (last + 1 < base.Items.Count && ((TreeListViewItem)base.Items[last + 1]).Level > item.Level)
                last++;
            BeginUpdate();
            for (int i = last; i > first; i--)
                base.Items.RemoveAt(i);
            if (itself)
                base.Items.RemoveAt(first);
            EndUpdate();
        }

        internal void ClearRows() => base.Items.Clear();

        private static IEnumerable<ListViewItem> ShownRows(TreeListViewItem item)
        {
            var rows = new List<ListViewItem>();
            item.AddShownRows(rows);
            return rows;
        }

        /// <summary>
        /// Puts rows into the list. A row gets an empty cell for each column it lacks, so every
        /// cell of a shown row can be read and written.
        /// </summary>
        private void InsertRows(int index, IEnumerable<ListViewItem> rows)
        {
            BeginUpdate();
            foreach (ListViewItem row in rows)
            {
                while (row.SubItems.Count < Columns.Count)
                    row.SubItems.Add(string.Empty);
                base.Items.Insert(index++, row);
            }
            EndUpdate();
        }

        private void SetAllExpanded(bool expand)
        {
            rowsSuspended = true;
            try
            {
                foreach (TreeListViewItem item in AllItems().ToList())
                    item.IsExpanded = expand;
            }
            finally
            {
                rowsSuspended = false;
            }
            RebuildRows();
        }

        /// <summary>Fills the list again from the tree, keeping the selection.</summary>
        private void RebuildRows()
        {
            List<ListViewItem> selected = SelectedItems.Cast<ListViewItem>().ToList();
            BeginUpdate();
            base.Items.Clear();
            InsertRows(0, items.SelectMany(ShownRows));
            foreach (ListViewItem row in selected.Where(r => r.ListView == this))
                row.Selected = true;
            EndUpdate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            TreeListViewItem item = GetItemAt(e.Location);
            if (item != null && item.Items.Count > 0 && item.GetBounds(TreeListViewItemBoundsPortion.PlusMinus).Contains(e.Location))
                item.IsExpanded = !item.IsExpanded;
            else if (item != null && checkBoxes != CheckBoxesTypes.None && item.CheckBoxBounds.Contains(e.Location))
                item.Checked = !item.Checked;
            LButtonClick?.Invoke(this, e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            BeginScroll?.Invoke(this);
            base.OnMouseWheel(e);
        }

        protected override void WndProc(ref Message m)
        {
            // Where the list has native scroll bars, they report through these messages.
            if (verticalBar == null && (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL))
                OnScrollBar((ScrollEventType)(m.WParam.ToInt64() & 0xFFFF));
            base.WndProc(ref m);
        }

        /// <summary>The first scroll bar event of a gesture begins a scroll (and a drag if the box is dragged).</summary>
        private void OnScrollBar(ScrollEventType type)
        {
            if (type == (ScrollEventType)SB_ENDSCROLL)
            {
                scrolling = false;
                return;
            }
            if (scrolling)
                return;
            scrolling = true;
            if (type == (ScrollEventType)SB_THUMBTRACK)
                BeginDrag?.Invoke(this);
            BeginScroll?.Invoke(this);
        }

        private ScrollBar MonoScrollBar(string field) =>
            typeof(ListView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this) as ScrollBar;

        private static void Nudge(ScrollBar bar, int delta)
        {
            if (bar == null || delta == 0)
                return;
            int last = Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1);
            bar.Value = Math.Max(bar.Minimum, Math.Min(last, bar.Value + delta));
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            if (ownerDraw)
                base.OnDrawColumnHeader(e);
            else
                e.DrawDefault = true;
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // The control draws its rows cell by cell in OnDrawSubItem.
            if (ownerDraw)
                base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            if (ownerDraw)
            {
                base.OnDrawSubItem(e);
                return;
            }

            var item = (TreeListViewItem)e.Item;
            Graphics g = e.Graphics;
            Rectangle cell = e.Bounds;
            bool selected = item.Selected && (ContainsFocus || !HideSelection);
            bool itemStyle = e.ColumnIndex == 0 || item.UseItemStyleForSubItems;
            Color back = selected ? SystemColors.Highlight : itemStyle ? item.BackColor : e.SubItem.BackColor;
            Color fore = selected ? SystemColors.HighlightText : itemStyle ? item.ForeColor : e.SubItem.ForeColor;
            Font font = itemStyle ? item.Font : e.SubItem.Font;

            g.SetClip(cell);
            using (var brush = new SolidBrush(back))
                g.FillRectangle(brush, cell);
            Rectangle text = cell;
            if (e.ColumnIndex == 0)
            {
                text.X = DrawTreePart(g, item, cell);
                text.Width = cell.Right - text.X;
            }
            TextRenderer.DrawText(g, e.SubItem.Text, font, text, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            g.ResetClip();
        }

        /// <summary>Draws the plus/minus sign, check box and icon of a row; returns where its text starts.</summary>
        private int DrawTreePart(Graphics g, TreeListViewItem item, Rectangle cell)
        {
            int middle = cell.Y + cell.Height / 2;
            Rectangle plusMinus = item.GetBounds(TreeListViewItemBoundsPortion.PlusMinus);
            if (item.Items.Count > 0)
            {
                var box = new Rectangle(plusMinus.X + (plusMinus.Width - 9) / 2, middle - 4, 8, 8);
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.GrayText, box);
                g.DrawLine(SystemPens.WindowText, box.X + 2, middle, box.Right - 2, middle);
                if (!item.IsExpanded)
                    g.DrawLine(SystemPens.WindowText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
            }

            if (checkBoxes != CheckBoxesTypes.None)
            {
                Rectangle slot = item.CheckBoxBounds;
                ControlPaint.DrawCheckBox(g, new Rectangle(slot.X + 1, middle - 7, 14, 14),
                    ButtonState.Flat | (item.Checked ? ButtonState.Checked : ButtonState.Normal));
            }

            Rectangle icon = item.GetBounds(TreeListViewItemBoundsPortion.Icon);
            if (SmallImageList != null && item.ImageIndex >= 0 && item.ImageIndex < SmallImageList.Images.Count)
                g.DrawImage(SmallImageList.Images[item.ImageIndex], icon.X, middle - icon.Height / 2, icon.Width, icon.Height);
            return icon.Right + 2;
        }
    }
}
