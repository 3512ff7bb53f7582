/*
 * Turns a WinForms ListView into an in-place grid editor. Each column header carries a style, and
 * a double-click on a cell opens either one shared text box or a per-column drop-down over that
 * cell. The mouse-down handler records the row under the cursor and the x position. The
 * double-click handler uses those to pick the column. The key, focus and selection handlers then
 * write the edited text into that row's subitem and hide the editor. A right-click menu checks or
 * unchecks every row, and drop-down columns must get their list from BoundListToColumn before a
 * double-click reaches them.
 */
namespace Revit2GFCControls
{
    /// <summary>
    /// Column header that stores how ListViewEx edits the cells in its column; the parameterless
    /// constructor makes the column read-only. ListViewEx casts each header it inspects to this
    /// type, so its columns must be created as ColumnHeaderEx.
    /// </summary>
    public class ColumnHeaderEx : System.Windows.Forms.ColumnHeader
    {
        private ListViewColumnStyleEx cs;

        public ColumnHeaderEx() : base()
        {
            cs = ListViewColumnStyleEx.ReadOnly;
        }

        public ColumnHeaderEx(ListViewColumnStyleEx _cs)
        {
            cs = _cs;
        }

        // Property
        public ListViewColumnStyleEx ColumnStyle
        {
            get { return cs; }
            set { cs = value; }
        }
    }

    public class ListViewEx : System.Windows.Forms.ListView
    {
        /// <summary>
        /// Row under the last mouse-down, or null when the press missed every row; every edit
        /// handler writes into this row.
        /// </summary>
        private System.Windows.Forms.ListViewItem m_currentLVItem = null;
        /// <summary>
        /// Subitem text saved when editing starts, put back into the text box when Escape is
        /// pressed.
        /// </summary>
        private string m_strSubItemText;
        /// <summary>
        /// One text box shared by every EditBox-style column, moved and resized over whichever cell
        /// is being edited.
        /// </summary>
        private System.Windows.Forms.TextBox editBox;
        private System.Drawing.Font m_fontComboBox;
        private System.Drawing.Font m_fontEdit;
        private System.Drawing.Color m_bgcolorComboBox;
        private System.Drawing.Color m_bgcolorEdit;

        /// <summary>
        /// Client x of the last mouse-down, used by the double-click handler to find the column.
        /// </summary>
        private int m_nX = 0;
        private int m_nY = 0;
        /// <summary>
        /// Index of the column, and so of the subitem, being edited; it keeps its previous value
        /// when a double-click falls on no column.
        /// </summary>
        private int m_nSubItemSelected = 0; // 哪个字目被选中
        /// <summary>
        /// One drop-down per column index, filled by BoundListToColumn; there are 20 slots, so only
        /// column indexes 0 to 19 can have a list.
        /// </summary>
        private System.Windows.Forms.ComboBox[] m_arrComboBoxes = new System.Windows.Forms.ComboBox[20];
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip();

        //构造
        public ListViewEx()
        {
            // The text box is created before EditFont and EditBgColor are assigned, because their
            // setters write straight into it.
            editBox = new System.Windows.Forms.TextBox();
            ComboBoxFont = Font;
            EditFont = Font;
            EditBgColor = System.Drawing.Color.LightBlue;
            m_bgcolorComboBox = System.Drawing.Color.LightBlue;
            MouseDown += new System.Windows.Forms.MouseEventHandler(EventHandler_MouseDown);
            DoubleClick += new System.EventHandler(EventHandler_DoubleClick);
            GridLines = true;
            // 开始初始化编辑框
            editBox.Size = new System.Drawing.Size(0, 0);
            editBox.Location = new System.Drawing.Point(0, 0);
            // Hosting the text box as a child of the list lets it be drawn over a cell; it stays
            // hidden until a double-click.
            this.Controls.AddRange(new System.Windows.Forms.Control[] { editBox });
            editBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(EditOver);
            editBox.LostFocus += new System.EventHandler(FocusOver);
            editBox.AutoSize = true;
            editBox.Font = EditFont;
            editBox.BackColor = EditBgColor;
            editBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            editBox.Hide();
            editBox.Text = "";
            // The list owns this menu, which gets two entries that check or uncheck every row.
            this.ContextMenuStrip = contextMenuStrip1;
            contextMenuStrip1.Items.Clear();
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem;
            toolStripMenuItem = AddContextMenu("全选", contextMenuStrip1.Items, new System.EventHandler(menu_AllSelect));
            toolStripMenuItem = AddContextMenu("全消", contextMenuStrip1.Items, new System.EventHandler(menu_AllUnselect));
        }

        #region 公共方法

