/*
 * A dialog that shows the Revit model as a three-level tree of category rows, their family rows,
 * and leaf rows under each family, and lets the user assign each leaf a target type. Rows are
 * built from curData's category and family tables, and leaves show their current entry in
 * curData.NORMERIXTypeTable. A left click in the second column of a leaf moves the shared
 * drop-down over that cell and fills it from RevitController.GetCanBeNORMERIXType. Picking an
 * entry writes it to the cell and to NORMERIXTypeTable at once, and OK asks StoragerManager to
 * store the table.
 */
namespace Revit2GFCControls
{
    ///構件與概念轉換規則控制窗口：類Name——族Label_概念GLType
    public partial class NORMERIXRulesForm : System.Windows.Forms.Form
    {
        private Autodesk.Revit.DB.Document m_doc = null;
        private Revit2GFCModel.RevitData curData = null;
        /// <summary>
        /// Leaf row the drop-down is editing; it is set on each left click and read when the
        /// selection changes.
        /// </summary>
        private System.Windows.Forms.TreeListViewItem lvi = null;
        /// <summary>
        /// Maps each category tag to its family tags; captured from curData at construction and
        /// read again on each rebuild.
        /// </summary>
        private System.Collections.Generic.Dictionary<Revit2GFCModel.FamilyTag, System.Collections.Generic.HashSet<Revit2GFCModel.FamilyTag>> categoryTable = null;
        /// <summary>
        /// Maps a family tag to the tags listed under it as leaf rows.
        /// </summary>
        private System.Collections.Generic.Dictionary<Revit2GFCModel.FamilyTag, System.Collections.Generic.HashSet<Revit2GFCModel.FamilyTag>> familyTable = null;

        public NORMERIXRulesForm(Revit2GFCModel.RevitData data)
        {
            curData = data;
            m_doc = data.Document;
            categoryTable = curData.CategoryTable;
            familyTable = curData.FamilyTable;

            // Handlers on the tree are attached in Load, after the designer code has created it.
            InitializeComponent();
            Load += new System.EventHandler(eventHandler_Load);
        }

        private void eventHandler_Load(object sender, System.EventArgs e)
        {
            treeListViewGCLRules.Visible = true;
            // The drop-down floats over the list, so a drag or scroll hides it rather than leaving
            // it over a moved row.
            treeListViewGCLRules.LButtonClick += new System.Windows.Forms.TreeListViewLButtonClickEventHandler(treeListViewGCLRules_LButtonClick);
            treeListViewGCLRules.BeginDrag += new System.Windows.Forms.TreeListViewBeginDragEventHandler(treeListViewGCLRules_BeginDrag);
            treeListViewGCLRules.BeginScroll += new System.Windows.Forms.TreeListViewBeginScrollEventHandler(treeListViewGCLRules_BeginScroll);

            treeListViewGCLRules.CheckBoxes = System.Windows.Forms.CheckBoxesTypes.None;
            treeListViewGCLRules.BackColor = System.Drawing.Color.White;
            System.Windows.Forms.ImageList imgl = new System.Windows.Forms.ImageList();
            // Index 0 is the parent-node image used by category and family rows; index 1 is the
            // child-node image used by leaves.
            imgl.Images.Add(Resources.ParentNode);
            imgl.Images.Add(Resources.ChildNode);
            treeListViewGCLRules.SmallImageList = imgl;

            //初始化TreeListView
            initTreeListView();

            initComboxGCL();
        }

