/*
 * Provides a dialog whose left list binds to the view model's categories, shown by
 * NORMERIXTypeName, and whose grid shows the type and keyword pairs of the picked category. Edits
 * stay in the view model until OK.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Revit2GFCControls.ElementTransRule.Models;
using Revit2GFCControls.ElementTransRule.ViewModels;
using Revit2GFCCore;

namespace Revit2GFCControls
{
    /// <summary>
    /// 构件转换规则：每个算量类别下各算量类型的关键字（RevitModel.KeywordTableGTJ）。
    /// OK stores the edited rules in the model's table and in Keywords.xml in the user folder,
    /// gives the open model's types the types of the new rules and closes with DialogResult.OK;
    /// Cancel leaves the rules as they were.
    /// </summary>
    public class TransformRuleForm : Form
    {
        /// <summary>
        /// Created together with the form, so the constructor has data to bind the list to.
        /// </summary>
        private TransRuleViewModelGTJ m_viewModel = new TransRuleViewModelGTJ();
        private System.ComponentModel.IContainer components = null;
        private ListBox m_typeList;
        private DataGridView m_pairGrid;
        private DataGridViewTextBoxColumn typeColumn;
        private DataGridViewTextBoxColumn keywordColumn;
        private Label label1;
        private Button btnOK;
        private Button btnCancel;

        public TransformRuleForm()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            m_typeList.DisplayMember = "NORMERIXTypeName";
            m_typeList.DataSource = m_viewModel.NormerixItems;
        }

        /// <summary>
        /// Shows the types and keywords of the category picked in the list.
        /// </summary>
        private void typeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            NORMERIXTypeItem item = m_typeList.SelectedItem as NORMERIXTypeItem;
            // With no selection the grid is emptied rather than left showing the previous
            // category's rows.
            m_pairGrid.DataSource = item == null ? null : item.Pairs;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being typed in, so its keyword reaches the view model
            // before it is saved.
            m_pairGrid.EndEdit();
            if (!Directory.Exists(Global.Current().UserPath))
                Directory.CreateDirectory(Global.Current().UserPath);
            // Updata comes before the file is written and the rules are reapplied. Because btnOK's
            // DialogResult is OK, the form closes after this handler returns.
            m_viewModel.Updata();
            m_viewModel.WriteXML(Global.Current().UserPath + "\\Keywords.xml");
            RevitController.ApplyKeywordRules();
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
        /// The grid can neither add nor delete rows and its type column is read-only, so only the
        /// keyword cells can be edited.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_typeList = new System.Windows.Forms.ListBox();
            this.m_pairGrid = new System.Windows.Forms.DataGridView();
            this.typeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.keywordColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_pairGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // m_typeList
            // 
            this.m_typeList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_typeList.IntegralHeight = false;
            this.m_typeList.Location = new System.Drawing.Point(12, 12);
            this.m_typeList.Name = "m_typeList";
            this.m_typeList.Size = new System.Drawing.Size(150, 380);
            this.m_typeList.TabIndex = 0;
            this.m_typeList.SelectedIndexChanged += new System.EventHandler(this.typeList_SelectedIndexChanged);
            // 
            // m_pairGrid
            // 
            this.m_pairGrid.AllowUserToAddRows = false;
            this.m_pairGrid.AllowUserToDeleteRows = false;
            this.m_pairGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pairGrid.AutoGenerateColumns = false;
            this.m_pairGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_pairGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.typeColumn,
            this.keywordColumn});
            this.m_pairGrid.Location = new System.Drawing.Point(168, 12);
            this.m_pairGrid.Name = "m_pairGrid";
            this.m_pairGrid.RowHeadersVisible = false;
            this.m_pairGrid.Size = new System.Drawing.Size(454, 380);
            this.m_pairGrid.TabIndex = 1;
            // 
            // typeColumn
            // 
            this.typeColumn.DataPropertyName = "GQIName";
            this.typeColumn.HeaderText = "算量类型";
            this.typeColumn.Name = "typeColumn";
            this.typeColumn.ReadOnly = true;
            this.typeColumn.Width = 150;
            // 
            // keywordColumn
            // 
            this.keywordColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.keywordColumn.DataPropertyName = "Keyword";
            this.keywordColumn.HeaderText = "关键字";
            this.keywordColumn.Name = "keywordColumn";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 405);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "多个关键字之间用“、”分隔";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(466, 400);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(547, 400);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // TransformRuleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(634, 435);
            this.Controls.Add(this.m_typeList);
            this.Controls.Add(this.m_pairGrid);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransformRuleForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "构件转换规则";
            ((System.ComponentModel.ISupportInitialize)(this.m_pairGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