        // Properties 
        /// <summary>
        /// 下拉框的字体
        /// </summary>
        public System.Drawing.Font ComboBoxFont
        {
            get { return m_fontComboBox; }
            // Read only when BoundListToColumn creates a drop-down, so drop-downs bound earlier
            // keep their old font.
            set { m_fontComboBox = value; }
        }

        /// <summary>
        /// 框的颜色
        /// </summary>
        public System.Drawing.Color ComboBoxBgColor
        {
            get { return m_bgcolorComboBox; }
            set
            {
                m_bgcolorComboBox = value;
                // Unlike the font, the color is pushed at once to every drop-down already bound.
                for (int i = 0; i < m_arrComboBoxes.Length; i++)
                {
                    if (m_arrComboBoxes[i] != null)
                        m_arrComboBoxes[i].BackColor = m_bgcolorComboBox;
                }
            }
        }

        public System.Drawing.Font EditFont
        {
            get { return m_fontEdit; }
            set
            {
                m_fontEdit = value;
                // Applied at once to the shared text box.
                editBox.Font = m_fontEdit;
            }
        }

        public System.Drawing.Color EditBgColor
        {
            get { return m_bgcolorEdit; }
            set
            {
                m_bgcolorEdit = value;
                editBox.BackColor = m_bgcolorEdit;
            }
        }

        /// <summary>
        /// Sets the edit style of one column; the header at that index must be a ColumnHeaderEx or
        /// the cast throws.
        /// </summary>
        public void SetColumn(int columnIndex, ListViewColumnStyleEx cs)
        {
            if (columnIndex < 0 || columnIndex > Columns.Count)
                throw new System.Exception("Column index is out of range");
            ((ColumnHeaderEx)Columns[columnIndex]).ColumnStyle = cs;
        }

        public void BoundListToColumn(int columnIndex, string[] items)
        {
            if (columnIndex < 0 || columnIndex > Columns.Count)
                throw new System.Exception("Column index is out of range");
            // A list can be bound only after the column has been made ComboBox-style, for example
            // with SetColumn.
            if (((ColumnHeaderEx)Columns[columnIndex]).ColumnStyle != ListViewColumnStyleEx.ComboBox)
                throw new System.Exception("Column should be ComboBox style");

            // Each call makes a new drop-down for the column and replaces whatever was in its
            // slot; the items are added in array order.
            System.Windows.Forms.ComboBox comboBox = new System.Windows.Forms.ComboBox();
            for (int i = 0; i < items.Length; i++)
                comboBox.Items.Add(items[i]);
            comboBox.Size = new System.Drawing.Size(0, 0);
            comboBox.Location = new System.Drawing.Point(0, 0);
            Controls.AddRange(new System.Windows.Forms.Control[] { comboBox });
            comboBox.SelectedIndexChanged += new System.EventHandler(CmbSelected);
            comboBox.LostFocus += new System.EventHandler(CmbFocusOver);
            comboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(CmbKeyPress);
            comboBox.Font = ComboBoxFont;
            comboBox.BackColor = ComboBoxBgColor;
            // DropDownList accepts only listed values, so typing cannot put free text into the
            // cell.
            comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // Stays hidden until a double-click on this column positions and shows it.
            comboBox.Hide();
            m_arrComboBoxes[columnIndex] = comboBox;
        }
        #endregion

        #region 事件处理
        private void CmbKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            System.Windows.Forms.ComboBox cmb = (System.Windows.Forms.ComboBox)sender;
            // Enter or Escape only hides the list; the cell already holds the selection, because
            // CmbSelected writes on every change.
            if (e.KeyChar == '\r' || e.KeyChar == (char)27)
            {
                cmb.Hide();
            }
        }

        private void CmbSelected(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ComboBox cmb = (System.Windows.Forms.ComboBox)sender;
            int index = cmb.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, and then the cell is left unchanged.
            if (index < 0) return;
            string text = cmb.Items[index].ToString();
            m_currentLVItem.SubItems[m_nSubItemSelected].Text = text;
        }

        private void CmbFocusOver(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ComboBox cmb = (System.Windows.Forms.ComboBox)sender;
            cmb.Hide();
        }

