namespace Revit2GFCControls
{
    partial class NORMERIXRulesForm
    {
        private System.Windows.Forms.TreeListView treeListViewGCLRules;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox comboBoxGCL;
        private System.Windows.Forms.Button btnGCLRules;
        private System.Windows.Forms.Button btnExpand;
        private System.Windows.Forms.Button btnCollapse;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.treeListViewGCLRules = new System.Windows.Forms.TreeListView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.comboBoxGCL = new System.Windows.Forms.ComboBox();
            this.btnGCLRules = new System.Windows.Forms.Button();
            this.btnExpand = new System.Windows.Forms.Button();
            this.btnCollapse = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeListViewGCLRules
            // 
            this.treeListViewGCLRules.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeListViewGCLRules.Comparer = treeListViewItemCollectionComparer1;
            this.treeListViewGCLRules.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.treeListViewGCLRules.Location = new System.Drawing.Point(12, 30);
            this.treeListViewGCLRules.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.treeListViewGCLRules.Name = "treeListViewGCLRules";
            this.treeListViewGCLRules.Size = new System.Drawing.Size(542, 564);
            this.treeListViewGCLRules.Sorting = System.Windows.Forms.SortOrder.None;
            this.treeListViewGCLRules.TabIndex = 89;
            this.treeListViewGCLRules.UseCompatibleStateImageBehavior = false;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(359, 602);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(87, 25);
            this.btnOK.TabIndex = 90;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(464, 602);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 25);
            this.btnCancel.TabIndex = 90;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // comboBoxGCL
            // 
            this.comboBoxGCL.FormattingEnabled = true;
            this.comboBoxGCL.Location = new System.Drawing.Point(359, 186);
            this.comboBoxGCL.Name = "comboBoxGCL";
            this.comboBoxGCL.Size = new System.Drawing.Size(121, 25);
            this.comboBoxGCL.TabIndex = 93;
            this.comboBoxGCL.Visible = false;
            // 
            // btnGCLRules
            // 
            this.btnGCLRules.Location = new System.Drawing.Point(18, 602);
            this.btnGCLRules.Name = "btnGCLRules";
            this.btnGCLRules.Size = new System.Drawing.Size(92, 23);
            this.btnGCLRules.TabIndex = 94;
            this.btnGCLRules.Text = "构件转换规则";
            this.btnGCLRules.UseVisualStyleBackColor = true;
            this.btnGCLRules.Click += new System.EventHandler(this.btnGCLRules_Click);
            // 
            // btnExpand
            // 
            this.btnExpand.FlatAppearance.BorderSize = 0;
            this.btnExpand.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExpand.Image = Resources.Expand;
            this.btnExpand.Location = new System.Drawing.Point(465, 4);
            this.btnExpand.Name = "btnExpand";
            this.btnExpand.Size = new System.Drawing.Size(27, 23);
            this.btnExpand.TabIndex = 95;
            this.btnExpand.UseVisualStyleBackColor = true;
            this.btnExpand.Click += new System.EventHandler(this.btnExpand_Click);
            // 
            // btnCollapse
            // 
            this.btnCollapse.FlatAppearance.BorderSize = 0;
            this.btnCollapse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCollapse.Image = Resources.Collapse;
            this.btnCollapse.Location = new System.Drawing.Point(514, 6);
            this.btnCollapse.Name = "btnCollapse";
            this.btnCollapse.Size = new System.Drawing.Size(27, 23);
            this.btnCollapse.TabIndex = 95;
            this.btnCollapse.UseVisualStyleBackColor = true;
            this.btnCollapse.Click += new System.EventHandler(this.btnCollapse_Click);
            // 
            // NORMERIXRulesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(566, 629);
            this.Controls.Add(this.btnCollapse);
            this.Controls.Add(this.btnExpand);
            this.Controls.Add(this.btnGCLRules);
            this.Controls.Add(this.comboBoxGCL);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.treeListViewGCLRules);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GCLRulesForm";
            this.ShowInTaskbar = false;
            this.Text = "构件映射";
            this.ResumeLayout(false);
        }
    }
}
