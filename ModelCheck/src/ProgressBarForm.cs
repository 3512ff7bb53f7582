/*
 * A small fixed dialog that shows a progress bar with a value/maximum label and is driven entirely
 * by the caller. The caller sets Min and Max, shows the form, calls Step as work completes and
 * then closes it. The title-bar controls are removed, and the cancel button is created hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ModelCheck
{
    /// <summary>
    /// 进度条窗体
    /// </summary>
    public class ProgressBarForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// 初始化进度条
        /// </summary>
        public ProgressBarForm()
        {
            InitializeComponent();
            // Set after InitializeComponent so that it overrides the designer settings; without
            // it, the title bar would show a close box.
            this.ControlBox = false;
        }

        /// <summary>
        /// 进度条最小值
        /// </summary>
        public int Min
        {
            get
            {
                return this.progressBar.Minimum;
            }
            set
            {
                this.progressBar.Minimum = value;
            }
        }

        /// <summary>
        /// 进度条最大值
        /// </summary>
        public int Max
        {
            get
            {
                return this.progressBar.Maximum;
            }
            set
            {
                this.progressBar.Maximum = value;
            }
        }

        /// <summary>
        /// 进度条前进函数
        /// </summary>
        /// <param name="pos">前进量</param>
        public void Step(int pos = 1)
        {
            // Value must stay between Minimum and Maximum, because a step past Maximum makes the
            // ProgressBar throw ArgumentOutOfRangeException.
            this.progressBar.Value += pos;
            // Each control is updated explicitly so the form repaints while the caller's loop
            // keeps the UI thread busy.
            this.progressBar.Update();
            // For example, after 3 steps with Max 10 the label reads 3/10.
            this.labelProgress.Text = this.progressBar.Value.ToString() + "/" + this.progressBar.Maximum.ToString();
            this.labelProgress.Update();
            this.Update();
        }

        /// <summary>
        /// 进度条当前指向位置
        /// </summary>
        public int Current
        {
            get
            {
                return this.progressBar.Value;
            }
        }

        /// <summary>
        /// 关闭进度条，不会删除实例
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 销毁实例
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 初始化函数
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.progressBar.Location = new System.Drawing.Point(9, 6);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(464, 23);
            this.progressBar.TabIndex = 0;

            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(13, 36);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(41, 12);
            this.labelProgress.TabIndex = 1;
            this.labelProgress.Text = "label1";

            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(341, 31);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "取消";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(479, 55);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBarForm";
            this.Text = "模型检查进度";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        ///<summary>
        /// 构造初值
        ///</summary>
        private IContainer components = null;

        ///<summary>
        /// 进度条控件
        ///</summary>
        private System.Windows.Forms.ProgressBar progressBar;

        ///<summary>
        /// 文字控件
        ///</summary>
        private System.Windows.Forms.Label labelProgress;

        ///<summary>
        /// 取消按钮控件
        ///</summary>
        private System.Windows.Forms.Button button1;
    }
}