        private void EditOver(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter commits the typed text into the subitem chosen by the last double-click.
                m_currentLVItem.SubItems[m_nSubItemSelected].Text = editBox.Text;
                editBox.Hide();
            }
            // Escape (character 27) restores the saved text before hiding, so any later commit by
            // FocusOver, which copies whatever the box holds, writes back the original value.
            if (e.KeyChar == 27)
            {
                editBox.Text = m_strSubItemText;
                editBox.Hide();
            }
        }

        private void FocusOver(object sender, System.EventArgs e)
        {
            // Losing focus also commits, so clicking elsewhere keeps the edit.
            m_currentLVItem.SubItems[m_nSubItemSelected].Text = editBox.Text;
            editBox.Hide();
        }

        public void EventHandler_DoubleClick(object sender, System.EventArgs e)
        {
            // Walk the column widths left to right to find the column holding x. Example: with
            // widths 100 and 150 and x = 120, column 0 spans 0 to 100 and misses. Then start
            // becomes 100 and end 250, so column 1 is chosen. start and end are left at that
            // column's edges and later place the editor; an x exactly on a boundary matches no
            // column.
            int x = m_nX;
            int start = 0;
            int end = Columns[0].Width;
            for (int i = 0; i < Columns.Count; i++)
            {
                // 判断鼠标点击是第几个字目中
                if (x > start && x < end)
                {
                    m_nSubItemSelected = i;
                    break;
                }
                start = end;
                if (i + 1 < Columns.Count)
                    end += Columns[i + 1].Width;
            }
            // Both editors use the row from the preceding mouse-down; the old text is saved here
            // so Escape can restore it.
            m_strSubItemText = m_currentLVItem.SubItems[m_nSubItemSelected].Text;
            ColumnHeaderEx ch = (ColumnHeaderEx)Columns[m_nSubItemSelected];
            // ReadOnly columns match neither branch, so nothing opens.
            if (ch.ColumnStyle == ListViewColumnStyleEx.ComboBox) // don't use switch
            {
                System.Windows.Forms.ComboBox comboBox = m_arrComboBoxes[m_nSubItemSelected];
                if (comboBox == null)
                    throw new System.Exception("The ComboxBox control bind to current column is null");
                System.Drawing.Rectangle cr = new System.Drawing.Rectangle(start, m_currentLVItem.Bounds.Y, end, m_currentLVItem.Bounds.Bottom);
                // The drop-down covers the cell: it is as wide as the column and as tall as the
                // row, with its top-left at the column's left edge and the row's top.
                comboBox.Size = new System.Drawing.Size(end - start, m_currentLVItem.Bounds.Bottom - m_currentLVItem.Bounds.Top);
                comboBox.Location = new System.Drawing.Point(start, m_currentLVItem.Bounds.Y);
                comboBox.Show();
                // Setting Text on a DropDownList selects the item with the same text, if one
                // exists.
                comboBox.Text = m_strSubItemText;
                comboBox.SelectAll();
                comboBox.Focus();
            }
            if (ch.ColumnStyle == ListViewColumnStyleEx.EditBox)
            {
                System.Drawing.Rectangle cr = new System.Drawing.Rectangle(start, m_currentLVItem.Bounds.Y, end, m_currentLVItem.Bounds.Bottom);
                editBox.Size = new System.Drawing.Size(end - start, m_currentLVItem.Bounds.Height);
                editBox.Location = new System.Drawing.Point(start, m_currentLVItem.Bounds.Y);
                editBox.Show();
                editBox.Text = m_strSubItemText;
                editBox.SelectAll();
                editBox.Focus();
            }
        }

        /// <summary>
        /// ListView上的右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EventHandler_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // GetItemAt returns null when the press misses every row; the position is kept for the
            // next double-click.
            m_currentLVItem = GetItemAt(e.X, e.Y);
            m_nX = e.X;
            m_nY = e.Y;
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The menu opens at the click point in the list's own coordinates.
                contextMenuStrip1.Show(this, e.Location);
            }
        }

        //添加菜单元素
        private System.Windows.Forms.ToolStripMenuItem AddContextMenu(string text, System.Windows.Forms.ToolStripItemCollection cms, System.EventHandler callback)
        {
            // A text of "-" adds a separator, and null or empty text adds nothing; both return
            // null, so callers get an item back only for a real entry.
            if (text == "-")
            {
                System.Windows.Forms.ToolStripSeparator tss = new System.Windows.Forms.ToolStripSeparator();
                cms.Add(tss);
                return null;
            }
            else if (!string.IsNullOrEmpty(text))
            {
                System.Windows.Forms.ToolStripMenuItem item1 = new System.Windows.Forms.ToolStripMenuItem(text);
                if (callback != null)
                {
                    item1.Click += callback;
                }
                cms.Add(item1);
                // Menu entries get a fixed 9-point font, independent of the list's font.
                item1.Font = new System.Drawing.Font("微软雅黑", 9f, System.Drawing.FontStyle.Regular);
                return item1;
            }
            return null;
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_AllSelect(object sender, System.EventArgs e)
        {
            // Checks every row, whether or not it is selected.
            foreach (System.Windows.Forms.ListViewItem item in Items)
            {
                item.Checked = true;
            }
        }

        /// <summary>
        /// 全消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_AllUnselect(object sender, System.EventArgs e)
        {
            // Clears the check mark on every row.
            foreach (System.Windows.Forms.ListViewItem item in Items)
            {
                item.Checked = false;
            }
        }
        #endregion
    }
}
