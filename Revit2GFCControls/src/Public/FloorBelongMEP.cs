using System;
using System.Windows.Forms;

namespace Revit2GFCControls.Public
{
    /// <summary>
    /// 构件楼层归属（安装）：each element belongs to the one floor its bottom lies in (below the
    /// lowest floor to the lowest, above the highest to the highest); nothing to set.
    /// </summary>
    public class FloorBelongMEP : UserControl
    {
        /// <summary>
        /// InitializeComponent never assigns components, so it stays null and Dispose only reaches
        /// base.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private Label label1;
        private Label lblHiddenImage;

        /// <summary>
        /// Raised when the 示意图预览 label is clicked.
        /// </summary>
        public event EventHandler HiddenImageClick;

        public FloorBelongMEP()
        {
            InitializeComponent();
        }

        private void lblHiddenImage_Click(object sender, EventArgs e)
        {
            // Passes this control, not the label, as sender, so handlers see the FloorBelongMEP;
            // with no handler attached the click does nothing.
            HiddenImageClick?.Invoke(this, e);
        }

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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblHiddenImage = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(481, 70);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "构件楼层归属";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(460, 40);
            this.label1.TabIndex = 0;
            this.label1.Text = "构件按其底标高所在的楼层归属，每个构件只归属一个楼层；低于最低楼层的归属最低楼层，高于最高楼层的归属最高楼层。";
            // 
            // lblHiddenImage
            // 
            this.lblHiddenImage.AutoSize = true;
            this.lblHiddenImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblHiddenImage.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblHiddenImage.Location = new System.Drawing.Point(5, 80);
            this.lblHiddenImage.Name = "lblHiddenImage";
            this.lblHiddenImage.Size = new System.Drawing.Size(65, 12);
            this.lblHiddenImage.TabIndex = 1;
            this.lblHiddenImage.Text = "示意图预览";
            this.lblHiddenImage.Click += new System.EventHandler(this.lblHiddenImage_Click);
            // 
            // FloorBelongMEP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblHiddenImage);
            this.Name = "FloorBelongMEP";
            this.Size = new System.Drawing.Size(487, 387);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