        /// <summary>
        /// 初始化过滤规则TreeListView
        /// </summary>
        private void initTreeListView()
        {
            // Columns and rows are cleared first, so a rebuild after the rule dialog does not
            // duplicate them.
            treeListViewGCLRules.Columns.Clear();
            treeListViewGCLRules.Items.Clear();
            treeListViewGCLRules.Columns.Add("Revit模型", 300);
            treeListViewGCLRules.Columns.Add("算量模型", 150);

            foreach (System.Collections.Generic.KeyValuePair<Revit2GFCModel.FamilyTag, System.Collections.Generic.HashSet<Revit2GFCModel.FamilyTag>> pair in categoryTable)
            {
                System.Windows.Forms.TreeListViewItem parentLVI = new System.Windows.Forms.TreeListViewItem();
                parentLVI.ImageIndex = 0;
                parentLVI.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
                parentLVI.Text = pair.Key.Name;
                // Category and family rows get an empty second cell and no Tag, which is how the
                // click handler tells them apart from leaves.
                parentLVI.SubItems.Add("");
                foreach (Revit2GFCModel.FamilyTag tag in pair.Value)
                {
                    // This local shadows the lvi field and holds the family-level row.
                    System.Windows.Forms.TreeListViewItem lvi = new System.Windows.Forms.TreeListViewItem();
                    lvi.ImageIndex = 0;
                    lvi.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
                    lvi.Text = tag.Name;
                    lvi.SubItems.Add("");

                    // A family with no entry in familyTable still appears, without children.
                    if (familyTable.ContainsKey(tag))
                    {
                        System.Collections.Generic.HashSet<Revit2GFCModel.FamilyTag> hsFamilyTags = familyTable[tag];
                        foreach (Revit2GFCModel.FamilyTag item in hsFamilyTags)
                        {
                            System.Windows.Forms.TreeListViewItem subLVI = new System.Windows.Forms.TreeListViewItem();
                            subLVI.ImageIndex = 1;
                            subLVI.Text = item.Name;
                            // The FamilyTag in Tag marks the row as editable and is the key
                            // written into NORMERIXTypeTable.
                            subLVI.Tag = item;
                            // Every leaf gets a second cell, empty when no mapping exists yet,
                            // because the click handler reads SubItems[1].
                            if (curData.NORMERIXTypeTable.ContainsKey(item))
                                subLVI.SubItems.Add(curData.NORMERIXTypeTable[item]);
                            else
                                subLVI.SubItems.Add("");
                            lvi.Items.Add(subLVI);
                        }
                    }
                    parentLVI.Items.Add(lvi);
                }
                treeListViewGCLRules.Items.Add(parentLVI);
            }

            treeListViewGCLRules.ExpandAll();
        }

        private void initComboxGCL()
        {
            comboBoxGCL.LostFocus += new System.EventHandler(comboBoxGCL_LostFocus);
            comboBoxGCL.SelectedIndexChanged += new System.EventHandler(comboBoxGCL_SelectedIndexChanged);
        }

        /// <summary>
        /// 不启用
        /// </summary>
        private void radioNoRules_CheckedChanged(object sender, System.EventArgs e)
        {
            treeListViewGCLRules.Visible = false;
        }

