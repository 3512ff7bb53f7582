/*
 * A modal dialog where the user picks the levels, the element types (grouped by category and
 * family) and the check items for a model check. It writes those choices back into the current
 * RevitData and the shared model. The constructor reads RevitModel.Current(); if there is no Revit
 * data it returns early and leaves curData null, and Check then only closes the form. On Check the
 * selections are gathered in a fixed order: levels, then elements, then contents. Only after that
 * does it filter by floor, update the storage table and set DialogResult to OK. After the dialog
 * closes, callers read IgnorePrevious, SelectContents and CurData.
 */
using ModelCheck;
using Revit2GFCCore;
using Revit2GFCModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Revit2GFCControls
{
	public class ModelCheckForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// This is true when cbIgnore is unchecked, because ignore always holds the negation of
		/// that box.
		/// </summary>
		public bool IgnorePrevious
		{
			get { return ignore; }
		}

		/// <summary>
		/// Stays empty until btnCheck_Click runs GetCheckedContents.
		/// </summary>
		public IList<CheckContent> SelectContents { get { return selectContents; } }

		public RevitData CurData { get { return curData; } }

		/// <summary>
		/// Set from the active plan view's GenLevel. It is null when the view is not a plan or the
		/// plan has no level, and then every level in the tree starts checked.
		/// </summary>
		Autodesk.Revit.DB.Level curLevel = null;
		RevitData curData = null;
		// 是否忽略已忽略项
		bool ignore = false;

		/// <summary>
		/// Stays null when the model has no Revit data, because the constructor returns before
		/// building it.
		/// </summary>
		private List<CheckContent> contents = null;
		private List<CheckContent> selectContents = new List<CheckContent>();
		private Autodesk.Revit.DB.Document m_doc = null;

		// Column text constants.

		private const string strSelect = "选择";
		private const string strContent = "检查项";
		private const string strPricision = "检查精度(mm)";
		private const string strDescript = "描述";

		GroupBox groupBox1;
		TreeViewEx treeViewLevel;
		GroupBox groupBox2;
		TreeViewEx treeViewElement;
		GroupBox groupBox3;
		System.Windows.Forms.Button btnCheck;
		System.Windows.Forms.Button btnCancel;
		ListViewEx listViewContents;
		Button btnLevelReverseCheck;
		Button btnLevelClear;
		Button btnLevelCheckAll;
		Button btnCategoryReverseCheck;
		Button btnCategoryClear;
		Button btnCategoryCheckAll;
		RadioButton rbSelectLevel;
		RadioButton rbCurrentLevel;
		Button btnPrecision;
		CheckBox cbIgnore;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// m_doc must be assigned before initLevelTreeView runs, since that method reads
		/// m_doc.ActiveView.
		/// </summary>
		public ModelCheckForm()
		{
			InitializeComponent();
			ShowInTaskbar = false;
			if (RevitModel.Current().RevitDataCollection.Count < 1)
				return;

			curData = RevitModel.Current().CurRevitData;

			contents = CheckContent.CreateContents(RevitModel.Current().CheckContents);

			m_doc = curData.Document;

			initListView();
			initLevelTreeView();
			initFamilyTreeView();
		}


		/// <summary>
		/// Each check item becomes a row that starts checked. The row's Tag holds its CheckContent
		/// so GetCheckedContents can recover it. The counter starts at 1 for the first row, so rows
		/// 2, 4, 6 and so on get a light gray background.
		/// </summary>
		private void initListView()
		{
			listViewContents.BackColor = System.Drawing.Color.White;
			listViewContents.EditFont = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			listViewContents.FullRowSelect = true;
			ColumnHeaderEx header1 = new ColumnHeaderEx(ListViewColumnStyleEx.ReadOnly);
			header1.Width = 200;
			header1.Text = strContent;
			header1.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			listViewContents.Columns.Add(header1);

			ColumnHeader header3 = new ColumnHeaderEx(ListViewColumnStyleEx.ReadOnly);
			header3.Width = 500;
			header3.Text = strDescript;
			header3.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			listViewContents.Columns.Add(header3);

			int i = 0;
			foreach(CheckContent cc in contents)
			{
				i++;
				System.Windows.Forms.ListViewItem items = listViewContents.Items.Add(cc.Content);
				items.Tag = cc;
				items.Checked = true;

				if (i % 2 == 0)
				{
					items.BackColor = System.Drawing.Color.LightGray;
				}

				items.SubItems.Add(cc.Descript);
			}
		}

		/// <summary>
		/// 初始化族树
		/// </summary>
		private void initFamilyTreeView()
		{
			// Builds a category, family, type tree with every node checked. Each type node's Tag
			// holds its SymbolTable entry, which GetCheckedElements later adds only if it is a
			// HashSet of elements.
			foreach (var sepairCategory in curData.CategoryTable)
			{
				TreeNode nodeCategory = treeViewElement.AddNodeEx(sepairCategory.Key.Name, true, null);
				// 族
				foreach (var famil in curData.CategoryTable[sepairCategory.Key])
				{
					TreeNode nodeFamily = treeViewElement.AddNodeEx(famil.Name, true, nodeCategory);
					// 类型
					foreach (var type in curData.FamilyTable[famil])
					{
						var eleSeg = curData.SymbolTable[type];
						TreeNode nodeType = treeViewElement.AddNodeEx(type.Name, true, nodeFamily);

						nodeType.Tag = eleSeg;
					}
				}
			}
		}

		/// <summary>
		/// In a plan view with a level, only the matching level starts checked and the tree is
		/// disabled. For example, if the active level has Id 5, only the level item whose Id is 5
		/// is checked. In any other view every level starts checked and the "current level" option
		/// is disabled. This method does not clear the tree, so callers must clear it first or the
		/// root node is added twice.
		/// </summary>
		private void initLevelTreeView()
		{
			if (m_doc.ActiveView is Autodesk.Revit.DB.ViewPlan)
			{
				// 当前图纸为平面图,默认检查当前楼层
				rbSelectLevel.Checked = false;
				rbCurrentLevel.Checked = true;

				curLevel = m_doc.ActiveView.GenLevel;
				enableLevelSelect(false);

				// 若当前图纸没有对应楼层
				if (curLevel == null)
				{
					rbSelectLevel.Checked = true;
					rbCurrentLevel.Checked = false;

					enableLevelSelect(true);
				}
			}
			else
			{
				// 当前图纸非平面图,须选择楼层
				rbSelectLevel.Checked = true;
				rbCurrentLevel.Checked = false;
				rbCurrentLevel.Enabled = false;

				enableLevelSelect(true);
			}

			TreeNode nodeLevel = treeViewLevel.AddNodeEx("楼层", null);

			if (curLevel == null)
				foreach (var item in curData.Levels)
				{
					TreeNode level = treeViewLevel.AddNodeEx(item.Name, true, nodeLevel);
					level.Tag = item;
				}
			else
			{
				foreach (var item in curData.Levels)
				{
					bool check = false;

					if (curLevel != null && curLevel.Id.IntegerValue == item.Id)
						check = true;
					TreeNode level = treeViewLevel.AddNodeEx(item.Name, check, nodeLevel);
					level.Tag = item;
				}
			}

			treeViewLevel.ExpandAll();
		}




		private void listViewContents_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// btnCancel also carries DialogResult Cancel from the designer, so the dialog result is
		/// Cancel either way.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		/// <summary>
		/// 获取已选择构件
		/// </summary>
		private void GetCheckedElements()
		{
			// Clearing first means only the current tree state is sent to the check. Any node that
			// is not Unchecked is entered, including a partly checked one. An unchecked category
			// or family skips its whole subtree.
			curData.SelectElement.Clear();
			// 遍历族树
			foreach (TreeNode nodeCategory in treeViewElement.Nodes)
			{
				if (TreeViewEx.GetNodeState(nodeCategory) == CheckState.Unchecked)
					continue;

				foreach (TreeNode nodefamilt in nodeCategory.Nodes)
				{
					if (TreeViewEx.GetNodeState(nodefamilt) == CheckState.Unchecked)
						continue;

					foreach (TreeNode nodeType in nodefamilt.Nodes)
					{
						if (TreeViewEx.GetNodeState(nodeType) == CheckState.Unchecked)
							continue;

						// 若类型构件已选中,则加入被检查构件中
						if (nodeType.Tag is System.Collections.Generic.HashSet<Autodesk.Revit.DB.Element>)
						{
							curData.SelectElement.AddRange(nodeType.Tag as System.Collections.Generic.HashSet<Autodesk.Revit.DB.Element>);
						}
					}
				}
			}
		}

		/// <summary>
		/// 获取已选择的楼层
		/// </summary>
		private void GetCheckedLevels()
		{
			// Every level is reset first, so only levels checked now stay Selected. Both the root
			// nodes and their direct children are examined, and any of them whose Tag is an RFloor
			// is marked.
			foreach (var level in curData.Levels)
			{
				level.Selected = false;
			}

			foreach (TreeNode nodeLevel in treeViewLevel.Nodes)
			{
				if (TreeViewEx.GetNodeState(nodeLevel) == CheckState.Unchecked)
					continue;

				if (nodeLevel.Tag is RFloor)
				{
					(nodeLevel.Tag as RFloor).Selected = true;
				}

				if (nodeLevel.Nodes.Count == 0)
					continue;

				foreach (TreeNode node in nodeLevel.Nodes)
				{
					if (TreeViewEx.GetNodeState(node) == CheckState.Unchecked)
						continue;

					if (node.Tag is RFloor)
						(node.Tag as RFloor).Selected = true;
				}
			}
		}

		/// <summary>
		/// 获取已选择的检查内容
		/// </summary>
		private void GetCheckedContents()
		{
			// Rows with any other Tag are skipped even when checked.
			foreach(ListViewItem item in listViewContents.Items)
			{
				if (!item.Checked || !(item.Tag is CheckContent))
					continue;

				selectContents.Add(item.Tag as CheckContent);
			}
		}



		/// <summary>
		/// The levels and elements must be written into curData before FilterElementsByFloor
		/// receives it. With no data, the form closes without setting DialogResult.
		/// </summary>
		private void btnCheck_Click(object sender, EventArgs e)
		{
			if (curData == null)
			{
				Close();
				return;
			}

			UserTrackingAction.GetInstance().SendTrackingInfo(curData.Document, "20819", "", "");

			GetCheckedLevels();
			GetCheckedElements();
			GetCheckedContents();

			RevitController.FilterElementsByFloor(curData);
			StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetNORMERIXTypeTable();

			// This repeats the value set by cbIgnore_CheckedChanged, so the flag is right even if
			// that event never fired.
			ignore = !cbIgnore.Checked;
			Close();
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void treeViewElement_AfterSelect(object sender, TreeViewEventArgs e)
		{
		}

		private void btnModelMap_Click(object sender, EventArgs e)
		{
			NORMERIXRulesForm form = new NORMERIXRulesForm(curData);
			form.ShowDialog();
		}

		/// <summary>
		/// In a non-plan view the radio choice is reverted and the tree is left as it is. Otherwise
		/// the tree is cleared and rebuilt, which recomputes curLevel from the active view.
		/// </summary>
		private void rbCurrentLevel_Click(object sender, EventArgs e)
		{
			if (!(m_doc.ActiveView is Autodesk.Revit.DB.ViewPlan))
			{
				MessageBox.Show("当期视图非平面视图,无法选择当前楼层,请转到平面视图", "提示");
				rbCurrentLevel.Checked = false;
				rbSelectLevel.Checked = true;
				return;
			}

			enableLevelSelect(false);
			treeViewLevel.Nodes.Clear();
			initLevelTreeView();
			return;
		}

		/// <summary>
		/// Switching to manual selection starts from all levels checked.
		/// </summary>
		private void rbSelectLevel_Click(object sender, EventArgs e)
		{
			treeViewLevel.CheckAll();

			enableLevelSelect(true);
			return;
		}

		private void btnLevelCheckAll_Click(object sender, EventArgs e)
		{
			treeViewLevel.CheckAll();
		}

		private void btnLevelClear_Click(object sender, EventArgs e)
		{
			treeViewLevel.UnCheckAll();
		}

		private void btnLevelReverseCheck_Click(object sender, EventArgs e)
		{
			treeViewLevel.ReverseCheck();
		}

		private void btnCategoryCheckAll_Click(object sender, EventArgs e)
		{
			treeViewElement.CheckAll();
		}

		private void btnCategoryClear_Click(object sender, EventArgs e)
		{
			treeViewElement.UnCheckAll();
		}

		private void btnCategoryReverseCheck_Click(object sender, EventArgs e)
		{
			treeViewElement.ReverseCheck();
		}

		/// <summary>
		/// Enables or disables the level tree and its three buttons together; the radio buttons are
		/// not affected.
		/// </summary>
		void enableLevelSelect(bool enable = true)
		{
			treeViewLevel.Enabled = enable;
			btnLevelCheckAll.Enabled = enable;
			btnLevelClear.Enabled = enable;
			btnLevelReverseCheck.Enabled = enable;
		}

		/// <summary>
		/// 精度设置
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnPrecision_Click(object sender, EventArgs e)
        {

        }

		private void cbIgnore_CheckedChanged(object sender, EventArgs e)
		{
			ignore = !cbIgnore.Checked;
		}



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbSelectLevel = new System.Windows.Forms.RadioButton();
			this.rbCurrentLevel = new System.Windows.Forms.RadioButton();
			this.btnLevelReverseCheck = new System.Windows.Forms.Button();
			this.btnLevelClear = new System.Windows.Forms.Button();
			this.btnLevelCheckAll = new System.Windows.Forms.Button();
			this.treeViewLevel = new Revit2GFCControls.TreeViewEx();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnCategoryReverseCheck = new System.Windows.Forms.Button();
			this.treeViewElement = new Revit2GFCControls.TreeViewEx();
			this.btnCategoryClear = new System.Windows.Forms.Button();
			this.btnCategoryCheckAll = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbIgnore = new System.Windows.Forms.CheckBox();
			this.btnPrecision = new System.Windows.Forms.Button();
			this.listViewContents = new Revit2GFCControls.ListViewEx();
			this.btnCheck = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbSelectLevel);
			this.groupBox1.Controls.Add(this.rbCurrentLevel);
			this.groupBox1.Controls.Add(this.btnLevelReverseCheck);
			this.groupBox1.Controls.Add(this.btnLevelClear);
			this.groupBox1.Controls.Add(this.btnLevelCheckAll);
			this.groupBox1.Controls.Add(this.treeViewLevel);
			this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupBox1.Location = new System.Drawing.Point(8, 4);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.groupBox1.Size = new System.Drawing.Size(195, 583);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "检查楼层";
			// 
			// rbSelectLevel
			// 
			this.rbSelectLevel.AutoSize = true;
			this.rbSelectLevel.Checked = true;
			this.rbSelectLevel.Location = new System.Drawing.Point(12, 48);
			this.rbSelectLevel.Name = "rbSelectLevel";
			this.rbSelectLevel.Size = new System.Drawing.Size(62, 21);
			this.rbSelectLevel.TabIndex = 8;
			this.rbSelectLevel.TabStop = true;
			this.rbSelectLevel.Text = "选楼层";
			this.rbSelectLevel.UseVisualStyleBackColor = true;
			this.rbSelectLevel.Click += new System.EventHandler(this.rbSelectLevel_Click);
			// 
			// rbCurrentLevel
			// 
			this.rbCurrentLevel.AutoSize = true;
			this.rbCurrentLevel.Location = new System.Drawing.Point(12, 19);
			this.rbCurrentLevel.Name = "rbCurrentLevel";
			this.rbCurrentLevel.Size = new System.Drawing.Size(62, 21);
			this.rbCurrentLevel.TabIndex = 7;
			this.rbCurrentLevel.TabStop = true;
			this.rbCurrentLevel.Text = "当前层";
			this.rbCurrentLevel.UseVisualStyleBackColor = true;
			this.rbCurrentLevel.Click += new System.EventHandler(this.rbCurrentLevel_Click);
			// 
			// btnLevelReverseCheck
			// 
			this.btnLevelReverseCheck.Location = new System.Drawing.Point(130, 553);
			this.btnLevelReverseCheck.Name = "btnLevelReverseCheck";
			this.btnLevelReverseCheck.Size = new System.Drawing.Size(57, 23);
			this.btnLevelReverseCheck.TabIndex = 3;
			this.btnLevelReverseCheck.Text = "反选";
			this.btnLevelReverseCheck.UseVisualStyleBackColor = true;
			this.btnLevelReverseCheck.Click += new System.EventHandler(this.btnLevelReverseCheck_Click);
			// 
			// btnLevelClear
			// 
			this.btnLevelClear.Location = new System.Drawing.Point(67, 553);
			this.btnLevelClear.Name = "btnLevelClear";
			this.btnLevelClear.Size = new System.Drawing.Size(57, 23);
			this.btnLevelClear.TabIndex = 2;
			this.btnLevelClear.Text = "全清";
			this.btnLevelClear.UseVisualStyleBackColor = true;
			this.btnLevelClear.Click += new System.EventHandler(this.btnLevelClear_Click);
			// 
			// btnLevelCheckAll
			// 
			this.btnLevelCheckAll.Location = new System.Drawing.Point(6, 553);
			this.btnLevelCheckAll.Name = "btnLevelCheckAll";
			this.btnLevelCheckAll.Size = new System.Drawing.Size(57, 23);
			this.btnLevelCheckAll.TabIndex = 1;
			this.btnLevelCheckAll.Text = "Select All";
			this.btnLevelCheckAll.UseVisualStyleBackColor = true;
			this.btnLevelCheckAll.Click += new System.EventHandler(this.btnLevelCheckAll_Click);
			// 
			// treeViewLevel
			// 
			this.treeViewLevel.Indent = 19;
			this.treeViewLevel.ItemHeight = 19;
			this.treeViewLevel.Location = new System.Drawing.Point(6, 76);
			this.treeViewLevel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.treeViewLevel.Name = "treeViewLevel";
			this.treeViewLevel.Size = new System.Drawing.Size(181, 471);
			this.treeViewLevel.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnCategoryReverseCheck);
			this.groupBox2.Controls.Add(this.treeViewElement);
			this.groupBox2.Controls.Add(this.btnCategoryClear);
			this.groupBox2.Controls.Add(this.btnCategoryCheckAll);
			this.groupBox2.Location = new System.Drawing.Point(209, 4);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.groupBox2.Size = new System.Drawing.Size(233, 583);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "检查类别";
			// 
			// btnCategoryReverseCheck
			// 
			this.btnCategoryReverseCheck.Location = new System.Drawing.Point(132, 553);
			this.btnCategoryReverseCheck.Name = "btnCategoryReverseCheck";
			this.btnCategoryReverseCheck.Size = new System.Drawing.Size(57, 23);
			this.btnCategoryReverseCheck.TabIndex = 6;
			this.btnCategoryReverseCheck.Text = "反选";
			this.btnCategoryReverseCheck.UseVisualStyleBackColor = true;
			this.btnCategoryReverseCheck.Click += new System.EventHandler(this.btnCategoryReverseCheck_Click);
			// 
			// treeViewElement
			// 
			this.treeViewElement.Indent = 19;
			this.treeViewElement.ItemHeight = 19;
			this.treeViewElement.Location = new System.Drawing.Point(7, 21);
			this.treeViewElement.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.treeViewElement.Name = "treeViewElement";
			this.treeViewElement.Size = new System.Drawing.Size(219, 527);
			this.treeViewElement.TabIndex = 0;
			this.treeViewElement.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewElement_AfterSelect);
			// 
			// btnCategoryClear
			// 
			this.btnCategoryClear.Location = new System.Drawing.Point(69, 553);
			this.btnCategoryClear.Name = "btnCategoryClear";
			this.btnCategoryClear.Size = new System.Drawing.Size(57, 23);
			this.btnCategoryClear.TabIndex = 5;
			this.btnCategoryClear.Text = "全清";
			this.btnCategoryClear.UseVisualStyleBackColor = true;
			this.btnCategoryClear.Click += new System.EventHandler(this.btnCategoryClear_Click);
			// 
			// btnCategoryCheckAll
			// 
			this.btnCategoryCheckAll.Location = new System.Drawing.Point(8, 553);
			this.btnCategoryCheckAll.Name = "btnCategoryCheckAll";
			this.btnCategoryCheckAll.Size = new System.Drawing.Size(57, 23);
			this.btnCategoryCheckAll.TabIndex = 4;
			this.btnCategoryCheckAll.Text = "Select All";
			this.btnCategoryCheckAll.UseVisualStyleBackColor = true;
			this.btnCategoryCheckAll.Click += new System.EventHandler(this.btnCategoryCheckAll_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbIgnore);
			this.groupBox3.Controls.Add(this.btnPrecision);
			this.groupBox3.Controls.Add(this.listViewContents);
			this.groupBox3.Location = new System.Drawing.Point(448, 4);
			this.groupBox3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.groupBox3.Size = new System.Drawing.Size(595, 583);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "检查内容";
			// 
			// cbIgnore
			// 
			this.cbIgnore.AutoSize = true;
			this.cbIgnore.Location = new System.Drawing.Point(7, 553);
			this.cbIgnore.Name = "cbIgnore";
			this.cbIgnore.Size = new System.Drawing.Size(99, 21);
			this.cbIgnore.TabIndex = 8;
			this.cbIgnore.Text = "检查已忽略项";
			this.cbIgnore.UseVisualStyleBackColor = true;
			this.cbIgnore.CheckedChanged += new System.EventHandler(this.cbIgnore_CheckedChanged);
			// 
			// btnPrecision
			// 
			this.btnPrecision.Location = new System.Drawing.Point(224, 554);
			this.btnPrecision.Name = "btnPrecision";
			this.btnPrecision.Size = new System.Drawing.Size(86, 23);
			this.btnPrecision.TabIndex = 7;
			this.btnPrecision.Text = "精度设置";
			this.btnPrecision.UseVisualStyleBackColor = true;
			this.btnPrecision.Visible = false;
			this.btnPrecision.Click += new System.EventHandler(this.btnPrecision_Click);
			// 
			// listViewContents
			// 
			this.listViewContents.CheckBoxes = true;
			this.listViewContents.ComboBoxBgColor = System.Drawing.Color.LightBlue;
			this.listViewContents.ComboBoxFont = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.listViewContents.EditBgColor = System.Drawing.Color.LightBlue;
			this.listViewContents.EditFont = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.listViewContents.GridLines = true;
			this.listViewContents.LabelEdit = true;
			this.listViewContents.Location = new System.Drawing.Point(8, 19);
			this.listViewContents.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.listViewContents.Name = "listViewContents";
			this.listViewContents.ShowItemToolTips = true;
			this.listViewContents.Size = new System.Drawing.Size(585, 528);
			this.listViewContents.TabIndex = 0;
			this.listViewContents.UseCompatibleStateImageBehavior = false;
			this.listViewContents.View = System.Windows.Forms.View.Details;
			this.listViewContents.SelectedIndexChanged += new System.EventHandler(this.listViewContents_SelectedIndexChanged);
			// 
			// btnCheck
			// 
			this.btnCheck.Location = new System.Drawing.Point(854, 594);
			this.btnCheck.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnCheck.Name = "btnCheck";
			this.btnCheck.Size = new System.Drawing.Size(87, 25);
			this.btnCheck.TabIndex = 3;
			this.btnCheck.Text = "检查";
			this.btnCheck.UseVisualStyleBackColor = true;
			this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(950, 594);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(87, 25);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ModelCheckForm
			// 
			this.AcceptButton = this.btnCheck;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(1045, 624);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnCheck);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Name = "ModelCheckForm";
			this.Text = "模型检查";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
