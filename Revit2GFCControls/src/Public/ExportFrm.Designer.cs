namespace Revit2GFCControls.Public
{
    partial class ExportFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_levelRerverseSelectBtn = new System.Windows.Forms.Button();
            this.m_levelUnSelectAllBtn = new System.Windows.Forms.Button();
            this.m_levelSelectAllBtn = new System.Windows.Forms.Button();
            this.m_levelTree = new TreeViewEx();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.m_exportBtn = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_elementRerverseSelectBtn = new System.Windows.Forms.Button();
            this.m_elementUnSelectAllBtn = new System.Windows.Forms.Button();
            this.m_elementSelectAllBtn = new System.Windows.Forms.Button();
            this.m_elementTree = new TreeViewEx();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Location = new System.Drawing.Point(3, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(253, 622);
            this.panel1.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.m_levelRerverseSelectBtn);
            this.groupBox1.Controls.Add(this.m_levelUnSelectAllBtn);
            this.groupBox1.Controls.Add(this.m_levelSelectAllBtn);
            this.groupBox1.Controls.Add(this.m_levelTree);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Location = new System.Drawing.Point(9, 4);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Size = new System.Drawing.Size(241, 585);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "楼层列表";
            // 
            // m_levelRerverseSelectBtn
            // 
            this.m_levelRerverseSelectBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_levelRerverseSelectBtn.Location = new System.Drawing.Point(180, 553);
            this.m_levelRerverseSelectBtn.Name = "m_levelRerverseSelectBtn";
            this.m_levelRerverseSelectBtn.Size = new System.Drawing.Size(57, 23);
            this.m_levelRerverseSelectBtn.TabIndex = 3;
            this.m_levelRerverseSelectBtn.Text = "反选";
            this.m_levelRerverseSelectBtn.UseVisualStyleBackColor = true;
            this.m_levelRerverseSelectBtn.Click += new System.EventHandler(this.m_levelRerverseSelectBtn_Click);
            // 
            // m_levelUnSelectAllBtn
            // 
            this.m_levelUnSelectAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_levelUnSelectAllBtn.Location = new System.Drawing.Point(117, 553);
            this.m_levelUnSelectAllBtn.Name = "m_levelUnSelectAllBtn";
            this.m_levelUnSelectAllBtn.Size = new System.Drawing.Size(57, 23);
            this.m_levelUnSelectAllBtn.TabIndex = 2;
            this.m_levelUnSelectAllBtn.Text = "全清";
            this.m_levelUnSelectAllBtn.UseVisualStyleBackColor = true;
            this.m_levelUnSelectAllBtn.Click += new System.EventHandler(this.m_levelUnSelectAllBtn_Click);
            // 
            // m_levelSelectAllBtn
            // 
            this.m_levelSelectAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_levelSelectAllBtn.Location = new System.Drawing.Point(56, 553);
            this.m_levelSelectAllBtn.Name = "m_levelSelectAllBtn";
            this.m_levelSelectAllBtn.Size = new System.Drawing.Size(57, 23);
            this.m_levelSelectAllBtn.TabIndex = 1;
            this.m_levelSelectAllBtn.Text = "全选";
            this.m_levelSelectAllBtn.UseVisualStyleBackColor = true;
            this.m_levelSelectAllBtn.Click += new System.EventHandler(this.m_levelSelectAllBtn_Click);
            // 
            // m_levelTree
            // 
            this.m_levelTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_levelTree.Indent = 19;
            this.m_levelTree.ItemHeight = 19;
            this.m_levelTree.Location = new System.Drawing.Point(3, 22);
            this.m_levelTree.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.m_levelTree.Name = "m_levelTree";
            this.m_levelTree.Size = new System.Drawing.Size(235, 525);
            this.m_levelTree.TabIndex = 0;
            this.m_levelTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_levelTree_AfterSelect);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.m_cancelBtn);
            this.panel2.Controls.Add(this.m_exportBtn);
            this.panel2.Controls.Add(this.groupBox2);
            this.panel2.Location = new System.Drawing.Point(262, 2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(255, 622);
            this.panel2.TabIndex = 1;
            // 
            // m_cancelBtn
            // 
            this.m_cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cancelBtn.Location = new System.Drawing.Point(177, 598);
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.m_cancelBtn.TabIndex = 3;
            this.m_cancelBtn.Text = "取消";
            this.m_cancelBtn.UseVisualStyleBackColor = true;
            this.m_cancelBtn.Click += new System.EventHandler(this.m_cancelBtn_Click);
            // 
            // m_exportBtn
            // 
            this.m_exportBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_exportBtn.Location = new System.Drawing.Point(96, 598);
            this.m_exportBtn.Name = "m_exportBtn";
            this.m_exportBtn.Size = new System.Drawing.Size(75, 23);
            this.m_exportBtn.TabIndex = 2;
            this.m_exportBtn.Text = "Export";
            this.m_exportBtn.UseVisualStyleBackColor = true;
            this.m_exportBtn.Click += new System.EventHandler(this.m_exportBtn_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.m_elementRerverseSelectBtn);
            this.groupBox2.Controls.Add(this.m_elementUnSelectAllBtn);
            this.groupBox2.Controls.Add(this.m_elementSelectAllBtn);
            this.groupBox2.Controls.Add(this.m_elementTree);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox2.Location = new System.Drawing.Point(3, 4);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox2.Size = new System.Drawing.Size(249, 585);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "构件列表";
            // 
            // m_elementRerverseSelectBtn
            // 
            this.m_elementRerverseSelectBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_elementRerverseSelectBtn.Location = new System.Drawing.Point(187, 553);
            this.m_elementRerverseSelectBtn.Name = "m_elementRerverseSelectBtn";
            this.m_elementRerverseSelectBtn.Size = new System.Drawing.Size(57, 23);
            this.m_elementRerverseSelectBtn.TabIndex = 3;
            this.m_elementRerverseSelectBtn.Text = "反选";
            this.m_elementRerverseSelectBtn.UseVisualStyleBackColor = true;
            this.m_elementRerverseSelectBtn.Click += new System.EventHandler(this.m_elementRerverseSelectBtn_Click);
            // 
            // m_elementUnSelectAllBtn
            // 
            this.m_elementUnSelectAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_elementUnSelectAllBtn.Location = new System.Drawing.Point(124, 553);
            this.m_elementUnSelectAllBtn.Name = "m_elementUnSelectAllBtn";
            this.m_elementUnSelectAllBtn.Size = new System.Drawing.Size(57, 23);
            this.m_elementUnSelectAllBtn.TabIndex = 2;
            this.m_elementUnSelectAllBtn.Text = "全清";
            this.m_elementUnSelectAllBtn.UseVisualStyleBackColor = true;
            this.m_elementUnSelectAllBtn.Click += new System.EventHandler(this.m_elementUnSelectAllBtn_Click);
            // 
            // m_elementSelectAllBtn
            // 
            this.m_elementSelectAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_elementSelectAllBtn.Location = new System.Drawing.Point(63, 553);
            this.m_elementSelectAllBtn.Name = "m_elementSelectAllBtn";
            this.m_elementSelectAllBtn.Size = new System.Drawing.Size(57, 23);
            this.m_elementSelectAllBtn.TabIndex = 1;
            this.m_elementSelectAllBtn.Text = "全选";
            this.m_elementSelectAllBtn.UseVisualStyleBackColor = true;
            this.m_elementSelectAllBtn.Click += new System.EventHandler(this.m_elementSelectAllBtn_Click);
            // 
            // m_elementTree
            // 
            this.m_elementTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_elementTree.Indent = 19;
            this.m_elementTree.ItemHeight = 19;
            this.m_elementTree.Location = new System.Drawing.Point(2, 22);
            this.m_elementTree.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.m_elementTree.Name = "m_elementTree";
            this.m_elementTree.Size = new System.Drawing.Size(244, 525);
            this.m_elementTree.TabIndex = 0;
            // 
            // ExportFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 626);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "ExportFrm";
            this.Text = "导出";
            this.Load += new System.EventHandler(this.ExportFrm_Load);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button m_levelRerverseSelectBtn;
        private System.Windows.Forms.Button m_levelUnSelectAllBtn;
        private System.Windows.Forms.Button m_levelSelectAllBtn;
        private TreeViewEx m_levelTree;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button m_cancelBtn;
        private System.Windows.Forms.Button m_exportBtn;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button m_elementRerverseSelectBtn;
        private System.Windows.Forms.Button m_elementUnSelectAllBtn;
        private System.Windows.Forms.Button m_elementSelectAllBtn;
        private TreeViewEx m_elementTree;
    }
}
