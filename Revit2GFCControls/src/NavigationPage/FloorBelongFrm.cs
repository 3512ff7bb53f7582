using System;
using System.Windows.Forms;
using Revit2GFCControls.Public;
using Revit2GFCModel;

namespace Revit2GFCControls.NavigationPage
{
    /// <summary>
    /// 构件楼层归属 as a dialog: the product's floor-assignment control (as on Step3); OK stores
    /// the settings in RevitModel (BreakByFloor, FloorBelongValue).
    /// </summary>
    public class FloorBelongFrm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private FloorBelongMEP controlMEP;
        private FloorBelongCivil controlCivil;
        private Button btnOK;
        private Button btnCancel;

        public FloorBelongFrm()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            // Both controls sit at the same position. Only one is shown: the MEP one when the
            // product is "GQI", the civil one otherwise.
            bool isMEP = RevitModel.Current().ProductName == "GQI";
            controlMEP.Visible = isMEP;
            controlCivil.Visible = !isMEP;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The button's DialogResult closes the dialog after this handler has copied the
            // values.
            RevitModel.Current().BreakByFloor = controlCivil.GetBreakByFloor();
            RevitModel.Current().FloorBelongValue = controlCivil.GetFloorSetting();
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
            this.controlMEP = new Revit2GFCControls.Public.FloorBelongMEP();
            this.controlCivil = new Revit2GFCControls.Public.FloorBelongCivil();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // controlMEP
            // 
            this.controlMEP.Location = new System.Drawing.Point(0, 0);
            this.controlMEP.Name = "controlMEP";
            this.controlMEP.Size = new System.Drawing.Size(487, 130);
            this.controlMEP.TabIndex = 0;
            // 
            // controlCivil
            // 
            this.controlCivil.Location = new System.Drawing.Point(0, 0);
            this.controlCivil.Name = "controlCivil";
            this.controlCivil.Size = new System.Drawing.Size(487, 130);
            this.controlCivil.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(320, 136);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(401, 136);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // FloorBelongFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 170);
            this.Controls.Add(this.controlMEP);
            this.Controls.Add(this.controlCivil);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FloorBelongFrm";
            this.Text = "构件楼层归属";
            this.ResumeLayout(false);
        }
    }
}
