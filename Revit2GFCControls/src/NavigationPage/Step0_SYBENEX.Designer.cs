using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCCore.ElementTransformation;

namespace Revit2GFCControls.NavigationPage
{
    partial class Step0_SYBENEX
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Step2));
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer2 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.m_linkRevittree = new TreeViewEx();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripCancelAll = new System.Windows.Forms.ToolStripMenuItem();
            this.折叠ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.展开ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeListViewGLDType = new System.Windows.Forms.TreeListView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.floorGridView = new System.Windows.Forms.DataGridView();
            this.firstFloor = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.floorName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.floorHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.topLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bottomLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LiveID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.choseLevelMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.chooseAllL = new System.Windows.Forms.ToolStripMenuItem();
            this.cancelAllL = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.contextMenuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.floorGridView)).BeginInit();
            this.choseLevelMenu.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_linkRevittree
            // 
            this.m_linkRevittree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_linkRevittree.Indent = 19;
            this.m_linkRevittree.ItemHeight = 19;
            this.m_linkRevittree.Location = new System.Drawing.Point(6, 20);
            this.m_linkRevittree.Name = "m_linkRevittree";
            this.m_linkRevittree.Size = new System.Drawing.Size(188, 70);
            this.m_linkRevittree.TabIndex = 1;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Revit Model";
            this.columnHeader1.Width = 326;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripSelectAll,
            this.ToolStripCancelAll,
            this.折叠ToolStripMenuItem,
            this.展开ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(145, 92);
            // 
            // ToolStripSelectAll
            // 
            this.ToolStripSelectAll.Name = "ToolStripSelectAll";
            this.ToolStripSelectAll.Size = new System.Drawing.Size(144, 22);
            this.ToolStripSelectAll.Text = "Select All";
            this.ToolStripSelectAll.Click += new System.EventHandler(this.ToolStripSelectAll_Click);
            // 
            // ToolStripCancelAll
            // 
            this.ToolStripCancelAll.Name = "ToolStripCancelAll";
            this.ToolStripCancelAll.Size = new System.Drawing.Size(144, 22);
            this.ToolStripCancelAll.Text = "Cancel All";
            this.ToolStripCancelAll.Click += new System.EventHandler(this.ToolStripCancelAll_Click);
            // 
            // 折叠ToolStripMenuItem
            // 
            this.折叠ToolStripMenuItem.Name = "折叠ToolStripMenuItem";
            this.折叠ToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.折叠ToolStripMenuItem.Text = "Collapse All";
            this.折叠ToolStripMenuItem.Click += new System.EventHandler(this.折叠ToolStripMenuItem_Click);
            // 
            // 展开ToolStripMenuItem
            // 
            this.展开ToolStripMenuItem.Name = "展开ToolStripMenuItem";
            this.展开ToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.展开ToolStripMenuItem.Text = "Expand All";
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
            // columnHeader1
            // 
            this.columnHeader1.Text = "Revit Model";
            this.columnHeader1.Width = 326;
            // 
            // treeListViewGLDType
            // 
            this.treeListViewGLDType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListViewGLDType.CheckBoxes = System.Windows.Forms.CheckBoxesTypes.Recursive;
            this.treeListViewGLDType.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.treeListViewGLDType.Comparer = treeListViewItemCollectionComparer1;
            this.treeListViewGLDType.ContextMenuStrip = this.contextMenuStrip1;
            this.treeListViewGLDType.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.treeListViewGLDType.GridLines = true;
            this.treeListViewGLDType.Location = new System.Drawing.Point(6, 20);
            this.treeListViewGLDType.Name = "treeListViewGLDType";
            this.treeListViewGLDType.Size = new System.Drawing.Size(255, 353);
            this.treeListViewGLDType.SmallImageList = this.imageList1;
            this.treeListViewGLDType.TabIndex = 28;
            this.treeListViewGLDType.UseCompatibleStateImageBehavior = false;
            this.treeListViewGLDType.BeforeExpand += new System.Windows.Forms.TreeListViewCancelEventHandler(this.treeListViewGLDType_BeforeExpand);
            this.treeListViewGLDType.BeforeCollapse += new System.Windows.Forms.TreeListViewCancelEventHandler(this.treeListViewGLDType_BeforeCollapse);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.floorGridView);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(607, 220);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Reference Floor Setting";
            // 
            // floorGridView
            // 
            this.floorGridView.AllowUserToAddRows = false;
            this.floorGridView.AllowUserToDeleteRows = false;
            this.floorGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.floorGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.floorGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.floorGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.floorGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.floorGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.floorGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.firstFloor,
            this.floorName,
            this.floorHeight,
            this.topLevel,
            this.bottomLevel,this.LiveID});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.floorGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.floorGridView.Location = new System.Drawing.Point(6, 20);
            this.floorGridView.Name = "floorGridView";
            this.floorGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.floorGridView.RowHeadersVisible = false;
            this.floorGridView.RowTemplate.Height = 23;
            this.floorGridView.Size = new System.Drawing.Size(595, 194);
            this.floorGridView.TabIndex = 1;
            this.floorGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.floorGridView_CellClick);
            this.floorGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.floorGridView_CellContentClick);
            // 
            // firstFloor
            // 
            this.firstFloor.FillWeight = 50F;
            this.firstFloor.HeaderText = "Reference Floor";
            this.firstFloor.MinimumWidth = 65;
            this.firstFloor.Name = "firstFloor";
            this.firstFloor.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.firstFloor.Width = 65;
            // 
            // floorName
            // 
            this.floorName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.floorName.DefaultCellStyle = dataGridViewCellStyle3;
            this.floorName.HeaderText = "Floor Name";
            this.floorName.MinimumWidth = 120;
            this.floorName.Name = "floorName";
            this.floorName.ReadOnly = true;
            this.floorName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // floorHeight
            // 
            this.floorHeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.floorHeight.DefaultCellStyle = dataGridViewCellStyle4;
            this.floorHeight.HeaderText = "Floor Height(m)";
            this.floorHeight.MinimumWidth = 50;
            this.floorHeight.Name = "floorHeight";
            this.floorHeight.ReadOnly = true;
            this.floorHeight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // topLevel
            // 
            this.topLevel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.topLevel.DefaultCellStyle = dataGridViewCellStyle5;
            this.topLevel.HeaderText = "Top Elevation(m)";
            this.topLevel.MinimumWidth = 80;
            this.topLevel.Name = "topLevel";
            this.topLevel.ReadOnly = true;
            this.topLevel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // bottomLevel
            // 
            this.bottomLevel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.bottomLevel.DefaultCellStyle = dataGridViewCellStyle6;
            this.bottomLevel.HeaderText = "Bottom Elevation(m)";
            this.bottomLevel.MinimumWidth = 80;
            this.bottomLevel.Name = "bottomLevel";
            this.bottomLevel.ReadOnly = true;
            this.bottomLevel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // LiveID
            // 
            this.LiveID.HeaderText = "标高ID";
            this.LiveID.Name = "LiveID";
            this.LiveID.Visible = false;
            // 
            // choseLevelMenu
            // 
            this.choseLevelMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chooseAllL,
            this.cancelAllL});
            this.choseLevelMenu.Name = "contextMenuStrip1";
            this.choseLevelMenu.ShowImageMargin = false;
            this.choseLevelMenu.Size = new System.Drawing.Size(108, 48);
            // 
            // chooseAllL
            // 
            this.chooseAllL.AutoSize = false;
            this.chooseAllL.Name = "chooseAllL";
            this.chooseAllL.Size = new System.Drawing.Size(100, 22);
            this.chooseAllL.Text = "Select All";
            this.chooseAllL.Click += new System.EventHandler(this.chooseAllL_Click);
            // 
            // cancelAllL
            // 
            this.cancelAllL.AutoSize = false;
            this.cancelAllL.Name = "cancelAllL";
            this.cancelAllL.Size = new System.Drawing.Size(100, 22);
            this.cancelAllL.Text = "Cancel All";
            this.cancelAllL.Click += new System.EventHandler(this.cancelAllL_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_linkRevittree);
            this.groupBox2.Location = new System.Drawing.Point(3, 229);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(607, 158);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Linked Model to Export";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.treeListViewGLDType);
            this.groupBox3.Location = new System.Drawing.Point(610, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(267, 384);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Elements to Export";
            // 
            // Step0_SYBENEX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "Step0_SYBENEX";
            this.Size = new System.Drawing.Size(880, 390);
            this.Load += new System.EventHandler(this.Step0_SYBENEX_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.floorGridView)).EndInit();
            this.choseLevelMenu.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripSelectAll;
        private System.Windows.Forms.ToolStripMenuItem ToolStripCancelAll;
        private System.Windows.Forms.ToolStripMenuItem 折叠ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 展开ToolStripMenuItem;
        private TreeViewEx m_linkRevittree;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.TreeListView treeListViewGLDType;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip choseLevelMenu;
        private System.Windows.Forms.ToolStripMenuItem chooseAllL;
        private System.Windows.Forms.ToolStripMenuItem cancelAllL;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DataGridView floorGridView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn firstFloor;
        private System.Windows.Forms.DataGridViewTextBoxColumn floorName;
        private System.Windows.Forms.DataGridViewTextBoxColumn floorHeight;
        private System.Windows.Forms.DataGridViewTextBoxColumn topLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn bottomLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn LiveID;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;

        /// <summary>
        ///  To determine whether the element selection has been modified
        /// </summary>
        public void saveInfo()
        {
            bool isReuseLink = false;
            if (RevitModel.Current().RevitDataCollection.Count > 1) isReuseLink = true;

            List<FamilyTag> preFamilyTags = RevitModel.Current().getSelFailyTag();

            List<FamilyTag> curFamilyTags = new List<FamilyTag>();
            // Collect all checked type tags
            foreach (TreeListViewItem rOLTypeItem in treeListViewGLDType.Items)
            {
                foreach (TreeListViewItem rLTypeItem in rOLTypeItem.Items)
                {
                    foreach (TreeListViewItem rItem in rLTypeItem.Items)
                    {
                        if (isReuseLink)
                        {
                            foreach (TreeListViewItem gItem in rItem.Items)
                            {
                                if (gItem.Checked)
                                {
                                    FamilyTag tag = gItem.Tag as FamilyTag;
                                    curFamilyTags.Add(tag);
                                }
                            }
                        }
                        else
                        {
                            if (rItem.Checked)
                            {
                                FamilyTag tag = rItem.Tag as FamilyTag;
                                curFamilyTags.Add(tag);
                            }
                        }
                    }
                }
            }

            bool isMatch = preFamilyTags.Count == curFamilyTags.Count ;
            if (isMatch)
            {
                ProjectSetting.IsChanged = false;
                foreach (var preTag in preFamilyTags)
                {
                    isMatch = false;
                    foreach (var curTag in curFamilyTags)
                    {
                        if (curTag.Equals(preTag))
                        {
                            isMatch = true;
                            break;
                        }
                    }
                    if (!isMatch)
                    {
                        ProjectSetting.IsChanged = true;
                        break;
                    }
                }
            }
            else
            {
                ProjectSetting.IsChanged = true;
            }

            RevitModel.Current().setSelFailyTag(curFamilyTags);
        }

        /// <summary>
        ///  Initialize the control
        /// </summary>
        public void Step0_SYBENEX_Load(object sender, EventArgs e)
        {
            InitialFrm();
            initTreelistViewGLDType();
            m_linkRevittree.AfterCheckEx += LinkRevitTree_AfterClickEvent;
            this.m_linkRevittree.ExpandAll();
        }

        // Gets the IDs of all checked linked files
        private List<int> GetLinkIds()
        {
            List<int> linkIds = new List<int>();
            foreach (TreeNode node in m_linkRevittree.Nodes)
            {
                foreach (TreeNode childNode in node.Nodes)
                {
                    if (childNode.Tag != null && TreeViewEx.GetNodeState(childNode) == CheckState.Checked)
                    {
                        linkIds.Add((int)childNode.Tag);
                    }
                }
            }
            return linkIds;
        }

        /// Find if the page information has changed
        public void IsSelectionChanged()
        {
            IDictionary<string, string> projDict = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetProjectSetInfo();
            if (projDict != null)
            {
                RevitModel.Current().ProjectInfoSettingTable = projDict;
            }
            IDictionary<string, string> curProjDict = RevitModel.Current().ProjectInfoSettingTable;

            List<int> preLinkIds = GetLinkIds();
            string sPreLinkStr = "";
            foreach (int curId in preLinkIds)
            {
                sPreLinkStr += curId + ",";
            }
            sPreLinkStr = sPreLinkStr.TrimEnd(',');

            //Get the record ID of the linked file
            string sCurLinkStr = "";
            if (curProjDict != null && curProjDict.ContainsKey("LinkIds"))
            {
                sCurLinkStr = curProjDict["LinkIds"];
            }

            //If the page information is modified, information will be saved
            if (sPreLinkStr.CompareTo(sCurLinkStr) != 0)
            {
                ProjectSetting.IsChanged = true;
                ProjectInfoSetting();
                StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetProjectSetInfo(RevitModel.Current().ProjectInfoSettingTable);
            }
        }

        public bool InfoValidation()
        {
            return true;
        }

        /// Record the project information, save it at a specified location
        public void ProjectInfoSetting()
        {
            //Record the checked link IDs
            List<int> linkIds = GetLinkIds();
            string linkIdStr = "";
            foreach (int linkId in linkIds)
            {
                linkIdStr = linkIdStr + linkId + ",";
            }

            linkIdStr = linkIdStr.TrimEnd(',');

            Dictionary<string, string> projDict = new Dictionary<string, string>();
            projDict.Add("ProjectName", "Revit");
            projDict.Add("ProjectType", Convert.ToString(ProjectSetting.ProjectType));
            projDict.Add("StructureType", Convert.ToString(ProjectSetting.StructureType));
            projDict.Add("EavesHeight", Convert.ToString(ProjectSetting.EavesHeight));
            projDict.Add("LinkIds", linkIdStr);
            RevitModel.Current().ProjectInfoSettingTable = projDict;
        }

        /// <summary>
        /// Determine if any element in the tree is checked
        /// </summary>
        public bool isExistChecked(TreeListView treelist)
        {
            bool isReuseLink = false;
            if (RevitModel.Current().RevitDataCollection.Count > 1) isReuseLink = true;
            foreach (TreeListViewItem rOLTypeItem in treeListViewGLDType.Items)
            {
                foreach (TreeListViewItem rLTypeItem in rOLTypeItem.Items)
                {
                    foreach (TreeListViewItem rItem in rLTypeItem.Items)
                    {
                        if (isReuseLink)
                        {
                            foreach (TreeListViewItem gItem in rItem.Items)
                            {
                                if (gItem.Checked)
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            if (rItem.Checked)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Before you click Next page, take the check, the information must be completed!
        /// </summary>
        public bool checkVaild()
        {
            if (!FirstFloorValidation())
            {
                return false;
            }
            else if (!isExistChecked(treeListViewGLDType))
            {
                MessageBox.Show("No elements were selected, please reselect", "Prompt");
                return false;
            }

            return true;
        }

        /// Based on the link file selected by TreeView, the level of the link is filtered
        private void LinkRevitTree_AfterClickEvent(TreeNode node)
        {
            if (node == m_linkRevittree.CurClickNode)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20207", "", "");
            }

            List<int> linkIds = GetLinkIds();
            string linkIdStr = "";
            foreach (int linkId in linkIds)
            {
                linkIdStr += linkId + ",";
            }

            linkIdStr = linkIdStr.TrimEnd(',');
            IDictionary<string, string> projDict = new Dictionary<string, string>();
            projDict.Add("LinkIds", linkIdStr);
            RevitModel.Current().ProjectInfoSettingTable = projDict;
            //update floor data
            reloadFloorloadData();
            initTreelistViewGLDType();

            //setted the state. need to save
            ProjectSetting.IsChanged = true;
        }

        private void treeListViewNoMatch_BeforeExpand(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 1)
                e.Item.ImageIndex = 2;
        }

        private void treeListViewGLDType_BeforeExpand(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 1)
                e.Item.ImageIndex = 2;
        }

        private void treeListViewGLDType_BeforeCollapse(object sender, TreeListViewCancelEventArgs e)
        {
            if (e.Item.ImageIndex == 2)
            {
                if (e.Item.Items.Count > 0)
                {
                    e.Item.ImageIndex = 1;
                }
            }
        }

        // read project information and update tree
        private void ReadProjectInfo(IDictionary<string, string> dict, TreeNode root)
        { 
            ReadLinkInfo(dict, root);      
        }

        // read LinkInfo and update tree
        private void ReadLinkInfo(IDictionary<string, string> dict, TreeNode root)
        {
            try
            {
                List<int> checkedRvtLinkIds = new List<int>();
                string linkIds = dict["LinkIds"];
                if (!string.IsNullOrEmpty(linkIds))
                {
                    string[] idStrs = linkIds.Split(',');
                    foreach (var idStr in idStrs)
                    {
                        checkedRvtLinkIds.Add(int.Parse(idStr));
                    }
                }

                foreach (var revitData in RevitModel.Current().RevitDataCollection)
                {
                    if (revitData.Document.IsLinked)
                    {
                        // update link node
                        TreeNode linkNode = null;
                        string projName = Utility.GetProjectName(revitData.Document);
                        
                        if (projName.EndsWith(".IFC", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        if (checkedRvtLinkIds.Contains(revitData.UniqueID))
                        {
                            linkNode = m_linkRevittree.AddNodeEx(projName, CheckState.Checked, root);
                        }
                        else
                        {
                            linkNode = m_linkRevittree.AddNodeEx(projName, CheckState.Unchecked, root);
                        }
                        linkNode.Tag = revitData.UniqueID;

                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        ///     Initialize the treeview, component classification and component instance information loaded above
        /// </summary>
        private void initTreelistViewGLDType()
        {
            treeListViewGLDType.Items.Clear();
            bool isReuseLink = false;
            if (RevitModel.Current().RevitDataCollection.Count > 1) isReuseLink = true;
            //Load treeview for each model
            {
                foreach (RevitData revitData in RevitModel.Current().RevitDataCollection)
                {
                    if (!Utility.IsLinkCheck(revitData))
                        continue;
                    CreateTreeListView(treeListViewGLDType, revitData, revitData.CategoryTable, revitData.FamilyTable, isReuseLink, true);

                }
            }
            treeListViewGLDType.setCheckStatus(true);
            treeListViewGLDType.ExpandAll();
        }


        /// <summary>
        /// 该构件类别是否可设置专业
        /// </summary>
        /// <param name="categoryTag"></param>
        /// <returns></returns>
        public bool IsProfessionEnable(FamilyTag categoryTag)
        {
            HashSet<string> gldTypes = new HashSet<string>();
            foreach (GLDTypeConfig typeInfo in RevitModel.Current().GCLTypeConfigTable)
            {
                if (string.Compare(typeInfo.CategoryName, categoryTag.Name, true) == 0)
                {
                    gldTypes.UnionWith(typeInfo.GLDTypes);
                    break;
                }
            }

            foreach (string gldType in gldTypes)
            {
                string elemType = ElementTransformator.GetSimpleNormerixTypeName(gldType);
                if (ElementTransformator.NoProfessionElements.Contains(elemType))
                {
                    return false;
                }
            }
            return true;
        }

        private void CreateTreeListView(TreeListView treeList, RevitData curData,
            Dictionary<FamilyTag, HashSet<FamilyTag>> categoryTable,
            Dictionary<FamilyTag, HashSet<FamilyTag>> familyTable, bool hasRvtLink, bool compareSaveData = false)
        {
            TreeListViewItem linkItem = null;
            if (hasRvtLink)
            {
                linkItem = new TreeListViewItem();
                linkItem.Tag = curData;
                linkItem.ImageIndex = 1;
                linkItem.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
                string strLinkName = Utility.GetProjectName(curData.Document);
                if (curData.UniqueID != -1)
                    linkItem.Text = "Linked Model -" + strLinkName;
                else
                    linkItem.Text = strLinkName;
            }

            foreach (KeyValuePair<FamilyTag, HashSet<FamilyTag>> categoryElement in categoryTable)
            {
                TreeListViewItem categoryItem = new TreeListViewItem();
                categoryItem.ImageIndex = 1;
                categoryItem.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
                categoryItem.Text = categoryElement.Key.Name;
                categoryItem.SubItems.Add("");
                categoryItem.SubItems.Add("");
                categoryItem.SubItems.Add("");
                categoryItem.Tag = categoryElement.Key;

                foreach (FamilyTag tagItem in categoryElement.Value)
                {
                    TreeListViewItem familyItem = new TreeListViewItem();
                    familyItem.ImageIndex = 1;
                    familyItem.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
                    familyItem.Text = tagItem.Name;
                    familyItem.SubItems.Add("");
                    familyItem.SubItems.Add("");
                    familyItem.SubItems.Add("");
                    familyItem.Tag = tagItem;
                    if (familyTable.ContainsKey(tagItem))
                    {
                        HashSet<FamilyTag> types = familyTable[tagItem];

                        foreach (FamilyTag typeTag in types)
                        {
                            TreeListViewItem item = new TreeListViewItem();
                            item.Text = EdoCommonOperation.GetSymbolName(typeTag);
                            item.Tag = typeTag;
                            item.ImageIndex = 1;
                            item.ToolTipText = EdoCommonOperation.GetSymbolName(typeTag);
                            string gldCategory = "";
                            string gldType = "";
                            string revitMaterial = "";
                            string gldMaterial = "";
                            FamilyTag newTag = new FamilyTag(typeTag.Name, typeTag.ID, typeTag.SystemTypeName);
                            GetRowData(curData, ref newTag, ref revitMaterial, ref gldCategory, ref gldType, ref gldMaterial, false);

                            if (compareSaveData && curData.ElementTransData.ContainsKey(typeTag))
                            {
                                ElementTransInfo transInfo = curData.ElementTransData[typeTag];
                                item.SubItems.Add(transInfo.NormerixCategory);
                                item.SubItems.Add(transInfo.NormerixType);
                                item.SubItems.Add(transInfo.OriginalMaterial);
                            }
                            else
                            {
                                item.SubItems.Add(gldCategory);
                                item.SubItems.Add(gldType);
                                item.SubItems.Add(revitMaterial);
                            }
                            bool isEnable = IsProfessionEnable(categoryElement.Key);

                            if (!isEnable)
                            {
                                item.SubItems[1].Text = "";
                                item.SubItems[1].BackColor = System.Drawing.Color.Black;
                            }
                            familyItem.Items.Add(item);

                        }
                    }


                    categoryItem.Items.Add(familyItem);

                }

                if (hasRvtLink)
                {
                    linkItem.SubItems.Add("");
                    linkItem.Items.Add(categoryItem);
                }
                else
                    treeList.Items.Add(categoryItem);
            }
            if (linkItem != null)
                treeList.Items.Add(linkItem);

        }

        public bool GetExsitData(RevitData revitData, ref FamilyTag symbolTag, ref string revitMaterial, ref string gldCategory, ref string gldType, ref string gldMaterial, bool isUpdated)
        {
            if (revitData.NORMERIXTypeTable.ContainsKey(symbolTag))
            {
                gldType = revitData.NORMERIXTypeTable[symbolTag];

                if (string.IsNullOrEmpty(gldType) | isUpdated)
                {
                    if (revitData.SymbolTable.ContainsKey(symbolTag))
                    {
                        if (revitData.SymbolTable[symbolTag].Count > 0)
                        {
                            Element instance = revitData.SymbolTable[symbolTag].ElementAt(0);
                            ElementTransformator elementTransform = new ElementTransformator(revitData, instance);
                            elementTransform.Transformation(ref gldCategory, ref gldType, ref revitMaterial);
                            gldType = revitData.NORMERIXTypeTable[elementTransform.ElementTypeNameTag];
                            ElementTransInfo transInfo = new ElementTransInfo();
                            transInfo.NormerixCategory = gldCategory;
                            transInfo.NormerixType = gldType;
                            transInfo.OriginalMaterial = revitMaterial;
                            if (symbolTag.ToString().CompareTo(elementTransform.ElementTypeNameTag.ToString()) != 0) // remove oldTag, and add new tag
                            {
                                List<Element> elements = new List<Element>(revitData.SymbolTable[symbolTag]);
                                ElementTransUtility.RemoveOldTag(revitData, revitData.SymbolTable[symbolTag]);
                                ElementTransUtility.AddNewTag(revitData, elements, elementTransform.ElementTypeNameTag, transInfo);
                                symbolTag = elementTransform.ElementTypeNameTag; //Lame, but necessary for call by reference.
                            }
                        }
                    }
                }
                else
                {
                    if (revitData.SymbolTable.ContainsKey(symbolTag))
                    {
                        if (revitData.SymbolTable[symbolTag].Count > 0)
                        {
                            if (revitData.ElementTransData.ContainsKey(symbolTag))
                            {
                                gldCategory = revitData.ElementTransData[symbolTag].NormerixCategory;
                                revitMaterial = revitData.ElementTransData[symbolTag].OriginalMaterial;
                            }
                        }
                    }
                }

                return true;
            }
            else
                return false;
        }

        public void GetRowData(RevitData revitData, ref FamilyTag symbolTag, ref string revitMaterial, ref string gldCategory, ref string gldType, ref string gldMaterial, bool isUpdated)
        {
            GetExsitData(revitData, ref symbolTag, ref revitMaterial, ref gldCategory, ref gldType, ref gldMaterial, isUpdated);
            string simpleGld = ElementTransformator.GetSimpleNormerixTypeName(gldType);
            if (ElementTransformator.NoProfessionElements.Contains(simpleGld))
            {
                gldCategory = "";
            }

        }

        private void InitProjectInfo(TreeNode root)
        {
            foreach (var revitData in RevitModel.Current().RevitDataCollection)
            {
                if (revitData.Document.IsLinked)
                {
                    string projName = Utility.GetProjectName(revitData.Document);
                    if (projName.EndsWith(".IFC", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    TreeNode linkNode = m_linkRevittree.AddNodeEx(projName, true, root);
                    linkNode.Tag = revitData.UniqueID;
                }
            }
        }
    }
}