        /// <summary>
        /// 启用
        /// </summary>
        private void radioAll_CheckedChanged(object sender, System.EventArgs e)
        {
            treeListViewGCLRules.Visible = true;
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // Storing happens only here; the choices themselves went into
            // curData.NORMERIXTypeTable as each one was picked.
            Revit2GFCModel.StoragerManager.GetInstance(Revit2GFCModel.RevitModel.Current().CurDocument).SetNORMERIXTypeTable();

            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Cancel closes without storing, and choices already written to
            // curData.NORMERIXTypeTable stay there.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// TreeListView的单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeListViewGCLRules_LButtonClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            lvi = treeListViewGCLRules.GetItemAt(new System.Drawing.Point(e.X, e.Y));
            if (lvi == null)
                return;
            // Only leaves pass: rows with children are ignored, and so are childless category or
            // family rows, since they carry no FamilyTag.
            if (lvi.ChildrenCount > 0 || !(lvi.Tag is Revit2GFCModel.FamilyTag))
                return;

            //定位控件位置
            System.Drawing.Rectangle cr = lvi.Bounds;
            System.Drawing.Size tlvSize = treeListViewGCLRules.Size;
            int tlvWidth = tlvSize.Width;
            int w1 = treeListViewGCLRules.Columns[0].Width;
            int w2 = treeListViewGCLRules.Columns[0].Width + treeListViewGCLRules.Columns[1].Width;
            // The drop-down is placed in form coordinates. X is the list's left edge plus the
            // first column width plus 2, Y is the row's top plus the list's top plus 2, and the
            // width is that of the second column. With the designer layout (left 12, width 542)
            // and columns of 300 and 150, this gives X = 314 and width 150.
            cr.X = treeListViewGCLRules.Left + treeListViewGCLRules.Columns[0].Width + 2;
            cr.Y = treeListViewGCLRules.Top + cr.Y + 2;
            cr.Width = treeListViewGCLRules.Columns[1].Width;
            // A box that would run past 8 pixels short of the list's width is cut to end 6 pixels
            // short. With a 250-wide second column, 314 + 250 exceeds 534, so the width becomes
            // 542 - 6 - 314 = 222.
            if (cr.X + cr.Width > tlvWidth - 8)
            {
                cr.Width = tlvWidth - 6 - cr.X;
            }
            //单击
            if (e.X < cr.X || e.X > cr.X + cr.Width)
                return;
            // Reached only when e.X lies between cr.X and cr.X + cr.Width, which is 314 to 464 in
            // the example above.
            comboBoxGCL.Bounds = cr;
            // The current mapping is shown as the drop-down's text before its list is refilled.
            comboBoxGCL.Text = lvi.SubItems[1].Text;
            comboBoxGCL.Items.Clear();
            // The drop-down is kept hidden while its list is replaced, then shown, raised and
            // focused below.
            comboBoxGCL.Visible = false;
            //定义构件的可用列表
            System.Collections.Generic.HashSet<string> hs = Revit2GFCCore.RevitController.GetCanBeNORMERIXType(lvi.Parent.Parent.Text, lvi.Tag as Revit2GFCModel.FamilyTag, curData);

            // The choices depend on the category name (the leaf's grandparent row), the leaf's tag
            // and curData, and are added in the set's enumeration order.
            foreach (string str in hs)
            {
                comboBoxGCL.Items.Add(str);
            }

            comboBoxGCL.Visible = true;
            comboBoxGCL.BringToFront();
            comboBoxGCL.Focus();
        }

        /// <summary>
        /// 当过滤条件确定后，把它的值赋为ComboBox的值
        /// </summary>
        private void comboBoxGCL_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lvi == null)
                return;
            // The choice replaces any earlier mapping for this tag, both in the cell and in
            // NORMERIXTypeTable.
            lvi.SubItems[1].Text = comboBoxGCL.Text;
            comboBoxGCL.Visible = false;
            if (lvi.Tag is Revit2GFCModel.FamilyTag)
            {
                curData.NORMERIXTypeTable[lvi.Tag as Revit2GFCModel.FamilyTag] = comboBoxGCL.Text;
            }
        }

        /// <summary>
        /// 失去焦点隐藏comboBox
        /// </summary>
        private void comboBoxGCL_LostFocus(object sender, System.EventArgs e)
        {
            comboBoxGCL.Visible = false;
        }

        /// <summary>
        /// 滚动条开始拖动的时候隐藏comboBox
        /// </summary>
        private void treeListViewGCLRules_BeginDrag(object sender)
        {
            comboBoxGCL.Visible = false;
        }

        /// <summary>
        /// 滚动条开始拖动的时候隐藏comboBox
        /// </summary>
        private void treeListViewGCLRules_BeginScroll(object sender)
        {
            comboBoxGCL.Visible = false;
        }

        private void btnGCLRules_Click(object sender, System.EventArgs e)
        {
            TransformRuleForm ruleForn = new TransformRuleForm();
            ruleForn.ShowDialog();

            // The tree is rebuilt only when the rule dialog ends with OK.
            if (ruleForn.DialogResult == System.Windows.Forms.DialogResult.OK)
                initTreeListView();
        }

        private void btnExpand_Click(object sender, System.EventArgs e)
        {
            treeListViewGCLRules.ExpandAll();
        }

        private void btnCollapse_Click(object sender, System.EventArgs e)
        {
            treeListViewGCLRules.CollapseAll();
        }
    }
}
