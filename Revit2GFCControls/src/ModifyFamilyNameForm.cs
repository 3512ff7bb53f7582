/*
 * Shows a dialog for renaming Revit element types, listing categories, their families and each
 * family's types in a three-level, owner-drawn tree whose second column holds the proposed new
 * name. The constructor keeps the RevitData and its Document, and the Load handler wires the
 * inline edit box and builds the image lists and rows. New names are entered on one row through
 * the floating lineEdit box, or on all checked leaf rows at once by the replace, prefix and
 * copy-from-parent buttons. The fields m_curentItem, m_currentIdx, m_curentCell and m_bIsScroll
 * are shared by the click, scroll and focus handlers that open and close that box. okBtn_Click
 * then writes each checked leaf's new name into the document, one transaction per row.
 */
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using Revit2GFCCore;
using Revit2GFCModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Form = System.Windows.Forms.Form;

namespace Revit2GFCControls
{
    public class ModifyFamilyNameForm : Form
    {

        private TreeListView treeListView;
        private ColumnHeader Column;
        private ColumnHeader Column2;
        private Button executePrefix;
        private TextBox prefixText;
        private Label label2;
        private Button execute;
        private TextBox newNameText;
        private Label label1;
        private TextBox oldNameText;
        private Button okBtn;
        private TextBox lineEdit;
        private GroupBox groupBox1;
        private Button btnCopyRun;
        private CheckBox checkBoxCopyCategory;
        private CheckBox checkBoxCopyFamily;
        private GroupBox groupBox2;
        private GroupBox groupBox3;

        /// <summary>
        /// Document that okBtn_Click renames element types in; it is taken from the RevitData
        /// passed to the constructor.
        /// </summary>
        private Document curDoc = null;
        private RevitData curRevitData = null;

        /// <summary>
        /// Row whose second cell lineEdit is editing; null when no edit is open, and cleared again
        /// once an edit is committed.
        /// </summary>
        private MyListItem m_curentItem = null;
        /// <summary>
        /// Sub-item index that lineEdit reads and writes; 1 is the editable new-name column.
        /// </summary>
        private int m_curentCell = 1;
        /// <summary>
        /// Index of the last clicked row, so the first click on a row only selects it and a second
        /// click on the same row opens the editor.
        /// </summary>
        private int m_currentIdx = 0;

        /// <summary>
        /// Set by BeginScroll and cleared by the next left click, so that losing focus during a
        /// scroll does not commit the edit box's text.
        /// </summary>
        private bool m_bIsScroll = false;

        /// <summary>
        /// Expand/collapse glyphs taken from TreeListView's embedded resources; drawPlusIcon uses
        /// index 1 for expanded rows and 0 for collapsed ones.
        /// </summary>
        private ImageList plusMinusImageList = null;

        public ModifyFamilyNameForm(RevitData data)
        {
            this.curRevitData = data;
            this.curDoc = data.Document;
            InitializeComponent();
            // Load is hooked after InitializeComponent, so every control already exists when the
            // handler wires lineEdit and fills the tree.
            this.Load += new EventHandler(this.ModifyFamilyNameForm_Load);
        }

        public void ModifyFamilyNameForm_Load(object sender, EventArgs e)
        {
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // lineEdit is a child of the form rather than of the tree, so its events are wired
            // here once and it only moves over the clicked cell.
            this.lineEdit.LostFocus += new EventHandler(lineEdit_LostFocus);
            this.lineEdit.KeyUp += new KeyEventHandler(lineEdit_KeyUp);
            this.lineEdit.Visible = false;
            this.initTreeListView();
        }

