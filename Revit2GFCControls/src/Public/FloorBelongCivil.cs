using System;
using System.Windows.Forms;
using Revit2GFCModel;

namespace Revit2GFCControls.Public
{
    /// <summary>
    /// 构件楼层归属（土建）：whether elements spanning several floors are split by floor, and how
    /// far (mm) an element must reach into a floor to belong to it as well. Both start from
    /// RevitModel's current settings.
    /// </summary>
    public class FloorBelongCivil : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private CheckBox chkBreakByFloor;
        private Label label1;
        private TextBox txtFloorSetting;
        private Label label2;
        private Label lblHiddenImage;

        /// <summary>
        /// Raised when the 示意图预览 label is clicked.
        /// </summary>
        public event EventHandler HiddenImageClick;

        public FloorBelongCivil()
        {
            InitializeComponent();
            // Nothing in this class writes these back to RevitModel; callers read the edited
            // values through the getters.
            chkBreakByFloor.Checked = RevitModel.Current().BreakByFloor;
            txtFloorSetting.Text = RevitModel.Current().FloorBelongValue.ToString();
        }

        public bool GetBreakByFloor()
        {
            return chkBreakByFloor.Checked;
        }

        /// <summary>
        /// The value in the box; RevitModel's current value when the box holds no number.
        /// </summary>
        public double GetFloorSetting()
        {
            double value;
            // Pasted text or text with several dots gets past the key filter, so this parse is the
            // check that decides. "abc", "1.2.3" or a pasted "-5" all fall back to the model's
            // value, while "0" is kept.
            if (double.TryParse(txtFloorSetting.Text.Trim(), out value) && value >= 0)
            {
                return value;
            }
            return RevitModel.Current().FloorBelongValue;
        }

        private void txtFloorSetting_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits, backspace (char 8) and '.' only: the value is a length in mm.
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)8 || e.KeyChar == '.')) e.Handled = true;
        }

        private void lblHiddenImage_Click(object sender, EventArgs e)
        {
            // With no handler attached, the click does nothing.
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
            this.chkBreakByFloor = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFloorSetting = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblHiddenImage = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.chkBreakByFloor);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtFloorSetting);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(465, 90);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "构件楼层归属";
            // 
            // chkBreakByFloor
            // 
            this.chkBreakByFloor.AutoSize = true;
            this.chkBreakByFloor.Location = new System.Drawing.Point(12, 24);
            this.chkBreakByFloor.Name = "chkBreakByFloor";
            this.chkBreakByFloor.Size = new System.Drawing.Size(180, 16);
            this.chkBreakByFloor.TabIndex = 0;
            this.chkBreakByFloor.Text = "跨楼层的构件按楼层打断";
            this.chkBreakByFloor.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "构件伸入楼层超过";
            // 
            // txtFloorSetting
            // 
            this.txtFloorSetting.Location = new System.Drawing.Point(124, 53);
            this.txtFloorSetting.Name = "txtFloorSetting";
            this.txtFloorSetting.Size = new System.Drawing.Size(80, 21);
            this.txtFloorSetting.TabIndex = 2;
            this.txtFloorSetting.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFloorSetting_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(208, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(170, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "mm 时，同时归属该楼层";
            // 
            // lblHiddenImage
            // 
            this.lblHiddenImage.AutoSize = true;
            this.lblHiddenImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblHiddenImage.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblHiddenImage.Location = new System.Drawing.Point(5, 100);
            this.lblHiddenImage.Name = "lblHiddenImage";
            this.lblHiddenImage.Size = new System.Drawing.Size(65, 12);
            this.lblHiddenImage.TabIndex = 1;
            this.lblHiddenImage.Text = "示意图预览";
            this.lblHiddenImage.Click += new System.EventHandler(this.lblHiddenImage_Click);
            // 
            // FloorBelongCivil
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblHiddenImage);
            this.Name = "FloorBelongCivil";
            this.Size = new System.Drawing.Size(471, 377);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
