/*
 * Shows the element types of the current Revit model and its checked links in two tree lists, one
 * with every type and one with unconverted types, where each type row holds its name, Revit
 * material, normerix category, normerix type and concrete grade. Loading builds the rows through
 * CreateTreeListView and GetRowData, and the keyword and material rules in GetRowData and
 * GetWallNormerixType fill the last four columns. A click places the single shared combo box or
 * name text box over a cell, dragging a cell's corner copies its value down the rows below it, and
 * Ctrl/Shift multi-selection edits several rows through a list of values they all accept. Each
 * edit is copied into the other list with Utility.SyncData. ObtainExportElement later writes every
 * row back into its RevitData's ElementTransData and NORMERIXTypeTable. Most handlers share
 * curItem, curTreeListView, typeDic, treeIndex and the drag fields, so they depend on the click
 * that came before them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit2GFCModel;
using Revit2GFCCore;
using Revit2GFCCore.ElementTransformation;
using NORMERIXRevitAPI;
using System.Windows.Interop;
using Revit2GFCModel.Floor;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using View = Autodesk.Revit.DB.View;

namespace Revit2GFCControls.NavigationPage
{
    /// <summary>
    /// A WinForms user control. The designer fields come first, followed by state for two
    /// interaction modes: dragging a cell's corner handle, and editing several Ctrl/Shift-selected
    /// rows at once.
    /// </summary>
    public class Step2 : UserControl
    {
        private System.Windows.Forms.ToolStripMenuItem ToolStripSelectAll;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripCancelAll;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel imagePanel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Integration.ElementHost m_elementHost;
        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioAll;
        private System.Windows.Forms.RadioButton radioNoMatch;
        private System.Windows.Forms.Button btnRule;
        private System.Windows.Forms.Button m_btnBatchModifyName;
        private System.Windows.Forms.ToolStripMenuItem 折叠ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 展开ToolStripMenuItem;
        /// <summary>
        /// The one combo box used for every editable column (category, type, grade) and for batch
        /// edits. It is moved over the target cell each time, and treeIndex or isBatchSelectable
        /// records what a selection should change.
        /// </summary>
        private System.Windows.Forms.ComboBox m_cbNormerixType;
        /// <summary>
        /// In-place editor for the type name. It is shown by ClickSymbolName and committed by
        /// tbName_LostFocus on Leave or Enter.
        /// </summary>
        private System.Windows.Forms.TextBox m_tbName;
        private System.Windows.Forms.TreeListView treeListViewNORMERIXType;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Button m_btnApply;
        private System.Windows.Forms.TreeListView treeListViewNoMatch;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.Button m_btnThreeDim;
        private System.Windows.Forms.RichTextBox m_richTextBox;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Whichever of the two lists is currently visible. All hit testing, column-width
        /// arithmetic and frame drawing use it, so it must be switched together with the Visible
        /// flags (see initUI and the radio handlers).
        /// </summary>
        public TreeListView curTreeListView = null;

        /// <summary>
        /// Public aliases set in the constructor. ObtainExportElement reads the unconverted list
        /// through treeListViewUnMapped.
        /// </summary>
        public TreeListView treeListViewAll = null;

        public TreeListView treeListViewUnMapped = null;



        /// <summary>
        /// The leaf row last clicked in either list. Every single-row combo and name edit is
        /// applied to this row.
        /// </summary>
        private TreeListViewItem curItem = null;

        /// <summary>
        /// Which column the combo was last opened for: 0 is the type column (sub-item 3), 1 the
        /// grade column (sub-item 4) and 2 the category column (sub-item 2). It is set by the three
        /// Click* helpers and read by both combo handlers and SendChangeTrackingInfo.
        /// </summary>
        private int treeIndex = 0;

        /// <summary>
        /// 0 while the unconverted list is shown and 1 while the full list is shown. Edit handlers
        /// use it to sync the change into the list that is not on screen: 0 syncs
        /// treeListViewNORMERIXType and 1 syncs treeListViewNoMatch.
        /// </summary>
        public int pageIndex = 0;

        /// <summary>
        /// Candidate types of curItem grouped by normerix category (category -&gt; types).
        /// ClickNormerixType and ClickNormerixCategory rebuild it, and
        /// comboBox1_SelectedIndexChanged reads it to pair a chosen type with its category or a
        /// chosen category with a type.
        /// </summary>
        private Dictionary<String, List<String>> typeDic = new Dictionary<String, List<String>>();

        private string m_stepName = "构件转换";

        /// <summary>
        /// Grade names built in initUI as "C" plus each code of FloorModel.ConcreteCode. For
        /// example, codes 15 and 30 give "C15" and "C30". The first entry is the fallback grade in
        /// several places.
        /// </summary>
        private List<String> concGrades = new List<String>();

        public TransformRuleForm TFForm = null;

        public Revit2GFCControls.Public.BatchModifyFamilyForm BMForm = null;

        /// <summary>
        /// Marks that the next ClickSymbolName should open the name editor. The DoubleClick handler
        /// sets it, and so does a second click on the row that was already current. ClickSymbolName
        /// always resets it.
        /// </summary>
        private bool isDClick = false;

        /// <summary>
        /// Location of the last MouseClick. DoubleClick carries no coordinates, so
        /// treeListView_DClick rebuilds mouse arguments from this point.
        /// </summary>
        Point sClickPt = Point.Empty;

        private Wall CurtainWall { get; set; }

        /// <summary>
        /// State of the 3D-preview toggle button. While it is true, clicking a type row also
        /// refreshes the preview panel.
        /// </summary>
        private bool m_isShow = false;

        private Color m_oldColor = Color.White;

        /// <summary>
        /// Set when the name box is opened. Enter commits only while it is set, so Enter in a box
        /// that was not opened by double click does nothing.
        /// </summary>
        private bool isNameEditable = false;

        private Autodesk.Revit.UI.PreviewControl PreviewCtrl { get; set; }

        /// <summary>
        /// The 3D view created by the first PreviewElement call. Later previews reuse it, and
        /// DeletePreviewView removes it from the document.
        /// </summary>
        private ElementId ViewId { get; set; }

        /// <summary>
        /// Elements listed in the unconverted tree, keyed by RevitData.UniqueID (-1 is the host
        /// document in the lookups here). Sets use ElementComparer, so adding an element that is
        /// already present has no effect.
        /// </summary>
        private Dictionary<int, HashSet<Element>> changedElements = new Dictionary<int, HashSet<Element>>();  //缓存更新构件

        /// <summary>
        /// Hideable elements of the preview view. They are collected on the first preview and
        /// reused afterwards, so each preview hides the same set except for the current element and
        /// its mullions and panels.
        /// </summary>
        public List<Element> VisibleElements { get; set; }

        public ElementTransRule.Views.ElementTransRuleGTJ transRuleView = null;   //构件转换规则窗口

        #region 拖拽选择单元格

        /// <summary>
        /// True between a MouseDown on the corner handle and the next MouseUp. While it is true,
        /// MouseMove draws the drag frame instead of updating the cursor.
        /// </summary>
        bool mouseIsDown = false;

        /// <summary>
        /// Bounds of the cell where the drag started. Its X midpoint later picks the column for
        /// every row in BatchRefresh. An empty value tells MouseUp that no drag is in progress.
        /// </summary>
        Rectangle preBounds = Rectangle.Empty;

        /// <summary>
        /// Row where the drag started. It also supplies the type and grade that ConcGradeChange and
        /// RefreshNormerixCategory copy when no rule produces a value outside batch mode.
        /// </summary>
        TreeListViewItem preItem = null;

        /// <summary>
        /// Cell under the mouse during the drag. Together with preBounds it defines the frame drawn
        /// by DrawFrame.
        /// </summary>
        Rectangle posBounds = Rectangle.Empty;

        /// <summary>
        /// Row at the end of the drag, where BatchRefresh stops.
        /// </summary>
        TreeListViewItem posItem = null;

        /// <summary>
        /// The frame drawn last, kept so it can be painted over before the next one is drawn or
        /// when a click starts.
        /// </summary>
        Rectangle drawCellBound = Rectangle.Empty;

        /// <summary>
        /// Text of the cell where the drag started. On release it is copied into the same column of
        /// the rows up to posItem.
        /// </summary>
        string dragValue = string.Empty;

        /// <summary>
        /// Cursor shown over a cell's 5-pixel corner handle. MouseDown starts a drag only while the
        /// cursor equals this object.
        /// </summary>
        private Cursor changedCursor = System.Windows.Forms.Cursors.Cross;

        #endregion

        #region 多行选择刷新未转换

        /// <summary>
        /// Rows taken from a Ctrl/Shift selection and painted with multiSelectedColor. The first
        /// and last entries define the area that opens the batch combo.
        /// </summary>
        List<TreeListViewItem> selectedRows = new List<TreeListViewItem>();

        Color defaultColor = Color.FromArgb(255, 255, 255);

        Color multiSelectedColor = Color.FromArgb(99, 184, 255);

        private bool isBatchSelectable = false;

        /// <summary>
        /// Point of the click that opened the batch combo. Its X picks the column that BatchModify
        /// and GetIntersectItems edit in each selected row.
        /// </summary>
        Point mousePt = Point.Empty;

        /// <summary>
        /// The single row highlighted by the last plain click, so that a handle press can restore
        /// its colour.
        /// </summary>
        List<TreeListViewItem> preSelectRows = new List<TreeListViewItem>();

        #endregion

        /// <summary>
        /// InitializeComponent must run before the aliases and m_oldColor are read, because it
        /// creates the controls. The list contents are built later, in Step2_Load.
        /// </summary>
        public Step2()
        {
            InitializeComponent();
            this.Load += new EventHandler(Step2_Load);
            treeListViewAll = treeListViewNORMERIXType;
            treeListViewUnMapped = treeListViewNoMatch;
            // Keeps the button's initial colour so that turning the 3D toggle off can restore it.
            m_oldColor = m_btnThreeDim.BackColor;
        }

        /// <summary>
        /// resize
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // The floating editors sit at absolute positions over list cells, so they are hidden
            // whenever the layout changes.
            m_cbNormerixType.Visible = false;
            m_tbName.Visible = false;
            base.OnResize(e);
        }

        /// <summary>
        /// Runs on Load, and again from DoShow and ObtainExportElement. initUI must run first: it
        /// builds the unconverted list, fills concGrades and points curTreeListView at that list
        /// before the full list is built.
        /// </summary>
        public void Step2_Load(object sender, EventArgs e)
        {
            //初始化事件------------------------------
            //双击
            this.treeListViewNORMERIXType.DoubleClick += new EventHandler(this.treeListView_DClick);
            this.treeListViewNoMatch.DoubleClick += new EventHandler(this.treeListView_DClick);

            //开始选择
            this.m_cbNormerixType.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            this.m_cbNormerixType.SelectedValueChanged += new EventHandler(this.comboBox1_SelectedValueChanged);
            this.m_cbNormerixType.LostFocus += new EventHandler(this.comboBox1_LostFocus);
            this.m_cbNormerixType.Visible = false;

            this.m_tbName.Leave += new EventHandler(this.tbName_LostFocus);
            this.m_tbName.Visible = false;

            //开始拖动
            this.treeListViewNORMERIXType.BeginDrag += treeListView1_BeginDrag;
            this.treeListViewNORMERIXType.BeginScroll += treeListView1_BeginScroll;

            this.treeListViewNoMatch.BeginDrag += treeListView1_BeginDrag;
            this.treeListViewNoMatch.BeginScroll += treeListView1_BeginScroll;

            //鼠标移动
            this.treeListViewNORMERIXType.MouseMove += treeListView_MouseMove;
            this.treeListViewNoMatch.MouseMove += treeListView_MouseMove;

            //在此控件上按下
            this.treeListViewNORMERIXType.MouseDown += treeListView_MouseDown;
            this.treeListViewNoMatch.MouseDown += treeListView_MouseDown;

            //鼠标释放
            this.treeListViewNORMERIXType.MouseUp += treeListView_MouseUp;
            this.treeListViewNoMatch.MouseUp += treeListView_MouseUp;

            //名称输入框回车键
            this.m_tbName.KeyPress += new KeyPressEventHandler(this.tbName_KeyPress);

            initUI();

            initTreelistViewNORMERIXType();

            // When nothing is unconverted, the control switches to the full list. Checking the
            // radio button does not raise its Click event, so the handler is called directly.
            if (this.treeListViewNoMatch.Items.Count == 0)
            {
                this.radioAll.Checked = true;
                radioAll_Click(sender, e);
            }

            // Starts with the text placeholder shown and both preview surfaces hidden, matching
            // the toggle being off.
            m_richTextBox.Visible = true;
            pictureBox1.Visible = false;
            m_elementHost.Visible = false;
        }

        private void treeListView_DClick(object sender, EventArgs e)
        {
            isDClick = true;
            // The synthetic arguments carry sClickPt, so ClickSymbolName can test whether the
            // double click landed inside the name area.
            ClickSymbolName(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, sClickPt.X, sClickPt.Y, 0));
        }

        private void tbName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the character Enter produces in KeyPress. It commits through the same path
            // as leaving the box.
            if (e.KeyChar == '\r')
            {
                if (isNameEditable)
                {
                    tbName_LostFocus(this, new EventArgs());
                }

                isNameEditable = false;
            }
        }

        /// <summary>
        /// Sends one of three fixed tracking codes, chosen by the column last edited through
        /// treeIndex: type (0), category (2) or any other value.
        /// </summary>
        private void SendChangeTrackingInfo(RevitData rData)
        {
            if (treeIndex == 0)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(rData.Document, "20406", "", "");
            }
            else if (treeIndex == 2)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(rData.Document, "20405", "", "");
            }
            else
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(rData.Document, "20407", "", "");
            }
        }

        #region 拖拽相关

        /// <summary>
        /// 消除拖拽边框
        /// </summary>
        /// <param name="dragCell"></param>
        private void RevertFrame(Rectangle dragCell)
        {
            // Paints over the rectangle in WhiteSmoke rather than invalidating it, which erases
            // the dashed frame by overdrawing. An empty rectangle draws nothing.
            if (!dragCell.IsEmpty)
            {
                //清除上次选框
                System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(Color.WhiteSmoke);
                System.Drawing.Pen pen = new Pen(b);
                pen.Width = 1;

                Graphics g = curTreeListView.CreateGraphics();
                g.DrawRectangle(pen, dragCell);
            }
        }

        /// <summary>
        /// Builds a frame with the start cell's X and width, running from the top of the start cell
        /// to the bottom of the end cell. Start Y 100 and end Y 160, both 20 high, give height 160
        /// + 20 - 100 = 80. An end cell above the start gives a height of 0 or less and an empty
        /// result, so upward drags are not framed.
        /// </summary>
        private Rectangle GetDragCell(Rectangle startCell, Rectangle endCell)
        {
            int width = startCell.Width;
            int height = endCell.Y + endCell.Height - startCell.Y;

            if (height <= 0)
            {
                return Rectangle.Empty;
            }

            Rectangle dragCell = new Rectangle(startCell.X, startCell.Y, width, height);

            return dragCell;
        }

        /// <summary>
        /// Erases the previous frame and stores the new one in drawCellBound. With isUp false the
        /// new frame is drawn dashed in blue; with isUp true it is erased instead, which clears the
        /// frame on release. Exceptions from drawing are swallowed.
        /// </summary>
        private void DrawFrame(Rectangle startCell, Rectangle endCell, bool isUp = false)
        {
            try
            {
                RevertFrame(drawCellBound);

                //不能拖拽自身
                Rectangle dragCell = GetDragCell(startCell, endCell);

                // Nothing is drawn for an empty frame, and drawCellBound keeps its previous value.
                if (Rectangle.Empty == dragCell)
                {
                    return;
                }

                drawCellBound = dragCell;  //鼠标释放的时候使用

                //获取高度
                SolidBrush b = new SolidBrush(Color.Blue);
                Pen pen = new Pen(b);
                pen.Width = 1;

                if (!isUp)
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                    Graphics g = curTreeListView.CreateGraphics();
                    g.DrawRectangle(pen, drawCellBound);
                }
                else
                {
                    RevertFrame(drawCellBound);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取指定鼠标位置项
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="isValid"></param>
        /// <returns></returns>
        private TreeListViewItem GetCurPositionItem(Point pt, ref bool isValid)
        {
            //获取pt处项
            TreeListViewItem curItem = curTreeListView.GetItemAt(pt);

            if (curItem == null)
            {
                return null;
            }

            if (curItem.ChildrenCount > 0)
            {
                isValid = false;
            }
            else
            {
                isValid = true;
            }

            return curItem;
        }

        /// <summary>
        /// Maps an X position to an editable column from cumulative header widths measured from the
        /// row's X. Columns 0 and 1 are not editable and give -1. With the designer widths 190 and
        /// 120 and the default 60 for the other columns, a row at X 0 maps 310-370 to column 2,
        /// 370-430 to column 3 and 430-490 to column 4. X 400 therefore gives 3 with frontWidth
        /// 370. A shared edge such as 370 falls to the lower column because that test comes first.
        /// </summary>
        private int GetColumnIndex(TreeListViewItem item, int pointX, ref int frontWidth)
        {
            int columnIndex = -1;

            Rectangle selectItemBound = item.Bounds;

            int firCell = curTreeListView.Columns[0].Width + curTreeListView.Columns[1].Width;

            int secCell = firCell + curTreeListView.Columns[2].Width;

            int thiCell = secCell + curTreeListView.Columns[3].Width;

            if ((pointX >= selectItemBound.X + firCell) && (pointX <= (selectItemBound.X + secCell)))
            {
                columnIndex = 2;
                frontWidth = firCell;
            }
            else if ((pointX >= selectItemBound.X + secCell) && (pointX <= (selectItemBound.X + thiCell)))
            {
                columnIndex = 3;
                frontWidth = secCell;
            }
            else if ((pointX >= selectItemBound.X + thiCell) && (pointX <= (selectItemBound.X + thiCell + curTreeListView.Columns[4].Width)))
            {
                columnIndex = 4;
                frontWidth = thiCell;
            }

            return columnIndex;
        }

        /// <summary>
        /// 获取指向单元格区域
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private Rectangle GetCurCellBounds(TreeListViewItem item, Point pt, ref int columnIndex)
        {
            if (item == null)
            {
                return Rectangle.Empty;
            }

            Rectangle curCell = item.Bounds;

            int frontWidth = 0;

            columnIndex = GetColumnIndex(item, pt.X, ref frontWidth);

            if (-1 == columnIndex) //未找到
            {
                return Rectangle.Empty;
            }

            Rectangle dragCell = new Rectangle();
            dragCell.X = curCell.X + frontWidth;
            dragCell.Y = curCell.Y;
            dragCell.Width = curTreeListView.Columns[columnIndex].Width;
            dragCell.Height = curCell.Height;

            return dragCell;
        }

        /// <summary>
        /// 修改鼠标形状
        /// </summary>
        private void ChangeMouseShape(Rectangle curBound, Point pt)
        {
            // The handle is the 5-by-5 square at the cell's bottom-right corner. Entering it hides
            // the combo so that the drag is not covered by an open editor.
            int disCorner = 5;

            #region Down
            if (pt.X >= curBound.X + curBound.Width - disCorner && (pt.X <= curBound.X + curBound.Width)
                && pt.Y >= curBound.Y + curBound.Height - disCorner && (pt.Y <= curBound.Y + curBound.Height))
            {
                this.m_cbNormerixType.Visible = false;
                this.Cursor = changedCursor;
            }
            #endregion
            else
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Returns the last direct child, or the item itself when it has no children.
        /// </summary>
        private TreeListViewItem GetLastItem(TreeListViewItem item)
        {
            TreeListViewItem lastItem = item;

            if (item.ChildrenCount > 0)
            {
                foreach (TreeListViewItem childItem in item.Items)
                {
                    lastItem = childItem;
                }
            }

            return lastItem;
        }

        /// <summary>
        /// Returns null for an empty collection.
        /// </summary>
        private TreeListViewItem GetLastItem(TreeListViewItemCollection items)
        {
            TreeListViewItem lastItem = null;

            foreach (TreeListViewItem childItem in items)
            {
                lastItem = childItem;
            }

            return lastItem;
        }

        /// <summary>
        /// 根据鼠标按下构件节点获取可是范围
        /// </summary>
        /// <param name="downItem"></param>
        /// <param name="curMoveItem"></param>
        /// <param name="cellBound"></param>
        /// <returns></returns>
        private Rectangle GetMouseMoveBound(TreeListViewItem downItem, TreeListViewItem curMoveItem, Rectangle cellBound)
        {
            int x = cellBound.Y;
            if (cellBound.Y < 24)
            {
                x = 24;
            }

            Rectangle moveBound = new Rectangle(cellBound.X, x, cellBound.Width, cellBound.Height);

            // downItem is a type row, so Parent.Parent is its category row, whose families and
            // type rows bound the drag.
            TreeListViewItem parentItem = downItem.Parent.Parent;


            if (parentItem != null)
            {
                if (parentItem.ChildrenCount > 0)
                {
                    TreeListViewItem LastRevitDataItem = GetLastItem(parentItem);  //最后一个RevitData节点
                    if (LastRevitDataItem != null)
                    {
                        if (LastRevitDataItem.ChildrenCount > 0)
                        {
                            TreeListViewItem lastSymbolItem = GetLastItem(LastRevitDataItem);
                            moveBound.Height = lastSymbolItem.Bounds.Y + lastSymbolItem.Bounds.Height - moveBound.Y;
                        }
                        else
                        {
                            moveBound.Height = LastRevitDataItem.Bounds.Y + LastRevitDataItem.Bounds.Height - moveBound.Y;
                        }

                        if (moveBound.Height > curTreeListView.Height)
                        {
                            moveBound.Height = curTreeListView.Height;
                        }
                    }
                }
            }

            // Cursor.Clip expects screen coordinates, while the row bounds are in list client
            // coordinates.
            moveBound = curTreeListView.RectangleToScreen(moveBound);
            return moveBound;
        }
        #endregion

        #region 刷新未转换
        /// <summary>
        /// 获取构件的数据库数据
        /// </summary>
        /// <param name="applyItem"></param>
        /// <param name="curTypeDic"></param>
        /// <param name="normerixCategories"></param>
        /// <returns></returns>
        private bool GetCurItemData(TreeListViewItem applyItem, ref Dictionary<string, List<string>> curTypeDic, ref List<string> normerixCategories)
        {
            if (null == applyItem.Parent)
            {
                return false;
            }

            var refItem = applyItem.Parent.Parent;
            if (refItem == null || applyItem.Tag == null) return false;

            RevitData refRevitData = RevitModel.Current().RevitDataCollection[0];

            HashSet<string> hSet = RevitController.GetCanBeNORMERIXType(refItem.Text, applyItem.Tag as FamilyTag, refRevitData);

            if (hSet.Count == 0)
            {
                hSet.Add((applyItem as TreeListViewItem).SubItems[3].Text);
            }

            foreach (string str in hSet)
            {
                bool blstrueorfalse = false;
                string curCategory = Utility.GetNormerixCategory(str, ref blstrueorfalse);
                if (curTypeDic.ContainsKey(curCategory))
                {
                    curTypeDic[curCategory].Add(str);
                }
                else
                {
                    List<string> lst = new List<string>();
                    lst.Add(str);
                    curTypeDic[curCategory] = lst;
                }

                if (!normerixCategories.Contains(curCategory))
                {
                    normerixCategories.Add(curCategory);
                }
            }

            return true;
        }

        /// <summary>
        /// Recomputes the grade cell after a type or category change. The flag from
        /// GetNormerixCategory decides whether the type takes a grade at all, and "砌体墙" never does.
        /// The grade is matched against the type name, then the first element's material, then the
        /// type text. When none match, batch mode uses the first grade and single edits copy the
        /// drag start row's grade, or the first grade when that is empty. Exceptions are swallowed.
        /// </summary>
        private void ConcGradeChange(TreeListViewItem applyItem)
        {
            try
            {
                bool blstrueorfalse = false;

                RevitData refRevitData = RevitModel.Current().RevitDataCollection[0];

                FamilyTag symbolTag = applyItem.Tag as FamilyTag;

                string curCategory = Utility.GetNormerixCategory(applyItem.SubItems[3].Text, ref blstrueorfalse);

                // Clearing rather than keeping the old grade leaves no stale grade once a row
                // moves to a type without one.
                if (!blstrueorfalse || applyItem.SubItems[3].Text.CompareTo("砌体墙") == 0)  //不是混凝土和砖 则转换值为null 
                {
                    applyItem.SubItems[4].Text = "";

                }
                else
                {
                    HashSet<Element> hSet = new HashSet<Element>();

                    hSet = refRevitData.SymbolTable[symbolTag];

                    //限制自定义点构件
                    string str = "";
                    if (hSet.Count > 0)
                    {
                        str = Revit2GFCCore.ElementTransformation.ElementTransUtility.GetMaterial(hSet.First());
                    }

                    //优先匹配族名称(如：C25砼墙)，然后是revit原材质(如：C40混凝土)，再者是GLD中间列构件类型名称(如：C10混凝土墙)
                    string refTxt = Utility.MatchConcGrade(symbolTag.Name, concGrades);
                    if (string.IsNullOrEmpty(refTxt))
                    {
                        refTxt = Utility.MatchConcGrade(str, concGrades);
                        if (string.IsNullOrEmpty(refTxt))
                        {
                            refTxt = Utility.MatchConcGrade(applyItem.SubItems[3].Text);
                            if (string.IsNullOrEmpty(refTxt))
                            {
                                //如果批量选择，那么就转化成第一个
                                if (isBatchSelectable)
                                {
                                    refTxt = concGrades.First();
                                }
                                else
                                {
                                    //使族类型联动
                                    if (string.IsNullOrEmpty(preItem.SubItems[4].Text))
                                    {
                                        refTxt = concGrades.First();
                                    }
                                    else
                                    {
                                        refTxt = preItem.SubItems[4].Text;
                                    }
                                }
                            }
                        }
                    }

                    // For a custom category the grade is kept only when the material or type name
                    // contains one of the two concrete words tested here. Otherwise the cell is
                    // cleared even if a grade matched.
                    if (curCategory.Contains("自定义"))
                    {
                        if (!str.Contains("混凝土") && !str.Contains("砼") && !symbolTag.Name.Contains("混凝土") && !symbolTag.Name.Contains("砼"))
                        {
                            refTxt = "";
                        }
                    }

                    applyItem.SubItems[4].Text = refTxt;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a type value (column 3). The value is accepted only when it appears in one of
        /// the candidate category lists, and values outside every list are ignored. On a match the
        /// category cell becomes that list's key, the row is collapsed (GetTransTrackingInfo reads
        /// collapsed as manually changed), the grade is recomputed and the row is synced into the
        /// other list.
        /// </summary>
        private void RefreshNormerixType(TreeListViewItem applyItem, string applyValue)
        {
            try
            {

                //获取需要的数据
                RevitData refRevitData = RevitModel.Current().RevitDataCollection[0];
                List<String> normerixCategories = new List<String>();
                Dictionary<String, List<String>> typeDic = new Dictionary<string, List<string>>();

                bool isSuc = GetCurItemData(applyItem, ref typeDic, ref normerixCategories);

                if (!isSuc)
                {
                    return;
                }

                string curType = applyItem.SubItems[3].Text;

                foreach (KeyValuePair<string, List<string>> curKvp in typeDic)
                {
                    if (!curKvp.Value.Contains(applyValue))
                    {
                        continue;
                    }

                    applyItem.SubItems[2].Text = curKvp.Key;

                    applyItem.SubItems[3].Text = applyValue;

                    applyItem.IsExpanded = false;  //刷新树节点状态

                    SendChangeTrackingInfo(refRevitData);
                    ConcGradeChange(applyItem);

                    //刷新GLDtreeListView
                    if (pageIndex == 0)
                    {
                        Utility.SyncData(treeListViewNORMERIXType, refRevitData, applyItem);
                    }
                    else
                    {
                        Utility.SyncData(treeListViewNoMatch, refRevitData, applyItem);
                    }

                    break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a category value (column 2) if it is among the row's candidate categories. When
        /// the current type does not belong to the new category, a replacement is derived from the
        /// first element with the same keyword rules GetRowData uses, including the wall check and
        /// ReAssignNormerixType. It is used only if it belongs to the new category. Otherwise batch
        /// mode takes the category's first type and single edits copy the drag start row's type.
        /// </summary>
        private void RefreshNormerixCategory(TreeListViewItem applyItem, string applyValue)
        {
            try
            {

                //获取需要的数据
                RevitData refRevitData = RevitModel.Current().RevitDataCollection[0];
                List<String> normerixCategories = new List<String>();
                Dictionary<String, List<String>> typeDic = new Dictionary<string, List<string>>();

                bool isSuc = GetCurItemData(applyItem, ref typeDic, ref normerixCategories);

                if (!isSuc)
                {
                    return;
                }

                string curType = applyItem.SubItems[3].Text;

                if (!normerixCategories.Contains(applyValue))
                {
                    return;
                }

                applyItem.SubItems[2].Text = applyValue;

                applyItem.IsExpanded = false;  //刷新树节点状态

                SendChangeTrackingInfo(refRevitData);

                if (typeDic.ContainsKey(applyValue))
                {
                    if (!typeDic[applyValue].Contains(curType))
                    {
                        FamilyTag refSymbolTag = (applyItem as TreeListViewItem).Tag as FamilyTag;

                        String newType = String.Empty;

                        if (refRevitData.SymbolTable.ContainsKey(refSymbolTag))
                        {
                            if (refRevitData.SymbolTable[refSymbolTag].Count > 0)
                            {
                                HashSet<Element> refHset = refRevitData.SymbolTable[refSymbolTag];

                                Element refElem = refHset.ElementAt(0);

                                var tmpFamilyTag = RevitController.Family(refElem);

                                var tmpCategoryTag = RevitController.Category(refElem);

                                var additionalClasses = new HashSet<string>();

                                if (refRevitData.AdditionalTable.ContainsKey(refSymbolTag))
                                    additionalClasses = refRevitData.AdditionalTable[refSymbolTag];

                                newType = KeywordUtil.GetNORMERIXType(tmpCategoryTag.Name, tmpFamilyTag.Name,
                                    refSymbolTag.Name, additionalClasses.ToArray());

                                // Passes the row's material cell (sub-item 1) as the material, so
                                // the wall choice uses what the row shows rather than a fresh
                                // material read.
                                GetWallNormerixType(tmpFamilyTag.Name, refSymbolTag.Name, applyItem.SubItems[1].Text, ref newType);

                                ElementTransUtility.ReAssignNormerixType(refElem, refSymbolTag.Name, tmpFamilyTag.Name, ref newType);
                            }
                        }

                        if (!string.IsNullOrEmpty(newType) && typeDic[applyValue].Contains(newType))
                        {
                            (applyItem as TreeListViewItem).SubItems[3].Text = newType;
                        }
                        else
                        {
                            //批量选择更改第一项
                            if (isBatchSelectable)
                            {
                                (applyItem as TreeListViewItem).SubItems[3].Text = typeDic[applyValue].First();
                            }
                            else
                            {
                                //使族类型联动
                                (applyItem as TreeListViewItem).SubItems[3].Text = preItem.SubItems[3].Text;
                            }
                        }
                    }

                    // The grade is recomputed after the type so that it reflects the final type,
                    // whichever way that type was chosen.
                    ConcGradeChange(applyItem);

                    //刷新GLDtreeListView
                    if (pageIndex == 0)
                    {
                        Utility.SyncData(treeListViewNORMERIXType, refRevitData, applyItem);
                    }
                    else
                    {
                        Utility.SyncData(treeListViewNoMatch, refRevitData, applyItem);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Routes one value to the column it belongs to. Null rows, empty values and values equal
        /// to the current cell are skipped, so a drag over rows that already hold the value sends
        /// no tracking event.
        /// </summary>
        private void RefreshColumnValue(TreeListViewItem applyItem, string applyValue, int columnIndex)
        {
            if (applyItem == null || String.IsNullOrEmpty(applyValue))
            {
                return;
            }

            string columnValue = applyItem.SubItems[columnIndex].Text;

            if (columnValue.CompareTo(applyValue) == 0)
            {
                return;
            }

            switch (columnIndex)
            {
                case 2:
                    RefreshNormerixCategory(applyItem, applyValue);
                    break;
                case 3:
                    RefreshNormerixType(applyItem, applyValue);
                    break;
                case 4:
                    // gtypeName is the old grade, captured before either branch below overwrites
                    // the cell.
                    string gtypeName = (applyItem as TreeListViewItem).SubItems[columnIndex].Text;

                    bool blstrueorfalse = false;

                    RevitData refRevitData = RevitModel.Current().RevitDataCollection[0];

                    // Grades are written only for custom categories, or for types that take a
                    // grade other than "砌体墙". Other rows keep their grade cell unchanged.
                    string originalValue = Utility.GetNormerixCategory(applyItem.SubItems[3].Text, ref blstrueorfalse);
                    if (originalValue.Contains("自定义"))
                    {
                        (applyItem as TreeListViewItem).SubItems[columnIndex].Text = applyValue;

                        if (applyValue.CompareTo(gtypeName) != 0)
                        {
                            applyItem.IsExpanded = false;  //刷新树节点状态

                            SendChangeTrackingInfo(refRevitData);
                        }
                    }

                    if (blstrueorfalse && applyItem.SubItems[3].Text.CompareTo("砌体墙") != 0)
                    {
                        String concGrade = applyValue;      //需要设置的强度等级

                        if (concGrade.CompareTo(gtypeName) != 0)
                        {
                            applyItem.IsExpanded = false;  //刷新树节点状态

                            SendChangeTrackingInfo(refRevitData);
                        }

                        (applyItem as TreeListViewItem).SubItems[columnIndex].Text = concGrade;
                    }

                    break;
            }
        }

        /// <summary>
        /// Copies the dragged value into the rows after preItem, up to and including posItem,
        /// walking the type rows of posItem's category in display order. For rows A, B, C and D, a
        /// drag from B to D updates C and D. If posItem comes before preItem, the end is reached
        /// first and nothing is written. The column comes from the start cell's X midpoint, so
        /// every row is edited in the start column.
        /// </summary>
        private void BatchRefresh(string applyValue)
        {
            bool isBegin = false;

            bool isEnd = false;

            TreeListViewItem leftCell = this.posItem.Parent.Parent;

            if (leftCell != null)
            {
                if (leftCell.ChildrenCount > 0)
                {
                    foreach (TreeListViewItem item in (leftCell.Items))
                    {
                        foreach (TreeListViewItem symbolItem in item.Items)
                        {
                            // Returning when posItem was reached on the previous row makes posItem
                            // inclusive. A drag onto the start row itself ends immediately.
                            if (isEnd || (this.preItem == this.posItem))
                            {
                                return;
                            }

                            if (symbolItem == this.preItem)
                            {
                                isBegin = true;
                            }
                            else if (symbolItem == this.posItem)
                            {
                                isEnd = true;
                            }

                            if (isBegin)
                            {
                                if (symbolItem == this.preItem)
                                {
                                    continue;
                                }

                                int firCell = 0;

                                int columnIndex = GetColumnIndex(symbolItem, this.preBounds.X + this.preBounds.Width / 2, ref firCell);

                                if (-1 == columnIndex) //未找到
                                {
                                    continue;
                                }

                                RefreshColumnValue(symbolItem, applyValue, columnIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after auto-scrolling moves the rows. It hit-tests again under the mouse, moves
        /// preBounds.Y to the start row's new position, updates posItem and recomputes the clip. An
        /// empty result, with an arrow cursor, means no editable cell is under the mouse.
        /// </summary>
        private Rectangle ReSetCellBound(MouseEventArgs e)
        {
            bool IsValid = true;

            TreeListViewItem curItem = GetCurPositionItem(e.Location, ref IsValid);

            if (null == curItem)
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                return Rectangle.Empty;
            }

            int columnIndex = 0;

            Rectangle cellBound = GetCurCellBounds(curItem, e.Location, ref columnIndex);

            if (cellBound.IsEmpty)
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                return Rectangle.Empty;
            }

            if (null == this.preItem)
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                return Rectangle.Empty;
            }

            this.preBounds.Y = this.preItem.Bounds.Y;

            this.posItem = curItem;

            Cursor.Clip = GetMouseMoveBound(this.preItem, curItem, this.preBounds);

            return cellBound;
        }
        #endregion
        /// <summary>
        /// 获取最后的构件节点
        /// </summary>
        /// <param name="treeLastItem"></param>
        /// <returns></returns>
        private TreeListViewItem GetLastSymbolItem(TreeListViewItem treeLastItem)
        {
            if (treeLastItem.ChildrenCount > 0)
            {
                TreeListViewItem lastCategory = GetLastItem(treeLastItem);
                return GetLastSymbolItem(lastCategory);
            }
            else
            {
                return treeLastItem;
            }
        }

        #region 鼠标行为
        /// <summary>
        /// While dragging, the list scrolls when the cell under the mouse is within 20 pixels of
        /// the bottom or its top is at 40 or above. The old frame is erased first because scrolling
        /// moves the pixels it was drawn on. The dashed frame is then redrawn from the start cell
        /// to the current cell. When not dragging, only non-empty cells offer the corner handle.
        /// </summary>
        void treeListView_MouseMove(object sender, MouseEventArgs e)
        {
            bool IsValid = true;

            TreeListViewItem curItem = GetCurPositionItem(e.Location, ref IsValid);

            if (null == curItem)
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                return;
            }

            int columnIndex = 0;

            Rectangle cellBound = GetCurCellBounds(curItem, e.Location, ref columnIndex);

            if (cellBound.IsEmpty)
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                return;
            }

            #region 拖动相关

            if (this.mouseIsDown)
            {
                #region 拖动中位置提前刷新

                // Scroll runs before ReSetCellBound because the cell under a stationary mouse
                // changes once the rows move.
                if (cellBound.Y + cellBound.Height > this.curTreeListView.Size.Height - 20)
                {
                    //上一个位置线条先擦掉
                    Rectangle dragCell = GetDragCell(this.preBounds, this.posBounds);

                    if (Rectangle.Empty == dragCell)
                    {
                        this.Cursor = System.Windows.Forms.Cursors.Arrow;
                        return;
                    }

                    RevertFrame(dragCell);

                    this.curTreeListView.Scroll(0, 15);

                    Rectangle tmpBound = ReSetCellBound(e);

                    if (Rectangle.Empty != tmpBound)
                    {
                        cellBound = tmpBound;
                    }
                }
                else if (!(cellBound.Y > 40))
                {
                    //上一个位置线条先擦掉
                    Rectangle dragCell = GetDragCell(this.preBounds, this.posBounds);

                    if (Rectangle.Empty == dragCell)
                    {
                        this.Cursor = System.Windows.Forms.Cursors.Arrow;
                        return;
                    }

                    RevertFrame(dragCell);

                    this.curTreeListView.Scroll(0, -15);


                    Rectangle tmpBound = ReSetCellBound(e);

                    if (Rectangle.Empty != tmpBound)
                    {
                        cellBound = tmpBound;
                    }
                }

                #endregion

                this.posBounds = cellBound;

                if (Rectangle.Empty != preBounds && Rectangle.Empty != this.posBounds)
                {
                    DrawFrame(this.preBounds, this.posBounds, false);
                }
            }
            #endregion

            else
            {
                // columnIndex is between 2 and 4 here, because GetCurCellBounds returned a
                // non-empty cell.
                string tmp = curItem.SubItems[columnIndex].Text;

                if (!String.IsNullOrEmpty(tmp))
                {
                    ChangeMouseShape(cellBound, e.Location);
                }
                else
                {
                    this.Cursor = System.Windows.Forms.Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// A press below the bottom row clears any multi-selection. A drag starts only when the
        /// press is on the corner handle (cursor equals changedCursor). Any other press empties
        /// preBounds and returns, which stops the following MouseUp from copying anything.
        /// </summary>
        void treeListView_MouseDown(object sender, MouseEventArgs e)
        {
            TreeListViewItem lastItem = GetLastItem(curTreeListView.Items);
            if (lastItem != null)
            {
                TreeListViewItem lastSymbolItem = GetLastSymbolItem(lastItem);

                if (lastSymbolItem != null)
                {
                    // A bottom row with zero-size bounds is not laid out, for example under a
                    // collapsed parent, so its parent's bounds are used to find where the rows
                    // end.
                    if (lastSymbolItem.Bounds.Width == 0 && lastSymbolItem.Bounds.Height == 0)
                    {
                        lastSymbolItem = lastSymbolItem.Parent;
                    }

                    if (lastSymbolItem != null && (lastSymbolItem.Bounds.Y + lastSymbolItem.Bounds.Height < e.Location.Y))
                    {
                        ResetToDefaultColor();
                        isBatchSelectable = false;
                        mousePt = Point.Empty;
                        if (this.curItem != null)
                        {
                            this.curItem.BackColor = defaultColor;
                        }
                    }
                }
            }
            RevertFrame(drawCellBound);

            if (this.Cursor == this.changedCursor)
            {
                foreach (TreeListViewItem item in preSelectRows)
                {
                    item.BackColor = defaultColor;
                }

                ResetToDefaultColor();
                isBatchSelectable = false;
                mousePt = Point.Empty;

                this.m_cbNormerixType.Visible = false;
            }
            else
            {
                preBounds = Rectangle.Empty;
                return;
            }

            bool IsValid = true;

            TreeListViewItem curItem = GetCurPositionItem(e.Location, ref IsValid);

            // Drags start only from type rows with a name and an editable cell, so group rows
            // cannot be used as a value source.
            if (null == curItem || (!IsValid))
            {
                preBounds = Rectangle.Empty;
                return;
            }

            if (string.IsNullOrEmpty(curItem.Text))
            {
                preBounds = Rectangle.Empty;
                return;
            }

            int columnIndex = 0;

            Rectangle cellBound = GetCurCellBounds(curItem, e.Location, ref columnIndex);

            if (cellBound.IsEmpty)
            {
                preBounds = Rectangle.Empty;
                return;
            }

            dragValue = curItem.SubItems[columnIndex].Text;

            this.mouseIsDown = true;

            this.preBounds = cellBound;

            this.preItem = curItem;

            // Capturing the mouse keeps MouseMove and MouseUp coming to this list while the
            // pointer moves across rows.
            this.curTreeListView.Capture = true;

            this.DrawFrame(cellBound, cellBound, false);

            Cursor.Clip = GetMouseMoveBound(curItem, null, cellBound);
        }

        /// <summary>
        /// Ends the drag, releases the clip and applies dragValue through BatchRefresh when both
        /// the start and end cells are known.
        /// </summary>
        void treeListView_MouseUp(object sender, MouseEventArgs e)
        {
            this.mouseIsDown = false;

            this.Cursor = System.Windows.Forms.Cursors.Arrow;

            Cursor.Clip = Rectangle.Empty;

            bool IsValid = true;

            TreeListViewItem curItem = GetCurPositionItem(e.Location, ref IsValid);

            if ((null == curItem) || (!IsValid))
            {
                //有可能向上超出border
                Point newPt = new Point(e.Location.X, e.Location.Y - this.preBounds.Height);

                curItem = GetCurPositionItem(newPt, ref IsValid);

                if (null == curItem || (!IsValid))
                {
                    return;
                }
            }

            int columnIndex = 0;

            Rectangle cellBound = GetCurCellBounds(curItem, e.Location, ref columnIndex);

            if (cellBound.IsEmpty)
            {
                return;
            }

            this.posBounds = cellBound;

            this.posItem = curItem;

            if (Rectangle.Empty != this.preBounds && Rectangle.Empty != this.posBounds)
            {
                // DrawFrame is called with isUp true so that the final frame is erased instead of
                // left on screen.
                BatchRefresh(dragValue);
                this.curTreeListView.Capture = true;
                this.DrawFrame(this.preBounds, this.posBounds, true);
            }

        }
        #endregion

        #region 多行选择刷新未转换

        /// <summary>
        /// A single entry does not count as a multi-selection, so a plain highlighted row never
        /// turns on batch editing.
        /// </summary>
        private bool IsMultiRowSelected()
        {
            if (selectedRows != null && selectedRows.Count > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Spans only the editable columns 2 to 4 of the row, so clicks on the name or material of
        /// a selected row do not open the batch combo.
        /// </summary>
        private Rectangle GetCurRowSelectedBound(TreeListViewItem selectItem)
        {
            Rectangle selectInfoBound = selectItem.Bounds;

            int firstToSecCell = curTreeListView.Columns[0].Width + curTreeListView.Columns[1].Width;

            int selectWidth = curTreeListView.Columns[2].Width + curTreeListView.Columns[3].Width + curTreeListView.Columns[4].Width;

            Rectangle selectedRowBound = new Rectangle();

            selectedRowBound.X = selectInfoBound.X + firstToSecCell;
            selectedRowBound.Y = selectInfoBound.Y;
            selectedRowBound.Width = selectWidth;
            selectedRowBound.Height = selectInfoBound.Height;

            return selectedRowBound;
        }

        /// <summary>
        /// 判断鼠标是否属于已选择区域
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private bool IsContainCurrentRow(Point pt)
        {
            if (selectedRows != null && selectedRows.Count > 1)
            {
                TreeListViewItem firstItem = selectedRows.First();

                Rectangle firstBound = GetCurRowSelectedBound(firstItem);

                TreeListViewItem lastItem = selectedRows.Last();

                Rectangle lastBound = GetCurRowSelectedBound(lastItem);

                Rectangle selectedRectangle = new Rectangle();

                selectedRectangle.X = firstBound.X;
                selectedRectangle.Y = firstBound.Y;
                selectedRectangle.Width = firstBound.Width;
                selectedRectangle.Height = lastBound.Height + lastBound.Y - firstBound.Y;

                if (selectedRectangle.Contains(pt.X, pt.Y))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Colours are reset only for a real multi-selection. A single entry is left in the list
        /// and keeps its colour.
        /// </summary>
        private void ResetToDefaultColor()
        {
            if (IsMultiRowSelected())
            {
                foreach (TreeListViewItem item in selectedRows)
                {
                    item.BackColor = defaultColor;
                }

                selectedRows.Clear();
            }
        }

        /// <summary>
        /// Replaces the previous batch set with the list's current selection, but only when more
        /// than one row is selected.
        /// </summary>
        private void GetSelectedRows()
        {
            if (curTreeListView.SelectedItems.Count > 1)
            {
                ResetToDefaultColor();

                foreach (TreeListViewItem item in curTreeListView.SelectedItems)
                {
                    item.BackColor = multiSelectedColor;
                    selectedRows.Add(item);
                }
            }
        }

        /// <summary>
        /// Narrows the running set of allowed types. The first category list that holds the row's
        /// current type is intersected with the set, and a null set (the first row) is initialised
        /// by copying it. Lists [A, B, C] and [B, C, D] leave [B, C]. Rows whose current type is in
        /// no list leave the set unchanged.
        /// </summary>
        private void GetNormerixTypeIntersectItems(Dictionary<string, List<string>> curTypeDic, string curItemTxt, ref List<string> intersectItems)
        {
            foreach (KeyValuePair<string, List<string>> curKvp in curTypeDic)
            {
                if (curKvp.Value.Contains(curItemTxt))
                {
                    if (intersectItems == null)
                    {
                        intersectItems = new List<string>();

                        foreach (string curStr in curKvp.Value)
                        {
                            intersectItems.Add(curStr);
                        }
                    }
                    else
                    {
                        List<string> curlst = new List<string>();

                        foreach (string curStr in curKvp.Value)
                        {
                            if (intersectItems.Contains(curStr))
                            {
                                curlst.Add(curStr);
                            }
                        }

                        intersectItems.Clear();

                        intersectItems.AddRange(curlst);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Same narrowing for categories. Disjoint category sets leave an empty, non-null list,
        /// which still opens an empty combo.
        /// </summary>
        private void GetNormerixCategoryIntersectItems(List<string> normerixCategories, ref List<string> intersectItems)
        {
            if (intersectItems == null)
            {
                intersectItems = new List<string>();

                foreach (string str in normerixCategories)
                {
                    intersectItems.Add(str);
                }
            }
            else
            {
                List<string> curlst = new List<string>();

                foreach (string curStr in normerixCategories)
                {
                    if (intersectItems.Contains(curStr))
                    {
                        curlst.Add(curStr);
                    }
                }

                intersectItems.Clear();

                intersectItems.AddRange(curlst);
            }
        }

        /// <summary>
        /// 获取相同可选构件类型
        /// </summary>
        /// <returns></returns>
        private List<string> GetIntersectItems()
        {
            List<string> intersectItems = null;

            int frontWidth = 0;

            int columnIndex = GetColumnIndex(selectedRows.First(), mousePt.X, ref frontWidth);

            foreach (TreeListViewItem item in selectedRows)
            {
                Dictionary<string, List<string>> curTypeDic = new Dictionary<string, List<string>>();

                List<string> normerixCategories = new List<string>();

                bool isSuc = GetCurItemData(item, ref curTypeDic, ref normerixCategories);

                if (!isSuc)
                {
                    continue;
                }

                switch (columnIndex)
                {
                    case 2:
                        GetNormerixCategoryIntersectItems(normerixCategories, ref intersectItems);
                        break;
                    case 3:
                        GetNormerixTypeIntersectItems(curTypeDic, item.SubItems[3].Text, ref intersectItems);
                        break;
                    case 4:
                        if (item.SubItems[2].Text.Contains("自定义"))
                        {
                            intersectItems = new List<string>(concGrades);
                        }
                        else if (!string.IsNullOrEmpty(item.SubItems[columnIndex].Text) && intersectItems == null)
                        {
                            intersectItems = new List<string>(concGrades);
                        }
                        break;
                }
            }

            return intersectItems;
        }

        /// <summary>
        /// Each row resolves the column from its own bounds at mousePt.X, so rows nested at
        /// different depths still land in the same visual column.
        /// </summary>
        private void BatchModify(string applyValue)
        {
            foreach (TreeListViewItem item in selectedRows)
            {
                int frontWidth = 0;

                int columnIndex = GetColumnIndex(item, mousePt.X, ref frontWidth);

                if (-1 == columnIndex) //未找到
                {
                    continue;
                }

                RefreshColumnValue(item, applyValue, columnIndex);
            }
        }

        /// <summary>
        /// Positions the combo over the clicked cell and fills it with the allowed values. The
        /// list's Left and Top are added because the combo and the list share the same parent
        /// panel. The width is trimmed to stay 6 pixels inside the list's right edge. Choosing an
        /// item runs comboBox1_SelectedIndexChanged, which calls BatchModify while batch mode is
        /// on.
        /// </summary>
        private bool ShowComboBox(TreeListViewItem selectItem, Point pt, List<string> intersectItems)
        {
            int columnIndex = 0;

            Rectangle curCell = GetCurCellBounds(selectItem, pt, ref columnIndex);

            if (curCell.IsEmpty)
            {
                return false;
            }

            curCell.X = this.curTreeListView.Left + curCell.X + 2 - selectItem.Bounds.X;
            curCell.Y = this.curTreeListView.Top + curCell.Y + 2;


            if (curCell.X + curCell.Width > this.curTreeListView.Size.Width - 8)
            {
                curCell.Width = this.curTreeListView.Size.Width - 6 - curCell.X;
            }

            this.m_cbNormerixType.Bounds = curCell;

            m_cbNormerixType.Items.Clear();

            if (intersectItems != null)
            {
                m_cbNormerixType.Items.AddRange(intersectItems.ToArray());
            }

            this.m_cbNormerixType.Visible = true;
            m_cbNormerixType.BringToFront();
            m_cbNormerixType.Focus();

            return true;
        }
        #endregion

        /// <summary>
        /// 初始化UI界面
        /// </summary>
        private void initUI()
        {
            List<int> concretecode = FloorModel.Current().ConcreteCode;
            foreach (int i in concretecode)
            {
                concGrades.Add("C" + i.ToString());
            }

            Document curDoc = RevitModel.Current().CurDocument;

            // The first-open flag comes from the document's stored data through StoragerManager
            // and is written onto the shared RevitModel, where other code can read it.
            RevitModel.Current().IsFirstSetProject = StoragerManager.GetInstance(curDoc).GetIsFirstOpen();

            #region 界面UI数据重置
            this.treeListViewNORMERIXType.Visible = false;
            this.treeListViewNoMatch.Visible = true;
            this.radioAll.Checked = false;
            this.radioNoMatch.Checked = true;
            this.m_btnApply.Visible = false;
            this.m_btnBatchModifyName.Enabled = true;
            this.btnRule.Enabled = true;

            //页面切换-----------------
            curTreeListView = treeListViewNoMatch;

            pageIndex = 0;
            #endregion

            if (RevitModel.Current().IsFirstSetProject)
            {
                treeListViewNoMatch.Items.Clear();

                bool hasRvtLink = false;

                // More than one RevitData means linked models exist, so each model gets its own
                // root row above its categories.
                if (RevitModel.Current().RevitDataCollection.Count > 1) hasRvtLink = true;

                changedElements.Clear();    //设置构件转换时重置缓存构件

                //构建待处理树结构
                foreach (RevitData rData in RevitModel.Current().RevitDataCollection)
                {
                    if (!Utility.IsLinkCheck(rData)) continue;

                    CreateTreeListView(treeListViewNoMatch, rData, rData.CategoryTable, rData.FamilyTable, hasRvtLink,
                        false);
                    foreach (KeyValuePair<FamilyTag, HashSet<Element>> curKvp in rData.SymbolTable)
                    {
                        if (changedElements.ContainsKey(rData.UniqueID) && changedElements[rData.UniqueID] != null)
                        {
                            foreach (Element ele in curKvp.Value)
                            {
                                if (!changedElements[rData.UniqueID].Contains(ele))
                                {
                                    changedElements[rData.UniqueID].Add(ele);
                                }
                            }
                        }
                        else
                        {
                            HashSet<Element> hSet = new HashSet<Element>(ElementComparer.Comparer);

                            foreach (Element ele in curKvp.Value)
                            {
                                hSet.Add(ele);
                            }

                            changedElements[rData.UniqueID] = hSet;
                        }
                    }
                }

                treeListViewNoMatch.setCheckStatus(true);

                treeListViewNoMatch.ExpandAll();
            }
            else
            {
                //获取未转换构件
                HashSet<Element> refElements = Utility.GetUnMappedElements(RevitModel.FindRevtiDataById(-1));

                // The host entry is replaced outright, while link entries below are merged, so
                // elements already cached for a link stay listed.
                changedElements[-1] = refElements;

                foreach (ElementId refKey in RevitModel.Current().RevitLinks)
                {
                    if (!Utility.IsLinkCheck(refKey.IntegerValue)) continue;

                    RevitData tmpRevitData = RevitModel.FindRevtiDataById(refKey.IntegerValue);

                    if (null == tmpRevitData)
                    {
                        continue;
                    }

                    //构建待处理树结构
                    foreach (KeyValuePair<FamilyTag, HashSet<Element>> curKvp in tmpRevitData.SymbolTable)
                    {
                        if (changedElements.ContainsKey(tmpRevitData.UniqueID) &&
                            changedElements[tmpRevitData.UniqueID] != null)
                        {
                            foreach (Element ele in curKvp.Value)
                            {
                                if (!changedElements[tmpRevitData.UniqueID].Contains(ele))
                                {
                                    changedElements[tmpRevitData.UniqueID].Add(ele);
                                }
                            }
                        }
                        else
                        {
                            HashSet<Element> hSet = new HashSet<Element>(ElementComparer.Comparer);

                            foreach (Element ele in curKvp.Value)
                            {
                                hSet.Add(ele);
                            }

                            changedElements[tmpRevitData.UniqueID] = hSet;
                        }
                    }
                }

                initTreelistViewNoMatch(changedElements);
            }
        }

        /// <summary>
        /// Produces the four displayed values for one type. The stored type is used unless it is
        /// empty or isUpdated is set (as after a rename); in that case it is recomputed from the
        /// first element's category, family and type names plus additional classes. The category is
        /// derived from the type, walls are re-decided between "剪力墙" and "砌体墙", and grade-bearing
        /// types get a grade that falls back to "C15". revitMaterial is only written on the wall
        /// and grade paths, so other rows keep the caller's value.
        /// </summary>
        public void GetRowData(RevitData revitData, FamilyTag symbolTag, ref string revitMaterial, ref string normerixCategory, ref string normerixType,
            ref string normerixMaterial, bool isUpdated)
        {
            bool blstrueorfalse = false;

            if (revitData.NORMERIXTypeTable.ContainsKey(symbolTag))
            {
                normerixType = revitData.NORMERIXTypeTable[symbolTag];

                if (string.IsNullOrEmpty(normerixType) | isUpdated)
                {
                    if (revitData.SymbolTable.ContainsKey(symbolTag))
                    {
                        if (revitData.SymbolTable[symbolTag].Count > 0)
                        {
                            Element elem = revitData.SymbolTable[symbolTag].ElementAt(0);

                            FamilyTag tmpFamily = RevitController.Family(elem);

                            FamilyTag tmpCategory = RevitController.Category(elem);

                            var additionalClasses = new HashSet<string>();

                            if (revitData.AdditionalTable.ContainsKey(symbolTag))
                                additionalClasses = revitData.AdditionalTable[symbolTag];

                            normerixType = KeywordUtil.GetNORMERIXType(tmpCategory.Name, tmpFamily.Name, symbolTag.Name, additionalClasses.ToArray());

                            ElementTransUtility.ReAssignNormerixType(elem, symbolTag.Name, tmpFamily.Name, ref normerixType);
                        }
                    }
                }
                // GetNormerixCategory also sets blstrueorfalse, which decides below whether the
                // type takes a grade.
                normerixCategory = Utility.GetNormerixCategory(normerixType, ref blstrueorfalse);

                // For the one product name tested here, an empty or missing type becomes the
                // custom point type in the custom category. The flag is forced true so that such
                // rows still go through grade matching.
                if (RevitModel.Current().ProductName == "GMP")
                {
                    normerixType = normerixType == string.Empty ? "自定义点" : normerixType;


                    if (string.Compare(normerixType, "自定义点", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        normerixCategory = "自定义";

                        blstrueorfalse = true;
                    }
                }
            }
            else
            {
                if (RevitModel.Current().ProductName == "GMP")
                {
                    normerixCategory = "自定义";
                    normerixType = "自定义点";
                    blstrueorfalse = true;
                }

            }

            // The material read here is reused by the grade block below.
            if (normerixCategory == "墙")
            {
                string familyName = "";

                if (revitData.SymbolTable.ContainsKey(symbolTag))
                {
                    if (revitData.SymbolTable[symbolTag].Count > 0)
                    {
                        Element elem = revitData.SymbolTable[symbolTag].ElementAt(0);

                        FamilyTag tmpFamily = RevitController.Family(elem);

                        familyName = tmpFamily.Name;

                        //GLD中间列构件类型为砌体墙  并且Revit原材质中的名称并不指定为混凝土墙
                        revitMaterial = Revit2GFCCore.ElementTransformation.ElementTransUtility.GetMaterial(elem);
                    }
                }

                if (normerixType.CompareTo("剪力墙") == 0 || normerixType.CompareTo("砌体墙") == 0)
                {
                    GetWallNormerixType(familyName, symbolTag.Name, revitMaterial, ref normerixType);
                }
            }

            if (blstrueorfalse && revitData.SymbolTable.ContainsKey(symbolTag))
            {
                HashSet<Element> hSet = revitData.SymbolTable[symbolTag];
                if (hSet.Count > 0)
                {
                    revitMaterial = Revit2GFCCore.ElementTransformation.ElementTransUtility.GetMaterial(hSet.First());
                }

                // Grade lookup order is type name, then Revit material (both against concGrades),
                // then the type text. For example, a type named "C30墙" gives C30 before the
                // material is consulted.
                if (normerixType != "砌体墙")
                {
                    normerixMaterial = Utility.MatchConcGrade(symbolTag.Name, concGrades);
                    if (string.IsNullOrEmpty(normerixMaterial))
                    {
                        normerixMaterial = Utility.MatchConcGrade(revitMaterial, concGrades);
                        if (string.IsNullOrEmpty(normerixMaterial))
                        {
                            normerixMaterial = Utility.MatchConcGrade(normerixType);
                            if (string.IsNullOrEmpty(normerixMaterial))
                            {
                                normerixMaterial = "C15";

                            }
                        }
                    }
                }
            }

            if (normerixType.Contains("自定义"))
            {
                if (!revitMaterial.Contains("混凝土") && !revitMaterial.Contains("砼") && !symbolTag.Name.Contains("混凝土") && !symbolTag.Name.Contains("砼"))
                {
                    normerixMaterial = "";
                }
            }
        }

        /// <summary>
        /// Decides between "剪力墙" and "砌体墙" using the GTJ keyword tables. A keyword in the type name
        /// or the family name leaves normerixType as it is. Otherwise the material is scored by
        /// which list matches more often. A tie, including one at non-zero counts, goes to "剪力墙",
        /// and no match at all goes to "砌体墙". Example: 2 shear matches and 1 brick match give 剪力墙.
        /// </summary>
        private void GetWallNormerixType(string familyName, string symbolName, string revitMaterial, ref string normerixType)
        {
            List<string> shearForce = new List<string>();

            List<string> brickWall = new List<string>();

            // Every keyword configuration in KeywordTableGTJ is scanned, so the two lists gather
            // keywords from all entries whose type is one of the two wall types.
            foreach (KeyValuePair<string, HashSet<KeywordConfig>> curKvp in RevitModel.Current().KeywordTableGTJ)
            {
                foreach (KeywordConfig kwConfig in curKvp.Value)
                {
                    if (kwConfig.NORMERIXType.CompareTo("剪力墙") == 0)
                    {
                        shearForce.AddRange(kwConfig.Keywords);
                    }
                    else if (kwConfig.NORMERIXType.CompareTo("砌体墙") == 0)
                    {
                        brickWall.AddRange(kwConfig.Keywords);
                    }
                }
            }

            bool isContainShearForce = shearForce.Any(force=> symbolName.Contains(force));
            if (!isContainShearForce)
            {
                isContainShearForce = shearForce.Any(force => familyName.Contains(force));
            }

            bool isContainBrick = brickWall.Any(brick => symbolName.Contains(brick));
            if (!isContainBrick)
            {
                isContainBrick = brickWall.Any(brick => familyName.Contains(brick));
            }

            // The score counts how many keywords appear in the material, not how often. A keyword
            // that occurs twice still adds one.
            if (!isContainShearForce && !isContainBrick)
            {
                int countShearForce = 0;

                foreach (string curShear in shearForce)
                {
                    if (revitMaterial.Contains(curShear))
                    {
                        countShearForce++;
                    }
                }

                int countBrick = 0;
                foreach (string curBrick in brickWall)
                {
                    if (revitMaterial.Contains(curBrick))
                    {
                        countBrick++;
                    }
                }

                if (countShearForce == 0 && countBrick == 0)
                {
                    normerixType = "砌体墙";
                }
                else
                {
                    if (countShearForce >= countBrick)
                    {
                        normerixType = "剪力墙";
                    }
                    else
                    {
                        normerixType = "砌体墙";
                    }
                }
            }
        }

        /// <summary>
        /// 处理TreeListView项
        /// </summary>
        /// <param name="treeList"></param>
        /// <param name="curData"></param>
        /// <param name="categoryTable"></param>
        /// <param name="familyTable"></param>
        /// <param name="hasRvtLink"></param>
        private void CreateTreeListView(TreeListView treeList, RevitData curData, Dictionary<FamilyTag, HashSet<FamilyTag>> categoryTable,
            Dictionary<FamilyTag, HashSet<FamilyTag>> familyTable, bool hasRvtLink, bool compareSaveData = false)
        {
            TreeListViewItem revitLevelItem = null;

            if (hasRvtLink)
            {
                revitLevelItem = new TreeListViewItem();
                revitLevelItem.Tag = curData;
                revitLevelItem.ImageIndex = 1;
                revitLevelItem.BackColor = Color.FromArgb(230, 230, 230);

                string projectName = Utility.GetProjectName(curData.Document);

                // UniqueID -1 is the host model, and only other models get the linked-model prefix
                // in their root text.
                if (curData.UniqueID != -1)
                    revitLevelItem.Text = "链接模型 -" + projectName;
                else
                    revitLevelItem.Text = projectName;
            }

            foreach (KeyValuePair<FamilyTag, HashSet<FamilyTag>> curKvp in categoryTable)
            {
                TreeListViewItem strCategory = new TreeListViewItem();
                strCategory.ImageIndex = 1;
                strCategory.BackColor = Color.FromArgb(225, 225, 225);
                strCategory.Text = curKvp.Key.Name;
                strCategory.SubItems.Add("");
                strCategory.SubItems.Add("");
                strCategory.SubItems.Add("");
                strCategory.SubItems.Add("");

                strCategory.Tag = curKvp.Key;

                foreach (FamilyTag curFamilyTag in curKvp.Value)
                {
                    TreeListViewItem strFamilyTag = new TreeListViewItem();
                    strFamilyTag.ImageIndex = 1;
                    strFamilyTag.BackColor = Color.FromArgb(230, 230, 230);
                    strFamilyTag.Text = curFamilyTag.Name;
                    strFamilyTag.SubItems.Add("");
                    strFamilyTag.SubItems.Add("");
                    strFamilyTag.SubItems.Add("");
                    strFamilyTag.SubItems.Add("");
                    strFamilyTag.Tag = curFamilyTag;

                    if (familyTable.ContainsKey(curFamilyTag))
                    {
                        HashSet<FamilyTag> setFamilyType = familyTable[curFamilyTag];

                        foreach (FamilyTag subType in setFamilyType)
                        {
                            TreeListViewItem objItem = new TreeListViewItem();
                            objItem.Text = subType.Name;
                            objItem.Tag = subType;
                            objItem.ImageIndex = 1;


                            string revitMaterial = "";
                            string normerixType = "";
                            string normerixCategory = "";
                            string normerixMaterial = "";

                            GetRowData(curData, subType, ref revitMaterial, ref normerixCategory, ref normerixType, ref normerixMaterial, false);

                            
                            if (compareSaveData && curData.ElementTransData.ContainsKey(subType))
                            {
                                var transData = curData.ElementTransData[subType];
                                objItem.SubItems.Add(transData.OriginalMaterial);
                                objItem.SubItems.Add(transData.NormerixCategory);
                                objItem.SubItems.Add(transData.NormerixType);
                                objItem.SubItems.Add(transData.ConcGrade);
                            }
                            else
                            {
                                objItem.SubItems.Add(revitMaterial);
                                objItem.SubItems.Add(normerixCategory);
                                objItem.SubItems.Add(normerixType);
                                objItem.SubItems.Add(normerixMaterial);
                            }

                            strFamilyTag.Items.Add(objItem);
                        }
                    }

                    strCategory.Items.Add(strFamilyTag);
                }

                if (hasRvtLink)
                {
                    while (revitLevelItem.SubItems.Count < 5) revitLevelItem.SubItems.Add("");
                    revitLevelItem.Items.Add(strCategory);
                }
                else
                {
                    treeList.Items.Add(strCategory);
                }
            }

            // The root is added only after all its categories are attached.
            if (revitLevelItem != null) treeList.Items.Add(revitLevelItem);
        }

        /// <summary>
        /// 构建treelistView结构
        /// </summary>
        private void initTreelistViewNORMERIXType()
        {
            this.treeListViewNORMERIXType.Items.Clear();

            bool hasRvtLink = false;

            if (RevitModel.Current().RevitDataCollection.Count > 1) hasRvtLink = true;

            //构建待处理树结构
            foreach (RevitData rData in RevitModel.Current().RevitDataCollection)
            {
                if (!Utility.IsLinkCheck(rData)) continue;

                CreateTreeListView(this.treeListViewNORMERIXType, rData, rData.CategoryTable, rData.FamilyTable, hasRvtLink, true);
            }

            treeListViewNORMERIXType.setCheckStatus(true);

            treeListViewNORMERIXType.ExpandAll();
        }

        /// <summary>
        /// 重构未转化构件树节点
        /// </summary>
        /// <param name="changedData"></param>
        private void initTreelistViewNoMatch(Dictionary<int, HashSet<Element>> changedData)
        {
            this.treeListViewNoMatch.Items.Clear();

            bool hasRvtLink = false;

            if (RevitModel.Current().RevitDataCollection.Count > 1) hasRvtLink = true;

            //构建树结构
            foreach (KeyValuePair<int, HashSet<Element>> curKvp in changedData)
            {
                if (curKvp.Value.Count == 0)
                {
                    continue;
                }

                RevitData curData = RevitModel.FindRevtiDataById(curKvp.Key);

                Dictionary<FamilyTag, HashSet<FamilyTag>> curCategoryTable = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

                Dictionary<FamilyTag, HashSet<FamilyTag>> curFamilyTable = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

                if (null == curKvp.Value)
                {
                    continue;
                }

                foreach (Element tmpElem in curKvp.Value)
                {
                    if (tmpElem is RevitLinkInstance)
                    {
                        continue;
                    }

                    FamilyTag tmpCategory = RevitController.Category(tmpElem);
                    FamilyTag tmpFamily = RevitController.Family(tmpElem);
                    FamilyTag tmpFamilyType = RevitController.ElementType(tmpElem);

                    if (tmpCategory == null || tmpFamily == null || tmpFamilyType == null)
                    {
                        continue;
                    }

                    if (curCategoryTable.ContainsKey(tmpCategory))
                    {
                        HashSet<FamilyTag> tmpHset = curCategoryTable[tmpCategory];
                        tmpHset.Add(tmpFamily);
                    }
                    else
                    {
                        HashSet<FamilyTag> tmpHset = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                        tmpHset.Add(tmpFamily);
                        curCategoryTable.Add(tmpCategory, tmpHset);
                    }

                    if (curFamilyTable.ContainsKey(tmpFamily))
                    {
                        HashSet<FamilyTag> tmpHset = curFamilyTable[tmpFamily];
                        tmpHset.Add(tmpFamilyType);
                    }
                    else
                    {
                        HashSet<FamilyTag> tmpHset = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                        tmpHset.Add(tmpFamilyType);
                        curFamilyTable.Add(tmpFamily, tmpHset);
                    }
                }

                CreateTreeListView(this.treeListViewNoMatch, curData, curCategoryTable, curFamilyTable, hasRvtLink);

                treeListViewNoMatch.setCheckStatus(true);

                treeListViewNoMatch.ExpandAll();
            }
        }

        /// <summary>
        /// 展开全部按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExpand_Click(object sender, EventArgs e)
        {
            string target = "展开全部";

            //单选按钮为展开全部
            curTreeListView.ExpandAll();
        }
        /// <summary>
        /// 折叠按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCollapse_Click(object sender, EventArgs e)
        {
            string target = "折叠全部";
            curTreeListView.CollapseAll();
        }

        #region 三维预览

        /// <summary>
        /// 在视图中预览
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="familyTypeID"></param>
        private void PreviewElement(int categoryId, int familyTypeID)
        {
            Autodesk.Revit.DB.Document doc = RevitModel.Current().CurDocument;

            Element curElement = RevitController.GetFamilyTypeElement(categoryId, familyTypeID, RevitModel.Current().RevitDataCollection[0]);
            if (curElement == null)
            {
                TaskDialog.Show("提示", "当前选择构件无法预览!");
                return;
            }

            Transaction transactionView = new Transaction(doc, "HideElements");
            transactionView.Start();

            try
            {
                View curView = null;
                if ((null == ViewId))
                {
                    var viewFamilyType =
                        new FilteredElementCollector(doc)
                            .OfClass(typeof(ViewFamilyType))
                            .Select(elem => new { elem, type = elem as ViewFamilyType })
                            .Where(c => c.type.ViewFamily == ViewFamily.ThreeDimensional)
                            .Select(c => c.type);

                    //设置非样板，防止三维被约束
                    Parameter paraSkecth = MultiVersionFunctions.GetElementParameter(viewFamilyType.First(), "查看应用到新视图的样板");
                    paraSkecth.Set(Autodesk.Revit.DB.ElementId.InvalidElementId);

                    View3D View3d = View3D.CreateIsometric(doc, viewFamilyType.First().Id);
                    if (View3d != null)
                    {
                        //创建视图束来确定视图方向，使用UpDirection和viewDirection创建视图束。
                        XYZ UpDirection = new XYZ(0.57735026918962573, -0.57735026918962573, 0.57735026918962573);
                        XYZ ViewDir = new XYZ(-0.40824829046386313, 0.40824829046386302, 0.81649658092772603);
                        XYZ Z = new XYZ(0.70710678118654791, 0.70710678118654746, -1.1102230246251565E-16);
                        XYZ RightDirection = ViewDir.CrossProduct(Z);
                        RightDirection = RightDirection.Normalize();

                        ViewOrientation3D vOrientation = new ViewOrientation3D(UpDirection, ViewDir, RightDirection);
                        View3d.SetOrientation(vOrientation);
                        ViewId = View3d.Id;
                    }
                }

                // Returning here still runs finally, which commits the transaction started above.
                if (null == ViewId || ViewId == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    return;

                curView = RevitModel.Current().CurDocument.GetElement(ViewId) as View;
                curView.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
                curView.DisplayStyle = Autodesk.Revit.DB.DisplayStyle.FlatColors;

                IList<ElementId> idsHide = new List<ElementId>();
                IList<ElementId> idsShow = new List<ElementId>();

                idsShow.Add(curElement.Id);

                #region 显示与当前构件相关的框架构件
                if (VisibleElements == null)
                {
                    VisibleElements = new List<Element>();
                    VisibleElements = GetViewUnHiddenElements(RevitModel.Current().CurDocument, curView);
                }


                // Mullions and panels hosted by the chosen element are explicitly unhidden, so
                // curtain elements show with their frames and glass. Every other element with a
                // different id is hidden.
                Mullion mullion;
                Autodesk.Revit.DB.Panel panel;
                foreach (Element elem in VisibleElements)
                {
                    if (elem is Mullion)
                    {
                        mullion = elem as Mullion;
                        if (mullion.Host.Id.IntegerValue == curElement.Id.IntegerValue)
                        {
                            //构件窗框，可能是可移动部分窗框，不可移动部分窗框
                            idsShow.Add(mullion.Id);
                        }
                    }
                    else if (elem is Autodesk.Revit.DB.Panel)
                    {
                        panel = elem as Autodesk.Revit.DB.Panel;
                        if (panel.Host.Id.IntegerValue == curElement.Id.IntegerValue)
                        {
                            //构件玻璃
                            idsShow.Add(panel.Id);
                        }
                    }
                    else
                    {
                        if (elem.Id.IntegerValue != curElement.Id.IntegerValue)
                        {
                            idsHide.Add(elem.Id);
                        }
                    }
                }
                #endregion

                #region 设置样式

                Settings tmp = doc.Settings;

                BuiltInCategory[] hiddenCategories =
                {
                    (BuiltInCategory)(-2008122),
                    (BuiltInCategory)(-2008123),
                    (BuiltInCategory)(-2008073),
                    (BuiltInCategory)(-2008067),
                    (BuiltInCategory)(-2008161),
                    (BuiltInCategory)(-2008160)
                };

                // A failure on one category is ignored so the remaining categories are still
                // turned off.
                foreach (BuiltInCategory hiddenCategory in hiddenCategories)
                {
                    Category category = tmp.Categories[hiddenCategory];
                    try
                    {
                        MultiVersionFunctions.SetViewCateVisibility(curView, category, false);
                    }
                    catch (Exception)
                    {
                    }
                }
                #endregion

                curView.HideElements(idsHide);
                curView.UnhideElements(idsShow);
            }
            catch (Exception)
            {
                // After a rollback the status is no longer Started, so finally does not try to
                // commit as well.
                if (transactionView.HasStarted())
                {
                    transactionView.RollBack();
                }
            }
            finally
            {
                if (transactionView.GetStatus() == TransactionStatus.Started)
                {
                    transactionView.Commit();
                }
            }

            if (null != ViewId)
            {
                try
                {
                    if (PreviewCtrl != null)
                    {
                        PreviewCtrl.Dispose();
                    }

                    // The old control is disposed before a new one is made for the same view,
                    // leaving at most one PreviewControl held here.
                    PreviewCtrl = new Autodesk.Revit.UI.PreviewControl(RevitModel.Current().CurDocument, ViewId);
                    this.m_elementHost.Child = PreviewCtrl;
                    m_richTextBox.Visible = false;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Collects non-type elements in the view that can be hidden in it, so the later
        /// HideElements call receives only hideable ids.
        /// </summary>
        private List<Element> GetViewUnHiddenElements(Document doc, View view)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);

            List<Element> lstEles = collector.WhereElementIsNotElementType().ToElements().ToList();

            lstEles = lstEles.Where(c => c != null && c.CanBeHidden(view)).ToList();

            return lstEles.Distinct().ToList();
        }

        /// <summary>
        /// Deletes the preview view in its own transaction and commits it in finally unless a
        /// failure rolled it back.
        /// </summary>
        public void DeletePreviewView()
        {
            Transaction transactionView = new Transaction(RevitModel.Current().CurDocument, "DeleteView");
            transactionView.Start();

            try
            {
                if (null != ViewId && ViewId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                {
                    RevitModel.Current().CurDocument.Delete(ViewId);
                }
            }
            catch (Exception)
            {
                if (transactionView.HasStarted())
                {
                    transactionView.RollBack();
                }
            }
            finally
            {
                if (transactionView.GetStatus() == TransactionStatus.Started)
                {
                    transactionView.Commit();
                }
            }
        }

        /// <summary>
        /// 获取族类型预览图片地址
        /// </summary>
        /// <param name="familyTypeID">族类型ID</param>
        /// <param name="revitData">族类型所在数据</param>
        /// <returns></returns>
        public string getFamilyTypePreviewImage(int familyTypeID, RevitData revitData)
        {
            string tempPath = System.IO.Path.GetTempPath();
            string filePathImage = tempPath + "a.jpg";

            Bitmap image = null;

            int iWidth = 800;
            int iHeight = 800;

            ElementId elementID = new ElementId(familyTypeID);
            if (revitData == null) return filePathImage;

            Element revitElement = revitData.Document.GetElement(elementID);

            if (revitElement is ElementType)
            {
                ElementType revitElementType = revitElement as ElementType;
                ElementType curElement = revitElement as ElementType;
                image = curElement.GetPreviewImage(new System.Drawing.Size(iWidth, iHeight));
                if (image != null) image.Save(filePathImage, System.Drawing.Imaging.ImageFormat.Jpeg);

                return filePathImage;
            }

            return filePathImage;
        }

        #endregion

        #region 名称和下拉列表

        /// <summary>
        /// 选择类型的下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            FamilyTag familyTag = null;

            RevitData revitData = null;

            if (!Utility.GetTreeItemData(curItem, ref familyTag, ref revitData))
            {
                return;
            }

            if (familyTag == null || revitData == null) return;

            if (isBatchSelectable)
            {
                BatchModify(m_cbNormerixType.Text);
                m_cbNormerixType.Visible = false;
                return;
            }

            #region 刷新UI数据
            string tmpOld = curItem.SubItems[3].Text;

            string tmpCategory = "";

            if (treeIndex == 0)
            {
                curItem.SubItems[3].Text = this.m_cbNormerixType.Text;

                string tmpType = m_cbNormerixType.Text;

                string strCategory = "";

                foreach (KeyValuePair<string, List<string>> curKvp in typeDic)
                {

                    if (curKvp.Value.Contains(tmpType))
                    {
                        strCategory = curKvp.Key;
                        break;
                    }
                }
                curItem.SubItems[2].Text = strCategory;
            }
            else if (treeIndex == 2)
            {
                tmpOld = curItem.SubItems[3].Text;

                curItem.SubItems[2].Text = this.m_cbNormerixType.Text;

                if (typeDic.ContainsKey(m_cbNormerixType.Text))
                {
                    List<string> tmpList = typeDic[m_cbNormerixType.Text];

                    if (!tmpList.Contains(tmpOld))
                    {
                        tmpCategory = tmpList.First();
                    }
                    else
                    {
                        tmpCategory = tmpOld;
                    }
                }

                curItem.SubItems[3].Text = tmpCategory;
            }
            else
            {
                curItem.SubItems[4].Text = this.m_cbNormerixType.Text;
            }
            this.m_cbNormerixType.Visible = false;
            #endregion

            // A grade-only edit never changes column 3, so it returns here without the sync below.
            if (tmpOld == curItem.SubItems[3].Text) return;

            if (treeIndex == 0 || treeIndex == 2)
            {
                bool strTrueOrFalse = false;

                //刷新混凝土强度等级
                if (curItem.SubItems.Count > 3)
                {
                    string normerixCategary = Utility.GetNormerixCategory(curItem.SubItems[3].Text, ref strTrueOrFalse);
                    if (!strTrueOrFalse || curItem.SubItems[3].Text == "砌体墙")
                    {
                        curItem.SubItems[4].Text = "";
                    }
                    else
                    {
                        HashSet<Element> hSet = new HashSet<Element>();

                        hSet = revitData.SymbolTable[familyTag];

                        //限制自定义点构件
                        //优先匹配族名称(如：C25砼墙)，然后是revit原材质(如：C40混凝土)，再者是GLD中间列构件类型名称(如：C10混凝土墙)
                        string str = "";
                        if (hSet.Count > 0)
                        {
                            str = Revit2GFCCore.ElementTransformation.ElementTransUtility.GetMaterial(hSet.First());
                        }

                        string refTxt = Utility.MatchConcGrade(familyTag.Name, concGrades);
                        if (string.IsNullOrEmpty(refTxt))
                        {
                            refTxt = Utility.MatchConcGrade(str, concGrades);
                            if (string.IsNullOrEmpty(refTxt))
                            {
                                refTxt = Utility.MatchConcGrade(curItem.SubItems[3].Text);
                                if (string.IsNullOrEmpty(refTxt))
                                {
                                    // Unlike ConcGradeChange, this path never copies from the drag
                                    // start row. An unmatched grade always falls back to the first
                                    // grade.
                                    refTxt = concGrades.First();
                                }
                            }
                        }

                        if (normerixCategary.Contains("自定义"))
                        {
                            if (!str.Contains("混凝土") && !str.Contains("砼") && !familyTag.Name.Contains("混凝土") && !familyTag.Name.Contains("砼"))
                            {
                                refTxt = "";
                            }
                        }

                        curItem.SubItems[4].Text = refTxt;
                    }
                }
            }

            //刷新GLDtreeListView
            if (pageIndex == 0)
            {
                Utility.SyncData(treeListViewNORMERIXType, revitData, curItem);
            }
            else
            {
                Utility.SyncData(treeListViewNoMatch, revitData, curItem);
            }
        }

        /// <summary>
        /// Collapses the row, which marks it as manually changed for GetTransTrackingInfo, and
        /// sends the tracking code for the edited column when the chosen text differs from the
        /// current cell. Batch edits send no event here.
        /// </summary>
        private void comboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            FamilyTag familyTag = null;

            RevitData revitData = null;

            if (!Utility.GetTreeItemData(curItem, ref familyTag, ref revitData))
            {
                return;
            }

            if (familyTag == null || revitData == null) return;

            if (isBatchSelectable)
            {
                return;
            }

            curItem.IsExpanded = false;

            string oldValue = string.Empty;
            string newValue = this.m_cbNormerixType.Text;

            switch (treeIndex)
            {
                case 0:
                    oldValue = curItem.SubItems[3].Text;
                    break;
                case 2:
                    oldValue = curItem.SubItems[2].Text;
                    break;
                default:
                    oldValue = curItem.SubItems[4].Text;
                    break;
            }

            if (String.IsNullOrEmpty(newValue) || newValue.CompareTo(oldValue) == 0)
            {
                return;
            }

            //发送跟踪信息
            if (treeIndex == 0)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(revitData.Document, "20406", "", "");
            }
            else if (treeIndex == 2)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(revitData.Document, "20405", "", "");
            }
            else
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(revitData.Document, "20407", "", "");
            }
        }

        private void comboBox1_LostFocus(object sender, EventArgs e)
        {
            this.m_cbNormerixType.Visible = false;
        }

        /// <summary>
        /// Commits the name box. The same name just hides the box. An empty name leaves it open. A
        /// name already used in the list shows a dialog. Otherwise the row and the Revit element
        /// type are renamed inside a transaction. The row is then recomputed with
        /// GetRowData(isUpdated: true), because the type name feeds the keyword and grade rules,
        /// and synced into the other list.
        /// </summary>
        private void tbName_LostFocus(object sender, EventArgs e)
        {
            try
            {
                string str = this.m_tbName.Text;

                if (str.CompareTo(curItem.SubItems[0].Text) == 0)
                {
                    this.m_tbName.Visible = false;
                    return;
                }

                if (String.IsNullOrEmpty(str)) return;

                bool retb = Utility.IsNameExsit(str, curItem, curTreeListView);
                if (retb)
                {
                    TaskDialog.Show("提示", "名称“" + this.m_tbName.Text + "”已被使用！");
                }
                else
                {
                    curItem.SubItems[0].Text = this.m_tbName.Text;
                    Transaction trans = new Transaction(RevitModel.Current().CurDocument, "Change Single elementType name");

                    FamilyTag symbolTag = null;
                    try
                    {
                        trans.Start();

                        symbolTag = curItem.Tag as FamilyTag;
                        ElementId id = new ElementId(symbolTag.ID);
                        // These returns leave the try block while the transaction is started, and
                        // finally then commits it with no change made.
                        if (id == ElementId.InvalidElementId) return;

                        Autodesk.Revit.DB.Element elemtype = RevitModel.Current().CurDocument.GetElement(id);
                        if (elemtype == null || (!(elemtype is Autodesk.Revit.DB.ElementType))) return;

                        elemtype.Name = str;
                    }
                    catch (Exception)
                    {
                        if (trans.GetStatus() == TransactionStatus.Started)
                        {
                            trans.RollBack();
                        }
                    }
                    finally
                    {
                        if (trans.GetStatus() == TransactionStatus.Started)
                        {
                            trans.Commit();
                        }
                    }

                    if (symbolTag != null)
                    {
                        string curType = "";
                        string str2 = "";
                        string str3 = "";
                        string str4 = "";

                        // The cached tag is renamed in place so GetRowData matches against the new
                        // name.
                        symbolTag.Name = str;

                        GetRowData(RevitModel.FindRevtiDataById(-1), symbolTag, ref curType, ref str2, ref str3, ref str4, true);
                        curItem.SubItems[1].Text = curType;
                        curItem.SubItems[2].Text = str2;
                        curItem.SubItems[3].Text = str3;
                        curItem.SubItems[4].Text = str4;

                        curItem.Tag = symbolTag;

                        //刷新GLDtreeListView
                        if (pageIndex == 0)
                        {
                            Utility.SyncData(treeListViewNORMERIXType, RevitModel.FindRevtiDataById(-1), curItem);
                        }
                        else
                        {
                            Utility.SyncData(treeListViewNoMatch, RevitModel.FindRevtiDataById(-1), curItem);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            this.m_tbName.Visible = false;
        }

        /// <summary>
        /// Both floating editors are hidden when the list starts dragging or scrolling, because
        /// their fixed positions would no longer match the cells.
        /// </summary>
        private void treeListView1_BeginDrag(object sender)
        {
            this.m_cbNormerixType.Visible = false;
            this.m_tbName.Visible = false;
        }

        private void treeListView1_BeginScroll(object sender)
        {
            this.m_cbNormerixType.Visible = false;
            this.m_tbName.Visible = false;
        }

        #endregion

        /// <summary>
        /// 转换规则按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRule_Click(object sender, EventArgs e)
        {
            double strTop = 0;
            double strLeft = 0;
            bool strSrue = false;
            if (transRuleView != null)
            {
                strTop = transRuleView.Top;
                strLeft = transRuleView.Left;
                strSrue = true;
                transRuleView.Close();
                transRuleView = null;
            }

            //构件转换时设置宽度属性，防止UI恢复到原来长度
            transRuleView = new ElementTransRule.Views.ElementTransRuleGTJ(this);
            System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(transRuleView);
            WindowInteropHelper wih = new WindowInteropHelper(transRuleView);
            wih.Owner = this.Handle;

            if (strSrue)
            {
                transRuleView.Top = strTop;
                transRuleView.Left = strLeft;
            }

            transRuleView.Topmost = true;
            transRuleView.Show();
        }

        /// <summary>
        /// 构件名称批量修改按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnBatchModifyName_Click(object sender, EventArgs e)
        {
            BMForm = Revit2GFCControls.Public.BatchModifyFamilyForm.GetInstance(this);
        }

        /// <summary>
        /// 显示tooltip
        /// </summary>
        /// <param name="control"></param>
        /// <param name="tip"></param>
        /// <param name="message"></param>
        /// <param name="durationTime"></param>
        public static void ShowTooltip(Control control, ToolTip tip, string message, int durationTime)
        {
            Point curpoint = MousePosition;
            int curX = control.PointToClient(curpoint).X;
            int curY = control.PointToClient(curpoint).Y;
            tip.Show(message, control, curX + 2, curY + 2, durationTime);
            tip.Active = true;
        }

        public static void hideTooltip(Control control, ToolTip tip)
        {
            tip.Hide(control);
        }

        /// <summary>
        /// Reloads the lists when ProjectSetting reports a change, then shows the control.
        /// </summary>
        public void DoShow()
        {
            if (ProjectSetting.IsChanged)
            {
                Step2_Load(this, new EventArgs());
            }

            this.Visible = true;
        }

        public void DoHidden()
        {
            this.Visible = false;
        }

        /// <summary>
        /// Clears the document-changed flag and the model's link id list.
        /// </summary>
        public void ClearChangedElements()
        {
            RevitModel.Current().DocumentChanged = false;
            RevitModel.Current().RevitLinks.Clear();
        }

        #region 获取更新后的数据
        /// <summary>
        /// 将导出的构建的值更新到修改过的Dicitonary中
        /// </summary>
        /// <param name="treeList"></param>
        private void GetElementData(TreeListView treeList)
        {
            foreach (TreeListViewItem refLevelItem in treeList.Items)
            {
                foreach (TreeListViewItem refCateItem in refLevelItem.Items)
                {
                    foreach (TreeListViewItem refFamitem in refCateItem.Items)
                    {
                        if (refFamitem.ChildrenCount > 0)
                        {
                            foreach (TreeListViewItem refItem in refFamitem.Items)
                            {
                                FamilyTag symbolTag = null;

                                RevitData revitData = null;

                                if (!Utility.GetTreeItemData(refItem, ref symbolTag, ref revitData))
                                {
                                    continue;
                                }

                                if (symbolTag == null || revitData == null) continue;

                                ElementTransInfo transData = new ElementTransInfo();
                                transData.IsTrans = true;
                                transData.OriginalMaterial = refItem.SubItems[1].Text;
                                transData.NormerixCategory = refItem.SubItems[2].Text;
                                transData.NormerixType = refItem.SubItems[3].Text;
                                transData.ConcGrade = refItem.SubItems[4].Text;

                                //将节点对应Tag存入对应数据Id的构件转换数据容器中 
                                revitData.ElementTransData[symbolTag] = transData;

                                revitData.NORMERIXTypeTable[symbolTag] = transData.NormerixType;
                            }
                        }
                        else
                        {
                            FamilyTag symbolTag = null;

                            RevitData revitData = null;

                            if (!Utility.GetTreeItemData(refFamitem, ref symbolTag, ref revitData))
                            {
                                continue;
                            }

                            if (symbolTag == null || revitData == null) continue;

                            ElementTransInfo transData = new ElementTransInfo();
                            transData.IsTrans = true;
                            transData.OriginalMaterial = refFamitem.SubItems[1].Text;
                            transData.NormerixCategory = refFamitem.SubItems[2].Text;
                            transData.NormerixType = refFamitem.SubItems[3].Text;
                            transData.ConcGrade = refFamitem.SubItems[4].Text;

                            //将节点对应Tag存入对应数据Id的构件转换数据容器中 
                            revitData.ElementTransData[symbolTag] = transData;

                            revitData.NORMERIXTypeTable[symbolTag] = transData.NormerixType;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one summary event with a fresh GUID, then one JSON record per third-level row of
        /// the full list, carrying the same GUID so the records can be grouped. A collapsed row is
        /// reported as manually changed, because every edit collapses its row. In the model-root
        /// shape the inner loop leaves the last type row's values in the locals, and one record is
        /// sent per family row.
        /// </summary>
        public void GetTransTrackingInfo(string fncode, string subCode)
        {
            Guid g = Guid.NewGuid();
            string GuuidStr = g.ToString();
            var jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, fncode, "", GuuidStr);

            foreach (TreeListViewItem refLevelItem in this.treeListViewNORMERIXType.Items)
            {
                foreach (TreeListViewItem refCateItem in refLevelItem.Items)
                {
                    foreach (TreeListViewItem refFamitem in refCateItem.Items)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        String curCategoryTagType = "";
                        String curFamilyTagType = "";
                        String curSymbolTagType = "";
                        String curMaterialType = "";
                        String curCategoryType = "";
                        String curGlobalType = "";
                        String strConcGrade = "";
                        String strChange = "";

                        if (refFamitem.ChildrenCount > 0)
                        {
                            foreach (TreeListViewItem refItem in refFamitem.Items)
                            {
                                curCategoryTagType = refCateItem.Text;
                                curFamilyTagType = refFamitem.Text;
                                curSymbolTagType = refItem.SubItems[0].Text;
                                curMaterialType = refItem.SubItems[1].Text;
                                curCategoryType = refItem.SubItems[2].Text;
                                curGlobalType = refItem.SubItems[3].Text;
                                strConcGrade = refItem.SubItems[4].Text;
                                strChange = "否";
                                if (!refItem.IsExpanded)
                                {
                                    strChange = "是";
                                }
                            }
                        }
                        else
                        {
                            curCategoryTagType = refLevelItem.Text;
                            curFamilyTagType = refCateItem.Text;
                            curSymbolTagType = refFamitem.SubItems[0].Text;
                            curMaterialType = refFamitem.SubItems[1].Text;
                            curCategoryType = refFamitem.SubItems[2].Text;
                            curGlobalType = refFamitem.SubItems[3].Text;
                            strConcGrade = refFamitem.SubItems[4].Text;
                            strChange = "否";
                            if (!refFamitem.IsExpanded)
                            {
                                strChange = "是";
                            }
                        }

                        if (!string.IsNullOrEmpty(curSymbolTagType))
                        {
                            dict["revit族类别（可筛选）"] = curCategoryTagType;
                            dict["revit族名称（可筛选）"] = curFamilyTagType;
                            dict["revit族类型名称"] = curSymbolTagType;
                            dict["revit原材质"] = curMaterialType;
                            dict["算量类型（可筛选）"] = curCategoryType;
                            dict["算量子类型（可筛选）"] = curGlobalType;
                            dict["混凝土标号"] = strConcGrade;
                            dict["是否手动修改"] = strChange;

                            String jsonstr = jsSerializer.Serialize(dict);

                            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, subCode, jsonstr, GuuidStr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the lists first if they were never loaded, then exports both. The unconverted
        /// list is written second, so its values win for tags that appear in both lists.
        /// </summary>
        public void ObtainExportElement()
        {
            if (treeListViewNORMERIXType.Items.Count == 0)
            {
                Step2_Load(this, new EventArgs());
            }

            GetElementData(this.treeListViewNORMERIXType);

            GetElementData(treeListViewUnMapped);
        }
        #endregion

        private void ToolStripSelectAll_Click(object sender, EventArgs e)
        {
            string target = "全选构件";
            curTreeListView.setCheckStatus(true);
        }

        private void ToolStripCancelAll_Click(object sender, EventArgs e)
        {
            string target = "全消构件";
            curTreeListView.setCheckStatus(false);
        }

        /// <summary>
        /// Image 2 is shown while a row is expanded and image 1 while it is collapsed. A row
        /// switches back to 1 on collapse only when it has children.
        /// </summary>
        private void treeListViewNoMatch_BeforeCollapse(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 2)
            {
                if (e.Item.Items.Count > 0)
                {
                    e.Item.ImageIndex = 1;
                }
            }
        }

        private void treeListViewNoMatch_BeforeExpand(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 1)
                e.Item.ImageIndex = 2;
        }

        private void treeListViewNORMERIXType_BeforeCollapse(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 2)
            {
                if (e.Item.Items.Count > 0)
                {
                    e.Item.ImageIndex = 1;
                }
            }
        }

        private void treeListViewNORMERIXType_BeforeExpand(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 1)
                e.Item.ImageIndex = 2;
        }

        private void 展开ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            curTreeListView.ExpandAll();
        }

        private void 折叠ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            curTreeListView.CollapseAll();
        }


        /// <summary>
        /// Opens the combo for the type column when the click X falls inside it. The column's
        /// bounds start 6 pixels left of and 2 pixels above the cell and are converted into this
        /// control's coordinates. typeDic is rebuilt from the row's candidates, the combo lists
        /// only the types in the current type's category, and the category cell is rewritten from
        /// that type.
        /// </summary>
        private void ClickNormerixType(MouseEventArgs e)
        {
            Rectangle curBound = curItem.Bounds;

            Size listViewSize = curTreeListView.Size;
            int listViewWidth = listViewSize.Width;
            int curWidth = curTreeListView.Columns[0].Width + curTreeListView.Columns[1].Width + curTreeListView.Columns[2].Width;
            curBound.X = curBound.X + curWidth - 6;
            curBound.Y = curBound.Y - 2;
            curBound.Width = curTreeListView.Columns[3].Width;
            curBound = curTreeListView.RectangleToScreen(curBound);
            curBound = this.RectangleToClient(curBound);

            if (curBound.X + curBound.Width > listViewWidth - 8)
            {
                curBound.Width = listViewWidth - 6 - curBound.X;
            }

            if (e.X >= curBound.X && e.X <= curBound.X + curBound.Width)
            {
                treeIndex = 0;

                this.m_cbNormerixType.Visible = false;

                this.m_cbNormerixType.Bounds = curBound;

                m_cbNormerixType.Items.Clear();

                // curItem.Parent.Parent is the category row, whose text selects the candidate set.
                HashSet<string> hashNormerixType = RevitController.GetCanBeNORMERIXType(curItem.Parent.Parent.Text, curItem.Tag as FamilyTag, RevitModel.Current().RevitDataCollection[0]);

                if (hashNormerixType.Count == 0)
                {
                    hashNormerixType.Add(curItem.SubItems[3].Text);
                }

                string gtypeName = curItem.SubItems[3].Text;

                string curCateGory = "";

                List<string> normerixCategories = new List<string>();
                typeDic.Clear();

                foreach (string str in hashNormerixType)
                {
                    bool blstrueorfalse = false;
                    string strCategory = Utility.GetNormerixCategory(str, ref blstrueorfalse);
                    if (String.Compare(str, gtypeName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        curCateGory = strCategory;
                    }

                    if (typeDic.ContainsKey(strCategory))
                    {
                        typeDic[strCategory].Add(str);
                    }
                    else
                    {
                        List<String> tmpList = new List<String>();
                        tmpList.Add(str);
                        typeDic[strCategory] = tmpList;
                    }

                    if (!normerixCategories.Contains(strCategory))
                    {
                        normerixCategories.Add(strCategory);
                    }
                }

                foreach (KeyValuePair<string, List<string>> curKvp in typeDic)
                {
                    if (curKvp.Value.Contains(gtypeName))
                    {
                        foreach (string str in curKvp.Value)
                        {
                            this.m_cbNormerixType.Items.Add(str);
                        }

                        curItem.SubItems[2].Text = curCateGory;

                        break;
                    }
                }

                this.m_cbNormerixType.SelectedItem = gtypeName;
                this.m_cbNormerixType.Visible = true;
                m_cbNormerixType.BringToFront();
                m_cbNormerixType.Focus();
            }
        }
        /// <summary>
        /// Opens the grade combo only for types that take a grade, and clears the grade cell of
        /// types that do not. The combo lists every grade when the row already has one or its
        /// category is custom.
        /// </summary>
        private void ClickConcGrade(MouseEventArgs e)
        {
            bool strTrueOrFalse = false;

            //刷新混凝土强度等级
            if (curItem.SubItems.Count > 3)
            {
                string normerixCategary = Utility.GetNormerixCategory(curItem.SubItems[3].Text, ref strTrueOrFalse);
                if (!strTrueOrFalse)
                {
                    curItem.SubItems[4].Text = "";
                }
            }

            if (strTrueOrFalse)
            {
                Rectangle curBound = curItem.Bounds;

                Size listViewSize = curTreeListView.Size;
                int listViewWidth = listViewSize.Width;
                int curWidth = curTreeListView.Columns[0].Width + curTreeListView.Columns[1].Width + curTreeListView.Columns[2].Width + curTreeListView.Columns[3].Width;
                curBound.X = curBound.X + curWidth - 6;
                curBound.Y = curBound.Y - 2;
                curBound.Width = curTreeListView.Columns[4].Width;
                curBound = curTreeListView.RectangleToScreen(curBound);
                curBound = this.RectangleToClient(curBound);

                if (curBound.X + curBound.Width > listViewWidth - 8)
                {
                    curBound.Width = listViewWidth - 6 - curBound.X;
                }

                if (e.X >= curBound.X && e.X <= curBound.X + curBound.Width)
                {
                    treeIndex = 1;

                    this.m_cbNormerixType.Visible = false;

                    this.m_cbNormerixType.Bounds = curBound;

                    m_cbNormerixType.Items.Clear();

                    if (!string.IsNullOrEmpty(curItem.SubItems[4].Text) || curItem.SubItems[2].Text.Contains("自定义"))
                    {
                        foreach (string str in concGrades)
                        {
                            this.m_cbNormerixType.Items.Add(str);
                        }

                        this.m_cbNormerixType.SelectedItem = curItem.SubItems[4].Text;
                        this.m_cbNormerixType.Visible = true;
                        m_cbNormerixType.BringToFront();
                        m_cbNormerixType.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the category combo when the click X falls inside the category column. The combo
        /// lists each distinct non-empty category among the row's candidate types, in first-seen
        /// order, and typeDic is refreshed for the follow-up in comboBox1_SelectedIndexChanged.
        /// </summary>
        private void ClickNormerixCategory(MouseEventArgs e)
        {
            Rectangle curBound = curItem.Bounds;

            Size listViewSize = curTreeListView.Size;
            int listViewWidth = listViewSize.Width;
            int curWidth = curTreeListView.Columns[0].Width + curTreeListView.Columns[1].Width;
            curBound.X = curBound.X + curWidth - 6;
            curBound.Y = curBound.Y - 2;
            curBound.Width = curTreeListView.Columns[2].Width;
            curBound = curTreeListView.RectangleToScreen(curBound);
            curBound = this.RectangleToClient(curBound);

            if (curBound.X + curBound.Width > listViewWidth - 8)
            {
                curBound.Width = listViewWidth - 6 - curBound.X;
            }

            if (e.X >= curBound.X && e.X <= curBound.X + curBound.Width)
            {
                treeIndex = 2;

                this.m_cbNormerixType.Visible = false;

                this.m_cbNormerixType.Bounds = curBound;

                m_cbNormerixType.Items.Clear();

                HashSet<string> hashNormerixType = RevitController.GetCanBeNORMERIXType(curItem.Parent.Parent.Text, curItem.Tag as FamilyTag, RevitModel.Current().RevitDataCollection[0]);

                if (hashNormerixType.Count == 0)
                {
                    hashNormerixType.Add(curItem.SubItems[3].Text);
                }

                List<string> normerixCategories = new List<string>();
                typeDic.Clear();

                foreach (string str in hashNormerixType)
                {
                    bool blstrueorfalse = false;

                    string curCategory = Utility.GetNormerixCategory(str, ref blstrueorfalse);

                    if (typeDic.ContainsKey(curCategory))
                    {
                        typeDic[curCategory].Add(str);
                    }
                    else
                    {
                        List<String> tmpList = new List<String>();
                        tmpList.Add(str);
                        typeDic[curCategory] = tmpList;
                    }

                    if (!normerixCategories.Contains(curCategory))
                    {
                        normerixCategories.Add(curCategory);
                    }
                }

                foreach (string str in normerixCategories)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        this.m_cbNormerixType.Items.Add(str);
                    }
                }

                this.m_cbNormerixType.SelectedItem = curItem.SubItems[2].Text;

                this.m_cbNormerixType.Visible = true;
                m_cbNormerixType.BringToFront();
                m_cbNormerixType.Focus();
            }
        }

        /// <summary>
        /// Opens the name box only after a double click, and only when the X falls in column 0 past
        /// its first 80 pixels. The flag is reset on every call, so a single click never opens the
        /// box.
        /// </summary>
        private void ClickSymbolName(MouseEventArgs e)
        {
            if (isDClick)
            {
                isNameEditable = true;

                Rectangle curBound = curItem.SubItems[0].Bounds;
                curBound.X = curBound.X + 80 - 6;
                curBound.Y = curBound.Y - 2;
                curBound.Width = curTreeListView.Columns[0].Width - 80;
                curBound = curTreeListView.RectangleToScreen(curBound);
                curBound = this.RectangleToClient(curBound);

                if (e.X >= curBound.X && e.X <= curBound.X + curBound.Width)
                {
                    this.m_tbName.Visible = false;

                    this.m_tbName.Bounds = curBound;

                    m_tbName.Text = curItem.SubItems[0].Text;

                    this.m_tbName.Visible = true;
                    m_tbName.BringToFront();
                    m_tbName.Focus();
                }
            }

            isDClick = false;
        }

        /// <summary>
        /// Handles a click on either list. Ctrl or Shift gathers the selection and turns batch mode
        /// on. In batch mode a click inside the selected block opens the batch combo, and a click
        /// outside ends batch mode. For a type row, a second click on the current row counts as a
        /// double click, the row is highlighted, the preview is refreshed while the 3D toggle is
        /// on, and each cell editor opens only if the click is inside its own column.
        /// </summary>
        private void treeListViewNORMERIXType_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                TreeListViewItem cachedCurItem = null;

                #region 多行刷新GLDType
                if (curItem != null)
                {
                    // The previous row is remembered only outside multi-selection, so a repeat
                    // click while rows are selected does not count as a double click.
                    if (!(IsMultiRowSelected()))
                    {
                        cachedCurItem = curItem;
                        curItem.BackColor = defaultColor;
                    }
                }

                sClickPt = e.Location;
                bool test = false;

                if ((ModifierKeys & Keys.Control) == Keys.Control)
                {
                    GetSelectedRows();
                    isBatchSelectable = true;
                    test = true;
                }

                if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    GetSelectedRows();
                    isBatchSelectable = true;
                    test = true;
                }


                //如果按下鼠标的点属于已选择区域
                curItem = curTreeListView.GetItemAt(new Point(e.X, e.Y));

                // test is true when this click itself held Ctrl or Shift, so the click that builds
                // the selection does not also open the combo.
                if (isBatchSelectable && !test)
                {
                    bool isCurrentRow = IsContainCurrentRow(e.Location);
                    if (isCurrentRow)//选择区域刷新时通过ComboBox
                    {
                        mousePt = e.Location;

                        if (curItem.ChildrenCount > 0) //选择为非构建行则不返回
                        {
                            return;
                        }

                        //获取已选择行的交集
                        List<string> intersectItems = GetIntersectItems();

                        if (intersectItems == null)  //无交集返回
                        {
                            return;
                        }

                        bool IsSuc = ShowComboBox(curItem, e.Location, intersectItems);

                        if (IsSuc)  //选择复合多行:强置comboBox再返回
                        {
                            return;
                        }
                    }
                    else
                    {
                        ResetToDefaultColor();
                        isBatchSelectable = false;
                        mousePt = Point.Empty;
                    }
                }

                if (curItem == null || curItem.ChildrenCount > 0) return;

                if (curItem == cachedCurItem)
                {
                    isDClick = true;
                }

                curItem.BackColor = multiSelectedColor;

                preSelectRows.Clear();
                preSelectRows.Add(curItem);

                curItem.Selected = true;

                FamilyTag symbolTag = curItem.Tag as FamilyTag;
                if (symbolTag == null) return;

                FamilyTag refFamilyTypeTag = curItem.Parent.Parent.Tag as FamilyTag;
                if (refFamilyTypeTag == null) return;

                RevitData curRData = null;

                bool isLinkModle = false;

                // Only rows under a model root have a third ancestor. Rows from a linked document
                // show a saved type image, because the preview view belongs to the current
                // document.
                if (curItem.Parent.Parent.Parent != null)
                {
                    if (curItem.Parent.Parent.Parent.Tag is RevitData)
                    {
                        curRData = curItem.Parent.Parent.Parent.Tag as RevitData;
                        Document tmpDocument = curRData.Document;

                        if (tmpDocument.IsLinked)
                        {
                            isLinkModle = true;
                        }
                    }
                }

                if (m_isShow)
                {
                    if (isLinkModle)
                    {
                        this.m_elementHost.Visible = false;
                        pictureBox1.Visible = true;
                        if (!(curItem.Parent.Parent.Parent.Tag is RevitData)) return;

                        curRData = curItem.Parent.Parent.Parent.Tag as RevitData;

                        string imagePath = getFamilyTypePreviewImage(symbolTag.ID, curRData);

                        try
                        {
                            FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
                            System.Drawing.Image img = System.Drawing.Image.FromStream(fs);
                            fs.Close();
                            pictureBox1.Image = img;
                        }
                        catch (System.Exception)
                        {
                            pictureBox1.Image = null;
                        }
                    }
                    else
                    {
                        m_elementHost.Visible = true;
                        pictureBox1.Visible = false;
                        PreviewElement(refFamilyTypeTag.ID, symbolTag.ID);
                    }
                }

                if (curRData == null)
                {
                    curRData = RevitModel.FindRevtiDataById(-1);
                }

                ClickNormerixType(e);
                ClickConcGrade(e);
                ClickNormerixCategory(e);
                ClickSymbolName(e);
                #endregion
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Erases a leftover drag frame before running the shared click handling.
        /// </summary>
        private void treeListViewNoMatch_MouseClick(object sender, MouseEventArgs e)
        {
            //擦除上一次绘制
            RevertFrame(drawCellBound);

            treeListViewNORMERIXType_MouseClick(sender, e);
        }

        #region 页面切换

        /// <summary>
        /// 全部按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioAll_Click(object sender, EventArgs e)
        {
            //埋点-全部构件
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20402", "", "");

            this.treeListViewNORMERIXType.Visible = true;


            this.treeListViewNoMatch.Visible = false;

            curTreeListView = treeListViewNORMERIXType;

            this.m_btnApply.Visible = true;
            pageIndex = 1;

            this.m_btnBatchModifyName.Enabled = false;
            this.btnRule.Enabled = false;
        }

        /// <summary>
        /// 未转换按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioNoMatch_Click(object sender, EventArgs e)
        {
            //埋点-未转换构件
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20401", "", "");

            this.treeListViewNORMERIXType.Visible = false;

            this.treeListViewNoMatch.Visible = true;

            curTreeListView = this.treeListViewNoMatch;

            this.m_btnApply.Visible = false;

            pageIndex = 0;
            this.m_btnBatchModifyName.Enabled = true;
            this.btnRule.Enabled = true;

        }
        #endregion

        #region 应用 子表操作
        /// <summary>
        /// 构件页面应用模型构件及类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnApply_Click_1(object sender, EventArgs e)
        {
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20403", "", "");

            foreach (TreeListViewItem item in treeListViewNORMERIXType.CheckedItems)
            {
                FamilyTag symbolTag = null;

                RevitData revitData = null;

                if (!Utility.GetTreeItemData(item, ref symbolTag, ref revitData))
                {
                    continue;
                }

                if (symbolTag == null || revitData == null) continue;

                if (changedElements.ContainsKey(revitData.UniqueID) && changedElements[revitData.UniqueID] != null)
                {
                    HashSet<Element> tmpElem = revitData.SymbolTable[symbolTag];

                    foreach (Element ele in tmpElem)
                    {
                        if (!changedElements[revitData.UniqueID].Contains(ele))
                        {
                            changedElements[revitData.UniqueID].Add(ele);
                        }
                    }
                }
                else
                {
                    HashSet<Element> hSet = new HashSet<Element>(ElementComparer.Comparer);

                    foreach (Element ele in revitData.SymbolTable[symbolTag])
                    {
                        hSet.Add(ele);
                    }

                    changedElements[revitData.UniqueID] = hSet;
                }
            }

            initTreelistViewNoMatch(changedElements);

            foreach (TreeListViewItem item in treeListViewNORMERIXType.CheckedItems)
            {
                FamilyTag symbolTag = null;

                RevitData revitData = null;

                if (!Utility.GetTreeItemData(item, ref symbolTag, ref revitData))
                {
                    continue;
                }

                if (symbolTag == null || revitData == null) continue;

                revitData.NORMERIXTypeTable[symbolTag] = "";

                Utility.SetTreeItemFromRefItem(treeListViewNoMatch, revitData, item);
            }
        }
        #endregion

        /// <summary>
        /// 显示三位预览图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnThreeDim_Click(object sender, EventArgs e)
        {
            //埋点-三维预览
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20404", "", "");

            if (m_isShow)
            {
                this.m_btnThreeDim.BackColor = m_oldColor;
                m_isShow = false;
            }
            else
            {
                this.m_btnThreeDim.BackColor = System.Drawing.Color.LightBlue;
                m_isShow = true;
            }

            if (m_isShow)
            {
                if (curItem == null || curItem.ChildrenCount > 0) return;

                FamilyTag symbolTag = curItem.Tag as FamilyTag;
                if (symbolTag == null) return;

                FamilyTag refFamilyTypeTag = curItem.Parent.Parent.Tag as FamilyTag;
                if (refFamilyTypeTag == null) return;

                RevitData curRData = null;

                bool isLinkModle = false;

                if (curItem.Parent.Parent.Parent != null)
                {
                    if (curItem.Parent.Parent.Parent.Tag is RevitData)
                    {
                        curRData = curItem.Parent.Parent.Parent.Tag as RevitData;
                        Document tmpDocument = curRData.Document;

                        if (tmpDocument.IsLinked)
                        {
                            isLinkModle = true;
                        }
                    }
                }



                if (isLinkModle)
                {
                    this.m_elementHost.Visible = false;
                    pictureBox1.Visible = true;
                    if (!(curItem.Parent.Parent.Parent.Tag is RevitData)) return;

                    curRData = curItem.Parent.Parent.Parent.Tag as RevitData;

                    string imagePath = getFamilyTypePreviewImage(symbolTag.ID, curRData);

                    try
                    {
                        FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
                        System.Drawing.Image img = System.Drawing.Image.FromStream(fs);
                        fs.Close();
                        pictureBox1.Image = img;
                    }
                    catch (System.Exception)
                    {
                        pictureBox1.Image = null;
                    }
                }
                else
                {
                    m_elementHost.Visible = true;
                    pictureBox1.Visible = false;
                    PreviewElement(refFamilyTypeTag.ID, symbolTag.ID);
                }

            }
            else
            {
                m_richTextBox.Visible = true;
                pictureBox1.Visible = false;
                m_elementHost.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Columns 2 to 4 of both lists get no width here, so they keep the
        /// default width that GetColumnIndex and the Click* helpers add up. The full list sorts
        /// ascending by column 0, while the unconverted list keeps insertion order.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Step2));
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer2 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.ToolStripSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripCancelAll = new System.Windows.Forms.ToolStripMenuItem();
            this.折叠ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.展开ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.imagePanel = new System.Windows.Forms.Panel();
            this.m_richTextBox = new System.Windows.Forms.RichTextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.m_tbName = new System.Windows.Forms.TextBox();
            this.m_cbNormerixType = new System.Windows.Forms.ComboBox();
            this.m_btnBatchModifyName = new System.Windows.Forms.Button();
            this.treeListViewNoMatch = new System.Windows.Forms.TreeListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioAll = new System.Windows.Forms.RadioButton();
            this.radioNoMatch = new System.Windows.Forms.RadioButton();
            this.treeListViewNORMERIXType = new System.Windows.Forms.TreeListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.btnRule = new System.Windows.Forms.Button();
            this.m_btnApply = new System.Windows.Forms.Button();
            this.m_btnThreeDim = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            this.imagePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contentPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ToolStripSelectAll
            // 
            this.ToolStripSelectAll.Name = "ToolStripSelectAll";
            this.ToolStripSelectAll.Size = new System.Drawing.Size(124, 22);
            this.ToolStripSelectAll.Text = "全选";
            this.ToolStripSelectAll.Click += new System.EventHandler(this.ToolStripSelectAll_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripSelectAll,
            this.ToolStripCancelAll,
            this.折叠ToolStripMenuItem,
            this.展开ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(125, 92);
            // 
            // ToolStripCancelAll
            // 
            this.ToolStripCancelAll.Name = "ToolStripCancelAll";
            this.ToolStripCancelAll.Size = new System.Drawing.Size(124, 22);
            this.ToolStripCancelAll.Text = "全消";
            this.ToolStripCancelAll.Click += new System.EventHandler(this.ToolStripCancelAll_Click);
            // 
            // 折叠ToolStripMenuItem
            // 
            this.折叠ToolStripMenuItem.Name = "折叠ToolStripMenuItem";
            this.折叠ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.折叠ToolStripMenuItem.Text = "全部折叠";
            this.折叠ToolStripMenuItem.Click += new System.EventHandler(this.折叠ToolStripMenuItem_Click);
            // 
            // 展开ToolStripMenuItem
            // 
            this.展开ToolStripMenuItem.Name = "展开ToolStripMenuItem";
            this.展开ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.展开ToolStripMenuItem.Text = "全部展开";
            this.展开ToolStripMenuItem.Click += new System.EventHandler(this.展开ToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "1.png");
            this.imageList1.Images.SetKeyName(1, "1.png");
            this.imageList1.Images.SetKeyName(2, "3.png");
            // 
            // imagePanel
            // 
            this.imagePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePanel.BackColor = System.Drawing.SystemColors.Control;
            this.imagePanel.Controls.Add(this.m_richTextBox);
            this.imagePanel.Controls.Add(this.pictureBox1);
            this.imagePanel.Controls.Add(this.m_elementHost);
            this.imagePanel.Location = new System.Drawing.Point(543, 38);
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.Size = new System.Drawing.Size(253, 407);
            this.imagePanel.TabIndex = 43;
            // 
            // m_richTextBox
            // 
            this.m_richTextBox.Enabled = false;
            this.m_richTextBox.Font = new System.Drawing.Font("宋体", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_richTextBox.ForeColor = System.Drawing.Color.Silver;
            this.m_richTextBox.Location = new System.Drawing.Point(0, 0);
            this.m_richTextBox.Name = "m_richTextBox";
            this.m_richTextBox.Size = new System.Drawing.Size(250, 404);
            this.m_richTextBox.TabIndex = 91;
            this.m_richTextBox.Text = "\n\n\n\n\n\n\n\n3D Model Display";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(250, 404);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 90;
            this.pictureBox1.TabStop = false;
            // 
            // m_elementHost
            // 
            this.m_elementHost.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_elementHost.Location = new System.Drawing.Point(0, 0);
            this.m_elementHost.Name = "m_elementHost";
            this.m_elementHost.Size = new System.Drawing.Size(250, 404);
            this.m_elementHost.TabIndex = 0;
            this.m_elementHost.Text = "elementHost1";
            this.m_elementHost.Child = null;
            // 
            // contentPanel
            // 
            this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.contentPanel.BackColor = System.Drawing.SystemColors.Control;
            this.contentPanel.Controls.Add(this.m_tbName);
            this.contentPanel.Controls.Add(this.m_cbNormerixType);
            this.contentPanel.Controls.Add(this.m_btnBatchModifyName);
            this.contentPanel.Controls.Add(this.treeListViewNoMatch);
            this.contentPanel.Controls.Add(this.groupBox1);
            this.contentPanel.Controls.Add(this.treeListViewNORMERIXType);
            this.contentPanel.Controls.Add(this.btnRule);
            this.contentPanel.Location = new System.Drawing.Point(6, 1);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(534, 418);
            this.contentPanel.TabIndex = 42;
            // 
            // m_tbName
            // 
            this.m_tbName.Location = new System.Drawing.Point(6, 63);
            this.m_tbName.Name = "m_tbName";
            this.m_tbName.Size = new System.Drawing.Size(100, 21);
            this.m_tbName.TabIndex = 91;
            // 
            // m_cbNormerixType
            // 
            this.m_cbNormerixType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbNormerixType.FormattingEnabled = true;
            this.m_cbNormerixType.Location = new System.Drawing.Point(408, 106);
            this.m_cbNormerixType.Name = "m_cbNormerixType";
            this.m_cbNormerixType.Size = new System.Drawing.Size(55, 20);
            this.m_cbNormerixType.TabIndex = 90;
            // 
            // m_btnBatchModifyName
            // 
            this.m_btnBatchModifyName.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_btnBatchModifyName.Location = new System.Drawing.Point(305, 7);
            this.m_btnBatchModifyName.Name = "m_btnBatchModifyName";
            this.m_btnBatchModifyName.Size = new System.Drawing.Size(101, 23);
            this.m_btnBatchModifyName.TabIndex = 89;
            this.m_btnBatchModifyName.Text = "批量修改族名称";
            this.m_btnBatchModifyName.UseVisualStyleBackColor = true;
            this.m_btnBatchModifyName.Click += new System.EventHandler(this.m_btnBatchModifyName_Click);
            // 
            // treeListViewNoMatch
            // 
            this.treeListViewNoMatch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListViewNoMatch.CheckBoxes = System.Windows.Forms.CheckBoxesTypes.Recursive;
            this.treeListViewNoMatch.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader4,
            this.columnHeader10});
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeListViewNoMatch.Comparer = treeListViewItemCollectionComparer1;
            this.treeListViewNoMatch.ContextMenuStrip = this.contextMenuStrip1;
            this.treeListViewNoMatch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.treeListViewNoMatch.GridLines = true;
            this.treeListViewNoMatch.Location = new System.Drawing.Point(0, 35);
            this.treeListViewNoMatch.Name = "treeListViewNoMatch";
            this.treeListViewNoMatch.Size = new System.Drawing.Size(534, 389);
            this.treeListViewNoMatch.SmallImageList = this.imageList1;
            this.treeListViewNoMatch.Sorting = System.Windows.Forms.SortOrder.None;
            this.treeListViewNoMatch.TabIndex = 88;
            this.treeListViewNoMatch.UseCompatibleStateImageBehavior = false;
            this.treeListViewNoMatch.Visible = false;
            this.treeListViewNoMatch.BeforeExpand += new System.Windows.Forms.TreeListViewCancelEventHandler(this.treeListViewNoMatch_BeforeExpand);
            this.treeListViewNoMatch.BeforeCollapse += new System.Windows.Forms.TreeListViewCancelEventHandler(this.treeListViewNoMatch_BeforeCollapse);
            this.treeListViewNoMatch.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeListViewNoMatch_MouseClick);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Revit模型";
            this.columnHeader3.Width = 190;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Revit原材质";
            this.columnHeader8.Width = 120;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "算量类型";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "算量类别";
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "混凝土强度等级";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioAll);
            this.groupBox1.Controls.Add(this.radioNoMatch);
            this.groupBox1.Location = new System.Drawing.Point(0, -7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(178, 42);
            this.groupBox1.TabIndex = 23;
            this.groupBox1.TabStop = false;
            // 
            // radioAll
            // 
            this.radioAll.AutoSize = true;
            this.radioAll.Checked = true;
            this.radioAll.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.radioAll.Location = new System.Drawing.Point(6, 14);
            this.radioAll.Name = "radioAll";
            this.radioAll.Size = new System.Drawing.Size(74, 21);
            this.radioAll.TabIndex = 1;
            this.radioAll.TabStop = true;
            this.radioAll.Text = "全部构件";
            this.radioAll.UseVisualStyleBackColor = true;
            this.radioAll.Click += new System.EventHandler(this.radioAll_Click);
            // 
            // radioNoMatch
            // 
            this.radioNoMatch.AutoSize = true;
            this.radioNoMatch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.radioNoMatch.Location = new System.Drawing.Point(83, 14);
            this.radioNoMatch.Name = "radioNoMatch";
            this.radioNoMatch.Size = new System.Drawing.Size(86, 21);
            this.radioNoMatch.TabIndex = 2;
            this.radioNoMatch.Text = "未转化构件";
            this.radioNoMatch.UseVisualStyleBackColor = true;
            this.radioNoMatch.Click += new System.EventHandler(this.radioNoMatch_Click);
            // 
            // treeListViewNORMERIXType
            // 
            this.treeListViewNORMERIXType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListViewNORMERIXType.CheckBoxes = System.Windows.Forms.CheckBoxesTypes.Recursive;
            this.treeListViewNORMERIXType.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader2,
            this.columnHeader7});
            treeListViewItemCollectionComparer2.Column = 0;
            treeListViewItemCollectionComparer2.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.treeListViewNORMERIXType.Comparer = treeListViewItemCollectionComparer2;
            this.treeListViewNORMERIXType.ContextMenuStrip = this.contextMenuStrip1;
            this.treeListViewNORMERIXType.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.treeListViewNORMERIXType.GridLines = true;
            this.treeListViewNORMERIXType.Location = new System.Drawing.Point(0, 35);
            this.treeListViewNORMERIXType.Name = "treeListViewNORMERIXType";
            this.treeListViewNORMERIXType.Size = new System.Drawing.Size(534, 379);
            this.treeListViewNORMERIXType.SmallImageList = this.imageList1;
            this.treeListViewNORMERIXType.TabIndex = 28;
            this.treeListViewNORMERIXType.UseCompatibleStateImageBehavior = false;
            this.treeListViewNORMERIXType.BeforeExpand += new System.Windows.Forms.TreeListViewCancelEventHandler(this.treeListViewNORMERIXType_BeforeExpand);
            this.treeListViewNORMERIXType.BeforeCollapse += new System.Windows.Forms.TreeListViewCancelEventHandler(this.treeListViewNORMERIXType_BeforeCollapse);
            this.treeListViewNORMERIXType.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeListViewNORMERIXType_MouseClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Revit模型";
            this.columnHeader1.Width = 190;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Revit原材质";
            this.columnHeader5.Width = 120;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "算量类型";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "算量类别";
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "混凝土强度等级";
            // 
            // btnRule
            // 
            this.btnRule.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnRule.Location = new System.Drawing.Point(412, 7);
            this.btnRule.Name = "btnRule";
            this.btnRule.Size = new System.Drawing.Size(101, 23);
            this.btnRule.TabIndex = 41;
            this.btnRule.Text = "构件转换规则";
            this.btnRule.UseVisualStyleBackColor = true;
            this.btnRule.Click += new System.EventHandler(this.btnRule_Click);
            // 
            // m_btnApply
            // 
            this.m_btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnApply.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_btnApply.Location = new System.Drawing.Point(453, 424);
            this.m_btnApply.Name = "m_btnApply";
            this.m_btnApply.Size = new System.Drawing.Size(87, 23);
            this.m_btnApply.TabIndex = 44;
            this.m_btnApply.Text = "应用到未转化构件";
            this.m_btnApply.UseVisualStyleBackColor = true;
            this.m_btnApply.Click += new System.EventHandler(this.m_btnApply_Click_1);
            // 
            // m_btnThreeDim
            // 
            this.m_btnThreeDim.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_btnThreeDim.Location = new System.Drawing.Point(525, 8);
            this.m_btnThreeDim.Name = "m_btnThreeDim";
            this.m_btnThreeDim.Size = new System.Drawing.Size(89, 23);
            this.m_btnThreeDim.TabIndex = 45;
            this.m_btnThreeDim.Text = "Turn on 3D Display";
            this.m_btnThreeDim.UseVisualStyleBackColor = true;
            this.m_btnThreeDim.Click += new System.EventHandler(this.m_btnThreeDim_Click);
            // 
            // Step2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnThreeDim);
            this.Controls.Add(this.m_btnApply);
            this.Controls.Add(this.imagePanel);
            this.Controls.Add(this.contentPanel);
            this.Name = "Step2";
            this.Size = new System.Drawing.Size(800, 450);
            this.contextMenuStrip1.ResumeLayout(false);
            this.imagePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