        private void initTreeListView()
        {
            // The plus/minus image stream is read from the resources compiled with the
            // TreeListView type, not from this form's resources.
            ResourceManager rsManager = new ResourceManager(typeof(TreeListView));
            this.plusMinusImageList = new ImageList();
            this.plusMinusImageList.ColorDepth = ColorDepth.Depth32Bit;
            this.plusMinusImageList.ImageSize = new Size(16, 16);
            this.plusMinusImageList.ImageStream = (ImageListStreamer)rsManager.GetObject("plusMinusImageList.ImageStream");
            this.plusMinusImageList.TransparentColor = Color.Transparent;


            this.treeListView.SmallImageList = new ImageList();
            this.treeListView.SmallImageList.ImageSize = new Size(16, 21);

            // Check state is changed by code: lineEdit_LostFocus checks a row whose name was
            // edited, and drawIcon draws the selected or unselected image from it.
            this.treeListView.CheckBoxes = CheckBoxesTypes.Manual;

            Bitmap bmp1 = new Bitmap(Global.Current().ImgPath + "treeIcon1.png");
            Bitmap bmp2 = new Bitmap(Global.Current().ImgPath + "treeIcon1.png");
            Bitmap bmp3 = new Bitmap(Global.Current().ImgPath + "treeIcon1.png");

            this.treeListView.SmallImageList.Images.Add(bmp1);
            this.treeListView.SmallImageList.Images.Add(bmp2);
            this.treeListView.SmallImageList.Images.Add(bmp3);


            // With OwnerDraw on, rows, cells and headers are painted only by the three Draw
            // handlers wired below.
            this.treeListView.OwnerDraw = true;

            this.treeListView.DrawItem += new DrawListViewItemEventHandler(treeListView_DrawItem);
            this.treeListView.DrawSubItem += new DrawListViewSubItemEventHandler(treeListView_DrawSubItem);
            this.treeListView.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(treeListView_DrawColumnHeader);
            this.treeListView.LButtonClick += new TreeListViewLButtonClickEventHandler(treeListView_LButtonClick);
            this.treeListView.BeginScroll += new TreeListViewBeginScrollEventHandler(treeListView_BeginScroll);

            this.loadTable();
        }

        private void loadTable()
        {
            // The designer columns are discarded and replaced here with widths 300 and 150, which
            // the click and drawing code later reads back.
            this.treeListView.Columns.Clear();
            this.treeListView.Items.Clear();
            this.treeListView.Columns.Add("Revit模型", 300);
            this.treeListView.Columns.Add("算量模型", 150);
            // Level 0 is each category key, level 1 each family in its set, and level 2 each type
            // that FamilyTable lists for that family; only type rows start with a prefilled new
            // name equal to their current name.
            foreach (KeyValuePair<FamilyTag, HashSet<FamilyTag>> kv in curRevitData.CategoryTable)
            {
                MyListItem item = new MyListItem(kv.Key.Name, 0);
                item.SubItems.Add(string.Empty);
                item.Tag = kv.Key;
                foreach (FamilyTag t in kv.Value)
                {
                    MyListItem item2 = new MyListItem(t.Name, 0);
                    item2.SubItems.Add(string.Empty);
                    item2.Tag = t;
                    // A family with no FamilyTable entry becomes a leaf row, so the batch buttons
                    // and okBtn_Click treat it like a type row.
                    if (curRevitData.FamilyTable.ContainsKey(t))
                    {
                        HashSet<FamilyTag> elementSet = curRevitData.FamilyTable[t];
                        foreach (FamilyTag ft in elementSet)
                        {
                            MyListItem item3 = new MyListItem(ft.Name, 0);
                            item3.SubItems.Add(ft.Name);
                            item3.Tag = ft;

                            item2.Items.Add(item3);
                        }
                    }

                    item.Items.Add(item2);
                }
                this.treeListView.Items.Add(item);
            }
            // Every level is expanded so that type rows are visible and clickable without the user
            // opening each node.
            this.treeListView.ExpandAll();
        }

        private void lineEdit_LostFocus(object sender, EventArgs e)
        {
            // During a scroll BeginScroll has already hidden the box, so the text is neither
            // committed nor validated and m_curentItem stays set.
            if (this.m_bIsScroll) return;

            String strText = lineEdit.Text;
            // An empty entry shows a message and returns early, leaving the box visible and the
            // row unchanged.
            if (strText.CompareTo("") == 0)
            {
                MessageBox.Show("族名称不能为空");
                return;
            }
            // A row is written and checked only when the text really differs, so focusing and
            // leaving without changes does not mark the row for saving.
            if (m_curentItem != null &&
                m_curentItem.SubItems[m_curentCell].Text.CompareTo(strText) != 0)
            {
                m_curentItem.SubItems[m_curentCell].Text = strText;
                m_curentItem.Checked = true;
            }
            lineEdit.Visible = false;
            m_curentItem = null;
        }

