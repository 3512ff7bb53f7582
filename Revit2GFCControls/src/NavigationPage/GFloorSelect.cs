using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Revit2GFCModel.Floor;

namespace Revit2GFCControls.NavigationPage
{
    /// <summary>
    /// 选择楼层：lists the floors passed in; OK sets bChoosed on each entry to whether it was
    /// ticked. Cancel leaves the entries untouched.
    /// </summary>
    public class GFloorSelect : Form
    {
        private List<FloorChooseInfo> m_floors;
        private System.ComponentModel.IContainer components = null;
        private CheckedListBox floorList;
        private CheckBox chkAll;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The entries are updated in place through the list the caller passed in. Row i of the
        /// list box matches floors[i].
        /// </summary>
        public GFloorSelect(ref List<FloorChooseInfo> floors)
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            m_floors = floors;
            foreach (FloorChooseInfo info in m_floors)
            {
                floorList.Items.Add(info.FloorName, info.bChoosed);
            }
        }

        private void chkAll_Click(object sender, EventArgs e)
        {
            // On a check box, Click fires after Checked has toggled, so Checked already holds the
            // new state.
            for (int i = 0; i < floorList.Items.Count; i++)
            {
                floorList.SetItemChecked(i, chkAll.Checked);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // This relies on list box rows matching m_floors by index, as added in the
            // constructor.
            for (int i = 0; i < m_floors.Count; i++)
            {
                m_floors[i].bChoosed = floorList.GetItemChecked(i);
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

        private void InitializeComponent()
        {
            this.floorList = new System.Windows.Forms.CheckedListBox();
            this.chkAll = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // floorList
            // 
            this.floorList.CheckOnClick = true;
            this.floorList.IntegralHeight = false;
            this.floorList.Location = new System.Drawing.Point(12, 12);
            this.floorList.Name = "floorList";
            this.floorList.Size = new System.Drawing.Size(240, 260);
            this.floorList.TabIndex = 0;
            // 
            // chkAll
            // 
            this.chkAll.AutoSize = true;
            this.chkAll.Location = new System.Drawing.Point(12, 282);
            this.chkAll.Name = "chkAll";
            this.chkAll.Size = new System.Drawing.Size(48, 16);
            this.chkAll.TabIndex = 1;
            this.chkAll.Text = "全选";
            this.chkAll.UseVisualStyleBackColor = true;
            this.chkAll.Click += new System.EventHandler(this.chkAll_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(96, 278);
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
            this.btnCancel.Location = new System.Drawing.Point(177, 278);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // GFloorSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 313);
            this.Controls.Add(this.floorList);
            this.Controls.Add(this.chkAll);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GFloorSelect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "复制到其他楼层";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