        private void lineEdit_KeyUp(object sender, KeyEventArgs e)
        {
            // Return only hides the box; this handler does not copy the text into the row, which
            // happens in lineEdit_LostFocus.
            if (e.KeyCode == Keys.Return)
            {
                lineEdit.Visible = false;
            }
        }

        //绘制列表头
        private void treeListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers keep the default system drawing; only rows and cells are custom painted.
            e.DrawDefault = true;
        }

        //绘制子项
        private void treeListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Every row is a MyListItem because loadTable adds no other item type.
            MyListItem item = (MyListItem)e.Item;
            int iconImgWidth = 16;
            int iTop = 2 + 3;
            Color crText = Color.Black;
            // Selected rows get white text so it reads on the blue bar that treeListView_DrawItem
            // fills.
            if (item.Selected)
            {
                crText = Color.White;
            }

            if (e.ColumnIndex == 0)
            {
                // Column-0 text starts at the row position shifted right by the 16-pixel icon
                // width and down by 5 pixels, so it clears the icon and lines up with it
                // vertically.
                Point ptText = item.Position;
                ptText.X += iconImgWidth;
                ptText.Y += iTop;

                // 绘制文本 
                e.Graphics.DrawString(e.SubItem.Text, new Font("宋体", (float)(10)), new SolidBrush(crText), ptText);
            }
            else  // 第二列写入文字，可编辑文字位置
            {
                Rectangle rText = e.Bounds;

                Point ptText = new Point(rText.X, rText.Y);
                // The second column uses the sub-item's own bounds, lowered by the same 5 pixels
                // and made 2 pixels shorter, so text in it wraps and clips inside the cell.
                Rectangle rt = e.SubItem.Bounds;
                // 文字框高度既不同于第一列文字高度，重新设定 
                rt.Height -= 2;
                rt.Y += iTop;

                // 绘制文本 
                e.Graphics.DrawString(e.SubItem.Text, new Font("宋体", (float)(10)), new SolidBrush(crText), rt);

            }
        }

        //绘制列表项
        private void treeListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            MyListItem item = (MyListItem)e.Item;

            // Borders and tree lines are painted first so that the icons, glyph and selection bar
            // drawn afterwards sit on top of them.
            drawItemBorder(item, e.Graphics);

            //绘制连接线
            drawPlusLine(item, e.Graphics);

            //绘制图标
            drawIcon(item, e.Graphics);

            drawPlusIcon(item, e.Graphics);

            //绘制选中条目
            if (item.Selected)
            {
                Point position = item.Position;
                int x = position.X + 17;
                int y = position.Y + 1;
                int cx = item.Bounds.Width;
                int cy = item.Bounds.Height - 2;

                e.Graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(255, 51, 153, 255)), x, y, cx, cy);
            }

        }

        //绘制图标
        private void drawIcon(MyListItem item, Graphics g)
        {
            // Rows not attached to a TreeListView have no icon bounds, so nothing is drawn for
            // them.
            if (!item.IsInATreeListView)
                return;

            System.Diagnostics.Debug.Assert(!treeListView.InvokeRequired);

            ImageAttributes attr = new ImageAttributes();
            attr.SetColorKey(Color.Transparent, Color.Transparent);

            Image image = treeListView.SmallImageList.Images[item.ImageIndex];
            int width = image.Width;
            int height = image.Height;

            // The check image is placed to the left of the icon area, its own width plus 4 pixels
            // before the icon's left edge.
            Rectangle rect = item.GetBounds(TreeListViewItemBoundsPortion.Icon);
            Rectangle rect2 = new Rectangle();

            String checkImagePath = Global.Current().ImgPath;
            if (item.Checked)
            {
                checkImagePath = checkImagePath + "selected.png";
            }
            else
            {
                checkImagePath = checkImagePath + "unselect.png";
            }

            // The check bitmap is loaded from disk on every paint and disposed at the end of this
            // method.
            Image img2 = new Bitmap(checkImagePath);

            rect2.X = rect.X - img2.Width - 4;
            rect2.Y = rect.Y;
            rect2.Width = 16;
            rect2.Height = 16;

            // Copies a 16x23 source area starting 2 pixels above the image top into the icon
            // bounds, shifting the icon relative to the row.
            g.DrawImage(image, rect, 0, -2, 16, 23, GraphicsUnit.Pixel, attr);  //icon偏移 -2
            g.DrawImage(img2, rect2, 0, -2, 16, 16, GraphicsUnit.Pixel, attr);  //check偏移 -2
            attr.Dispose();
            img2.Dispose();
        }

        //绘制连接线
        private void drawPlusLine(MyListItem item, Graphics g)
        {
            int i;
            int nLevel = item.Level;
            Rectangle itemRect = item.GetBounds(TreeListViewItemBoundsPortion.PlusMinus);
            Rectangle mainItemRect = item.GetBounds(TreeListViewItemBoundsPortion.Entire);

            HatchBrush brush = new HatchBrush(HatchStyle.Percent50, System.Drawing.Color.Gray, this.BackColor);
            Pen pen = new Pen(brush);

            // The vertical connector runs through the middle of the plus/minus box; with a
            // 16-pixel small icon size it sits at itemRect.Right - 9.
            Point ptStart = new Point(itemRect.Right - SystemInformation.SmallIconSize.Width / 2 - 1, mainItemRect.Top);
            Point ptEnd = new Point(ptStart.X, mainItemRect.Bottom);

            // The first row at its level starts the line at mid-height and the last one stops it
            // at mid-height, so the line forms an elbow rather than running past the ends of the
            // sibling group.
            if (!item.HasLevelBeforeItem(nLevel))
                ptStart.Y = ptStart.Y + SystemInformation.SmallIconSize.Height / 2;

            if (!item.HasLevelAfterItem(nLevel))
                ptEnd.Y = ptEnd.Y - (SystemInformation.SmallIconSize.Height / 2 + 1);

            // Lines are drawn only when column 0 is wider than the indentation; a level-2 row with
            // 16-pixel icons needs a column wider than 48 pixels.
            if (this.treeListView.Columns[0].Width > (item.Level + 1) * SystemInformation.SmallIconSize.Width)
                g.DrawLine(pen, ptStart, ptEnd);

            // Horizontal stub from the vertical line at mid-row to just past the right edge of the
            // plus/minus box.
            ptStart = new Point(itemRect.Right - SystemInformation.SmallIconSize.Width / 2 - 1,
                item.GetBounds(TreeListViewItemBoundsPortion.Entire).Top + SystemInformation.SmallIconSize.Height / 2);
            ptEnd = new Point(itemRect.Right + 1, ptStart.Y);

            if (this.treeListView.Columns[0].Width > (item.Level + 1) * SystemInformation.SmallIconSize.Width)
                g.DrawLine(pen, ptStart, ptEnd);

            // For each ancestor level that still has rows after this one, a full-height line is
            // drawn at that level's indent; with 16-pixel icons, level 0 sits 8 pixels and level 1
            // sits 24 pixels from the row's left edge.
            for (i = item.Level - 1; i > -1; i--)
            {
                if (!item.HasLevelAfterItem(i))
                    continue;

                ptStart.X = SystemInformation.SmallIconSize.Width * (2 * i + 1) / 2 + mainItemRect.X;
                ptStart.Y = mainItemRect.Top;
                ptEnd = new Point(ptStart.X, mainItemRect.Bottom);

                if (this.treeListView.Columns[0].Width > (i + 1) * SystemInformation.SmallIconSize.Width)
                    g.DrawLine(pen, ptStart, ptEnd);
            }
            pen.Dispose();
            brush.Dispose();
        }

        private void drawItemBorder(MyListItem item, Graphics g)
        {
            //绘制列表项

            Point position = item.Position;
            int column1W = this.treeListView.Columns[0].Width;
            int column2W = this.treeListView.Columns[1].Width;
            // Each row gets two gray cells, one per column, sized from the live column widths so
            // they follow column resizing.
            g.DrawRectangle(new Pen(System.Drawing.Color.Gray, 1.0f), 0, position.Y, column1W, item.Bounds.Height);
            g.DrawRectangle(new Pen(System.Drawing.Color.Gray, 1.0f), column1W, position.Y, column2W, item.Bounds.Height);
        }


        //绘制展开图标
        private void drawPlusIcon(MyListItem item, Graphics g)
        {
            // Ignore items not in a TreeListView
            if (!item.IsInATreeListView)
                return;

            System.Diagnostics.Debug.Assert(!treeListView.InvokeRequired);

            // Leaf rows and a tree without columns get no expand/collapse glyph.
            if (item.Items.Count == 0 ||
                this.treeListView.Columns.Count == 0)
                return;

            ImageAttributes attr = new ImageAttributes();
            attr.SetColorKey(System.Drawing.Color.Transparent, System.Drawing.Color.Transparent);

            // The same width test as drawPlusLine hides the glyph when column 0 is too narrow to
            // show this level's indent.
            if (this.treeListView.Columns[0].Width > (item.Level + 1) * SystemInformation.SmallIconSize.Width)
                g.DrawImage(
                   plusMinusImageList.Images[item.IsExpanded ? 1 : 0],
                   item.GetBounds(TreeListViewItemBoundsPortion.PlusMinus),
                   0, 0,
                   SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height,
                   GraphicsUnit.Pixel, attr);

            attr.Dispose();
        }


        private void treeListView_LButtonClick(object sender, MouseEventArgs e)
        {
            // Any click ends the scroll state, so the next focus loss of lineEdit commits its text
            // again.
            this.m_bIsScroll = false;
            MyListItem item = this.treeListView.GetItemAt(new Point(e.X, e.Y)) as MyListItem;
            if (item == null)
                return;
            // The first click on a different row only records it; editing starts on a second click
            // on the same row.
            if (m_currentIdx != item.Index)
            {
                m_currentIdx = item.Index;
                return;
            }

            Rectangle ListItemRect = item.Bounds;
            Size treeSize = treeListView.Size;
            int w = treeSize.Width;
            int column0 = treeListView.Columns[0].Width;
            int columnOld = treeListView.Columns[0].Width + treeListView.Columns[1].Width;

            // lineEdit lives on the form, so the cell rectangle is shifted by the tree's Left and
            // Top; after loadTable with the tree at (6, 4), the box starts at X = 6 + 300 + 2 =
            // 308 and is 150 wide.
            ListItemRect.X = treeListView.Left + treeListView.Columns[0].Width + 2;
            ListItemRect.Y = treeListView.Top + ListItemRect.Y + 3;
            ListItemRect.Width = treeListView.Columns[1].Width;
            // The width is cut so the box stays inside the tree's right edge; with a 661-pixel
            // tree, clipping starts once X + width exceeds 653, leaving width 661 - 6 - X.
            if (ListItemRect.X + ListItemRect.Width > (w - 8))
            {
                ListItemRect.Width = w - 6 - ListItemRect.X;
            }

            // Only leaf rows can be edited, and only when the click's X falls within the box's
            // horizontal span.
            if ((e.X >= ListItemRect.X) && (e.X <= ListItemRect.X + ListItemRect.Width) && (item.Items.Count < 1))
            {
                m_curentItem = item;
                this.lineEdit.Visible = true;
                this.lineEdit.Focus();
                this.lineEdit.Bounds = ListItemRect;
                this.lineEdit.Height = ListItemRect.Height - 2;
                this.lineEdit.Text = this.m_curentItem.SubItems[this.m_curentCell].Text;
                this.lineEdit.SelectAll();
            }

        }
        /// <summary>
        /// Hiding the box here together with the flag stops it from floating over the wrong row
        /// while the tree scrolls.
        /// </summary>
        private void treeListView_BeginScroll(object sender)
        {
            this.m_bIsScroll = true;
            this.lineEdit.Visible = false;
        }

        /// <summary>
        /// Replaces every occurrence of the old text in the new-name cell of each checked leaf row;
        /// replacing "A" with "B" turns "Wall-A" into "Wall-B", and an empty replacement deletes
        /// the match.
        /// </summary>
        private void execute_Click(object sender, EventArgs e)
        {
            TreeListViewItem[] items = treeListView.CheckedItems;
            String strOldName = this.oldNameText.Text;
            String strNewName = this.newNameText.Text;
            // An empty search string returns before String.Replace is reached, since Replace
            // rejects an empty old value.
            if (strOldName.CompareTo("") == 0)
                return;

            foreach (TreeListViewItem item in items)
            {
                if (item.Items.Count > 0)
                {
                    continue;
                }
                string name2 = item.SubItems[1].Text;
                item.SubItems[1].Text = name2.Replace(strOldName, strNewName);
            }

        }

        /// <summary>
        /// Prepends the prefix text to the new-name cell of each checked leaf row; nothing happens
        /// when the prefix is empty.
        /// </summary>
        private void executePrefix_Click(object sender, EventArgs e)
        {
            TreeListViewItem[] items = treeListView.CheckedItems;
            String strPrefix = this.prefixText.Text;
            if (strPrefix.CompareTo("") == 0)
                return;

            foreach (TreeListViewItem item in items)
            {
                if (item.Items.Count > 0)
                {
                    continue;
                }
                string name2 = item.SubItems[1].Text;
                item.SubItems[1].Text = strPrefix + name2;
            }
        }

        /// <summary>
        /// Writes each checked leaf row's new name to the document, skipping rows with children, a
        /// non-FamilyTag tag, no second cell or an empty name.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs e)
        {
            TreeListViewItem[] items = treeListView.CheckedItems;
            foreach (TreeListViewItem item in items)
            {
                // Each row gets its own transaction, so a failure in one row does not undo the
                // renames already committed for earlier rows.
                Transaction transaction = new Transaction(curDoc, "Change elementType name");
                try
                {
                    if (item.ChildrenCount > 0)
                    {
                        continue;
                    }
                    if (!(item.Tag is FamilyTag))
                    {
                        continue;
                    }

                    if (item.SubItems.Count < 2)
                    {
                        continue;
                    }

                    string newName = item.SubItems[1].Text;
                    if (string.IsNullOrEmpty(newName))
                    {
                        continue;
                    }
                    FamilyTag famTag = item.Tag as FamilyTag;

                    bool bSuccess = false;
                    // For the GGJ product the name is first written into a string parameter of
                    // every element of that type, chosen per category from GGJPropertyTable.
                    if (RevitModel.Current().ProductName.Equals("GGJ"))
                    {
                        transaction.Start();
                        if (RevitModel.Current().RevitDataCollection[0].SymbolTable.ContainsKey(famTag)) {
                            HashSet<Element> eSet = RevitModel.Current().RevitDataCollection[0].SymbolTable[famTag];
                            foreach (Autodesk.Revit.DB.Element ele in eSet)
                            {
                                // Elements whose category has no entry, an empty parameter name,
                                // or a parameter that is not string-typed are left unchanged.
                                if (RevitModel.Current().GGJPropertyTable.ContainsKey(ele.Category.Id.IntegerValue))
                                {
                                    string propertyName = RevitModel.Current().GGJPropertyTable[ele.Category.Id.IntegerValue];
                                    if (!string.IsNullOrEmpty(propertyName))
                                    {
                                        Autodesk.Revit.DB.Parameter parmt = MultiVersionFunctions.GetElementParameter(ele, propertyName);
                                        if (parmt.StorageType == StorageType.String)
                                        {
                                            parmt.Set(newName);
                                            bSuccess = true;

                                        }
                                    }
                                }
                            }
                        }

                        transaction.Commit();
                    }

                    // When no parameter was written, the element type found by the tag's ID is
                    // renamed instead; tags with an invalid ID or whose element is not an
                    // ElementType are skipped.
                    if (!bSuccess)
                    {
                        Autodesk.Revit.DB.ElementId id = new Autodesk.Revit.DB.ElementId(famTag.ID);

                        if (id == ElementId.InvalidElementId)
                        {
                            continue;
                        }
                        Autodesk.Revit.DB.Element ele = curDoc.GetElement(id);
                        if (ele == null ||
                            !(ele is ElementType))
                        {
                            continue;
                        }
                        transaction.Start();
                        ele.Name = newName;
                        transaction.Commit();
                    }

                }
                catch
                {

                    // Any exception abandons only the current row; a transaction still open is
                    // rolled back and the loop continues with the next row.
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.RollBack();
                    }
                }
            }

            System.Windows.Forms.MessageBox.Show("修改完成");
            // Setting DialogResult closes the form when it was shown with ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds each checked leaf's new name from its ancestors: with both boxes ticked, category
        /// "Walls", family "Basic" and type "200mm" give "Walls-Basic-200mm", and with neither
        /// ticked the row's own name is copied.
        /// </summary>
        private void btnCopyRun_Click(object sender, EventArgs e)
        {
            TreeListViewItem[] items = treeListView.CheckedItems;
            foreach (TreeListViewItem item in items)
            {
                if (item.Items.Count > 0)
                {
                    continue;
                }

                string name = item.SubItems[0].Text;

                String newName = "";

                // The category part needs a grandparent, so a family row that has become a leaf
                // gets no category prefix.
                if (this.checkBoxCopyCategory.Checked && item.Parent != null && item.Parent.Parent != null)
                {
                    string catName = item.Parent.Parent.SubItems[0].Text;

                    newName = newName + catName + "-";
                }

                if (this.checkBoxCopyFamily.Checked && item.Parent != null)
                {
                    string familyName = item.Parent.SubItems[0].Text;
                    newName = newName + familyName + "-";
                }

                if ((this.checkBoxCopyFamily.Checked == false) && (this.checkBoxCopyCategory.Checked == false))
                {
                    newName = name;
                }
                else
                {
                    newName = newName + name;
                }


                item.SubItems[1].Text = newName;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer layout: the tree fills the left side, three group boxes on the right hold the
        /// copy, replace and prefix tools, and okBtn sits at the bottom right; the tree's sort
        /// comparer orders rows ascending by column 0.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.treeListView = new System.Windows.Forms.TreeListView();
            this.Column = new System.Windows.Forms.ColumnHeader();
            this.Column2 = new System.Windows.Forms.ColumnHeader();
            this.executePrefix = new System.Windows.Forms.Button();
            this.prefixText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.execute = new System.Windows.Forms.Button();
            this.newNameText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.oldNameText = new System.Windows.Forms.TextBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.lineEdit = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnCopyRun = new System.Windows.Forms.Button();
            this.checkBoxCopyCategory = new System.Windows.Forms.CheckBox();
            this.checkBoxCopyFamily = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeListView
            // 
            this.treeListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Column,
            this.Column2});
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.treeListView.Comparer = treeListViewItemCollectionComparer1;
            this.treeListView.Location = new System.Drawing.Point(6, 4);
            this.treeListView.Name = "treeListView";
            this.treeListView.Size = new System.Drawing.Size(661, 332);
            this.treeListView.TabIndex = 0;
            this.treeListView.UseCompatibleStateImageBehavior = false;
            // 
            // Column
            // 
            this.Column.Text = "原族名称";
            this.Column.Width = 376;
            // 
            // Column2
            // 
            this.Column2.Text = "修改后族名称";
            this.Column2.Width = 343;
            // 
            // executePrefix
            // 
            this.executePrefix.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.executePrefix.Location = new System.Drawing.Point(199, 74);
            this.executePrefix.Name = "executePrefix";
            this.executePrefix.Size = new System.Drawing.Size(45, 23);
            this.executePrefix.TabIndex = 18;
            this.executePrefix.Text = "执行";
            this.executePrefix.UseVisualStyleBackColor = true;
            this.executePrefix.Click += new System.EventHandler(this.executePrefix_Click);
            // 
            // prefixText
            // 
            this.prefixText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.prefixText.Location = new System.Drawing.Point(68, 31);
            this.prefixText.Name = "prefixText";
            this.prefixText.Size = new System.Drawing.Size(100, 21);
            this.prefixText.TabIndex = 17;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 9F);
            this.label2.Location = new System.Drawing.Point(6, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 16;
            this.label2.Text = "添加前缀";
            // 
            // execute
            // 
            this.execute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.execute.Font = new System.Drawing.Font("宋体", 9F);
            this.execute.Location = new System.Drawing.Point(199, 74);
            this.execute.Name = "execute";
            this.execute.Size = new System.Drawing.Size(45, 23);
            this.execute.TabIndex = 15;
            this.execute.Text = "执行";
            this.execute.UseVisualStyleBackColor = true;
            this.execute.Click += new System.EventHandler(this.execute_Click);
            // 
            // newNameText
            // 
            this.newNameText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.newNameText.Font = new System.Drawing.Font("宋体", 9F);
            this.newNameText.Location = new System.Drawing.Point(154, 41);
            this.newNameText.Name = "newNameText";
            this.newNameText.Size = new System.Drawing.Size(90, 21);
            this.newNameText.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 9F);
            this.label1.Location = new System.Drawing.Point(107, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 13;
            this.label1.Text = "替换为";
            // 
            // oldNameText
            // 
            this.oldNameText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.oldNameText.Font = new System.Drawing.Font("宋体", 9F);
            this.oldNameText.Location = new System.Drawing.Point(6, 41);
            this.oldNameText.Name = "oldNameText";
            this.oldNameText.Size = new System.Drawing.Size(90, 21);
            this.oldNameText.TabIndex = 12;
            // 
            // okBtn
            // 
            this.okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okBtn.Font = new System.Drawing.Font("宋体", 9F);
            this.okBtn.Location = new System.Drawing.Point(827, 357);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(96, 23);
            this.okBtn.TabIndex = 11;
            this.okBtn.Text = "修改保存结果";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // lineEdit
            // 
            this.lineEdit.Location = new System.Drawing.Point(386, 39);
            this.lineEdit.Name = "lineEdit";
            this.lineEdit.Size = new System.Drawing.Size(100, 21);
            this.lineEdit.TabIndex = 19;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCopyRun);
            this.groupBox1.Controls.Add(this.checkBoxCopyCategory);
            this.groupBox1.Controls.Add(this.checkBoxCopyFamily);
            this.groupBox1.Location = new System.Drawing.Point(673, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(250, 103);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "复制名称到族类型名称";
            // 
            // btnCopyRun
            // 
            this.btnCopyRun.Location = new System.Drawing.Point(199, 62);
            this.btnCopyRun.Name = "btnCopyRun";
            this.btnCopyRun.Size = new System.Drawing.Size(45, 23);
            this.btnCopyRun.TabIndex = 1;
            this.btnCopyRun.Text = "执行";
            this.btnCopyRun.UseVisualStyleBackColor = true;
            this.btnCopyRun.Click += new System.EventHandler(this.btnCopyRun_Click);
            // 
            // checkBoxCopyCategory
            // 
            this.checkBoxCopyCategory.AutoSize = true;
            this.checkBoxCopyCategory.Location = new System.Drawing.Point(8, 42);
            this.checkBoxCopyCategory.Name = "checkBoxCopyCategory";
            this.checkBoxCopyCategory.Size = new System.Drawing.Size(108, 16);
            this.checkBoxCopyCategory.TabIndex = 0;
            this.checkBoxCopyCategory.Text = "复制族类别名称";
            this.checkBoxCopyCategory.UseVisualStyleBackColor = true;
            // 
            // checkBoxCopyFamily
            // 
            this.checkBoxCopyFamily.AutoSize = true;
            this.checkBoxCopyFamily.Location = new System.Drawing.Point(8, 20);
            this.checkBoxCopyFamily.Name = "checkBoxCopyFamily";
            this.checkBoxCopyFamily.Size = new System.Drawing.Size(84, 16);
            this.checkBoxCopyFamily.TabIndex = 0;
            this.checkBoxCopyFamily.Text = "复制族名称";
            this.checkBoxCopyFamily.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.oldNameText);
            this.groupBox2.Controls.Add(this.newNameText);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.execute);
            this.groupBox2.Location = new System.Drawing.Point(673, 116);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(250, 103);
            this.groupBox2.TabIndex = 21;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "替换族类型名称";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.executePrefix);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.prefixText);
            this.groupBox3.Location = new System.Drawing.Point(673, 228);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(250, 103);
            this.groupBox3.TabIndex = 21;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "族类型名称添加前缀";
            // 
            // ModifyFamilyNameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(928, 385);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lineEdit);
            this.Controls.Add(this.treeListView);
            this.Controls.Add(this.okBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModifyFamilyNameForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "批量修改族名称";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
