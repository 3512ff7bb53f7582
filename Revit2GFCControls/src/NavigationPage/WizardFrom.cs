/*
 * Drives a four-page wizard whose pages are user controls stacked in one content panel, with the
 * field index (0 to 3) recording the page on screen. The user moves between pages with the
 * previous/next buttons or the four navigation radio buttons. Each path sets Visible on the step
 * controls and then calls the matching stepN method, which sets the title, the DoShow/DoHidden
 * state, the checked radio, its highlight colour and which of previous/next is enabled. The
 * ProductName of RevitModel.Current() picks the page-0 and page-2 controls: "GQI" selects the _GQI
 * pair, and every other value selects the _GMP pair. Leaving a page runs its validation first,
 * sub-forms of the page-2 control are closed on several transitions and on closing, and Finish
 * commits the collected settings, writes the document's storage data and refreshes the element
 * visibility page.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Revit2GFCControls.NavigationPage
{
    public class WizardFrom : Form
    {
        private Button preBtn;
        private Button exportBtn;
        private Button cancelBtn;
        /// <summary>
        /// Hosts every step control at (0,0) at the panel's full size, so which page shows depends
        /// only on each control's Visible flag.
        /// </summary>
        private Panel contentPanel;
        /// <summary>
        /// Page-0 control used whenever ProductName is not "GQI"; the next field is the one used
        /// for "GQI".
        /// </summary>
        private Step0 controlStep0_GMP;
        private Step0_SYBENEX controlStep0_GQI;
        /// <summary>
        /// The page-1 and page-3 controls are shared by all products, unlike the page-0 and page-2
        /// pairs.
        /// </summary>
        private Step1 controlStep1;
        /// <summary>
        /// Page-2 control for products other than "GQI"; its TFForm and BMForm are what closeSubFrm
        /// closes in that case.
        /// </summary>
        private Step2 controlStep2_GMP;
        private Step2_GQI controlStep2_GQI;
        private Step3 controlStep3;
        /// <summary>
        /// step3 disables this button and every other stepN method enables it, which keeps Next
        /// from pushing index past 3.
        /// </summary>
        private Button m_nextBtn;
        // 构件楼层归属设置
        private RadioButton m_elementFloorSetRB;
        // 构件转化设置
        private RadioButton m_elementTransRB;
        // 楼层转化设置
        private RadioButton m_floorTransRB;
        // 工程概况
        private RadioButton m_projectAtrriRB;
        // 导航面板
        private Panel m_navigationPanel;
        /// <summary>
        /// Current page, 0 to 3. The button handlers change it by one, and preBtn/m_nextBtn are
        /// disabled at the ends so it stays in range. ChangeStep sets it directly from the clicked
        /// radio's text, and exportBtn_Click uses it to choose the tracking codes it sends.
        /// </summary>
        private int index = 0;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls, shows page 0 and loads the navigation background.
        /// InitializeComponent must run first because init() calls step0(), which touches the step
        /// controls and radio buttons it creates.
        /// </summary>
        public WizardFrom()
        {
            this.InitializeComponent();
            this.ShowInTaskbar = false;
            // On close, the active product's page-2 control deletes its preview view (see
            // WizardFrom_FormClosed).
            this.FormClosed += this.WizardFrom_FormClosed;

            // Opens the wizard on page 0, matching the initial index of 0.
            this.init();
            // 导航图片
            string picPath = Revit2GFCCore.Global.Current().WorkPath + "\\Image\\导航图片.jpg";
            // Image.FromFile throws if the file under WorkPath\Image is missing or is not a valid
            // image, and that exception escapes the constructor.
            m_navigationPanel.BackgroundImage = System.Drawing.Image.FromFile(picPath);
            // Zoom scales the picture to fit the panel while keeping its aspect ratio.
            m_navigationPanel.BackgroundImageLayout = ImageLayout.Zoom;
        }

        /// <summary>
        /// 引导页第一步
        /// 工程属性概况
        /// </summary>
        private void step0()
        {
            // The title depends only on whether the product is "GGJ"; any other product name,
            // including one not listed in the switches, gets the GFC title.
            if (Revit2GFCModel.RevitModel.Current().ProductName.Equals("GGJ"))
                this.Text = "导出GSM-楼层转化";
            else
                this.Text = "导出GFC-楼层转化";
            // "GQI" uses the _GQI controls, and every other value falls to the default branch with
            // the _GMP controls, so the other product's pair is never shown or hidden here.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    this.controlStep0_GQI.DoShow();
                    this.controlStep2_GQI.DoHidden();
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    this.controlStep0_GMP.DoShow();
                    this.controlStep2_GMP.DoHidden();
                    break;
            }
            this.controlStep1.DoHidden();
            this.controlStep3.DoHidden();

            // Checking the radio here keeps the navigation list in step with pages reached through
            // the buttons, not only through radio clicks.
            m_projectAtrriRB.Checked = true;
            SetRadioColor("工程概况");
            // There is no page before 0, so previous is disabled; this is what stops preBtn_Click
            // from taking index below 0.
            this.preBtn.Enabled = false;
            this.m_nextBtn.Enabled = true;
        }

        /// <summary>
        /// 设置单选按钮文本颜色
        /// </summary>
        /// <param name="text"></param>
        private void SetRadioColor(string text)
        {
            // rgb(25, 67, 92)
            Color normalColor = Color.FromArgb(25, 67, 92);
            //  rgb(15, 49, 110)
            Color selectedColor = Color.FromArgb(15, 49, 110);

            // Highlights exactly one of the four radios by its Chinese label and resets the other
            // three. A text matching no case leaves every colour as it was, and until the first
            // call (from the constructor through init) the radios keep the designer's SteelBlue.
            switch (text)
            {
                case "工程概况":
                    m_projectAtrriRB.ForeColor = selectedColor;
                    m_floorTransRB.ForeColor = normalColor;
                    m_elementTransRB.ForeColor = normalColor;
                    m_elementFloorSetRB.ForeColor = normalColor;
                    break;

                case "楼层转化":
                    m_projectAtrriRB.ForeColor = normalColor;
                    m_floorTransRB.ForeColor = selectedColor;
                    m_elementTransRB.ForeColor = normalColor;
                    m_elementFloorSetRB.ForeColor = normalColor;
                    break;

                case "构件转化":
                    m_projectAtrriRB.ForeColor = normalColor;
                    m_floorTransRB.ForeColor = normalColor;
                    m_elementTransRB.ForeColor = selectedColor;
                    m_elementFloorSetRB.ForeColor = normalColor;
                    break;

                case "构件楼层归属":
                    m_projectAtrriRB.ForeColor = normalColor;
                    m_floorTransRB.ForeColor = normalColor;
                    m_elementTransRB.ForeColor = normalColor;
                    m_elementFloorSetRB.ForeColor = selectedColor;
                    break;
            }
        }

        /// <summary>
        /// 引导页第二步：楼层转化配置
        /// </summary>
        private void step1()
        {
            if (Revit2GFCModel.RevitModel.Current().ProductName.Equals("GGJ"))
                this.Text = "导出GSM-楼层转化";
            else
                this.Text = "导出GFC-楼层转化";
            // On page 1 both page-0 and page-2 controls of the active pair are hidden; only the
            // shared controlStep1 is shown.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    this.controlStep0_GQI.DoHidden();
                    this.controlStep2_GQI.DoHidden();
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    this.controlStep0_GMP.DoHidden();
                    this.controlStep2_GMP.DoHidden();
                    break;
            }
            this.controlStep1.DoShow();
            this.controlStep3.DoHidden();

            m_floorTransRB.Checked = true;
            SetRadioColor("楼层转化");
            // Page 1 can be left in both directions, so both buttons are enabled.
            this.preBtn.Enabled = true;
            this.m_nextBtn.Enabled = true;
        }

        /// <summary>
        /// 引导页第三步：构件转化配置
        /// </summary>
        private void step2()
        {
            if (Revit2GFCModel.RevitModel.Current().ProductName.Equals("GGJ"))
                this.Text = "导出GSM-构件转化";
            else
                this.Text = "导出GFC-构件转化";
            // Page 2 is the only page that shows a product-specific page-2 control.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    this.controlStep0_GQI.DoHidden();
                    this.controlStep2_GQI.DoShow();
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    this.controlStep0_GMP.DoHidden();
                    this.controlStep2_GMP.DoShow();
                    break;
            }
            this.controlStep1.DoHidden();
            this.controlStep3.DoHidden();

            // Here the colour is set before the radio is checked; the two calls touch different
            // properties, so the order has no effect on the result.
            SetRadioColor("构件转化");
            m_elementTransRB.Checked = true;
            this.preBtn.Enabled = true;
            this.m_nextBtn.Enabled = true;
        }

        /// <summary>
        /// 引导页第四步:构件楼层归属
        /// </summary>
        private void step3()
        {
            if (Revit2GFCModel.RevitModel.Current().ProductName.Equals("GGJ"))
                this.Text = "导出GSM-构件转化";
            else
                this.Text = "导出GFC-构件转化";
            // Page 3 hides the whole active pair and shows only the shared controlStep3.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    this.controlStep0_GQI.DoHidden();
                    this.controlStep2_GQI.DoHidden();
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    this.controlStep0_GMP.DoHidden();
                    this.controlStep2_GMP.DoHidden();
                    break;
            }
            this.controlStep1.DoHidden();
            this.controlStep3.DoShow();

            m_elementFloorSetRB.Checked = true;
            SetRadioColor("构件楼层归属");
            this.preBtn.Enabled = true;
            // Page 3 is the last page, so Next is disabled; from here only Finish, Cancel,
            // Previous or a radio click leave it.
            this.m_nextBtn.Enabled = false;
        }

        /// <summary>
        /// Runs after the form has closed and asks only the active product's page-2 control to
        /// delete its preview view.
        /// </summary>
        private void WizardFrom_FormClosed(object sender, FormClosedEventArgs e)
        {
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    this.controlStep2_GQI.DeletePreviewView();
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    this.controlStep2_GMP.DeletePreviewView();
                    break;
            }
        }

        /// <summary>
        /// 导航树形列表选择改变事件
        /// </summary>
        /// <param name="rbtn"></param>
        public void ChangeStep(RadioButton rbtn)
        {
            // Moving to any page other than "工程概况" commits the page-0 input through
            // ProjectInfoSetting, whatever page is current. Moving to page 0 skips it so the input
            // is not committed while it is being edited.
            if (rbtn.Text != "工程概况")
            {
                switch (Revit2GFCModel.RevitModel.Current().ProductName)
                {
                    case "GQI":
                        this.controlStep0_GQI.ProjectInfoSetting();
                        break;
                    case "GMP":
                    case "GCL":
                    case "GGJ":
                    default:
                        this.controlStep0_GMP.ProjectInfoSetting();
                        break;
                }
            }

            // Dispatches on the radio's Text, so a radio whose label matches no case changes
            // neither the page nor index, though the ProjectInfoSetting call above has already
            // run.
            switch (rbtn.Text)
            {
                case "工程概况":
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = true;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = true;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }
                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = false;
                    step0();
                    // index is assigned after the page is shown, so once ChangeStep returns it
                    // names the page on screen.
                    index = 0;
                    break;

                case "楼层转化":
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            // IsSelectionChanged runs on the page-0 control only for moves to
                            // pages 1 and 2, matching nextBtn_Click's move from 0 to 1; moves to
                            // page 0 or 3 skip it.
                            this.controlStep0_GQI.IsSelectionChanged();
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.IsSelectionChanged();
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }

                    this.controlStep1.Visible = true;
                    this.controlStep3.Visible = false;
                    step1();
                    index = 1;
                    break;

                case "构件转化":
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.IsSelectionChanged();
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = true;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.IsSelectionChanged();
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = true;
                            break;
                    }

                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = false;
                    step2();
                    index = 2;
                    break;

                case "构件楼层归属":
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }

                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = true;
                    step3();
                    index = 3;
                    break;
            }
        }

        /// <summary>
        /// 窗口初始化方法
        /// </summary>
        private void init()
        {
            // Every wizard starts on page 0.
            this.step0();
        }

        /// <summary>
        /// 关闭子窗口
        /// </summary>
        private void closeSubFrm()
        {
            // Closes each of TFForm and BMForm that is non-null on the active product's page-2
            // control. The outer test skips the block only when both are null, and the inner tests
            // guard each Close on its own.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (this.controlStep2_GQI.TFForm != null ||
                        this.controlStep2_GQI.BMForm != null)
                    {
                        if (this.controlStep2_GQI.TFForm != null)
                        {
                            this.controlStep2_GQI.TFForm.Close();
                        }

                        if (this.controlStep2_GQI.BMForm != null)
                        {
                            this.controlStep2_GQI.BMForm.Close();
                        }
                    }
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    if (this.controlStep2_GMP.TFForm != null ||
                        this.controlStep2_GMP.BMForm != null)
                    {
                        if (this.controlStep2_GMP.TFForm != null)
                        {
                            this.controlStep2_GMP.TFForm.Close();
                        }

                        if (this.controlStep2_GMP.BMForm != null)
                        {
                            this.controlStep2_GMP.BMForm.Close();
                        }
                    }
                    break;
            }
        }

        // 上一步
        private void preBtn_Click(object sender, System.EventArgs e)
        {
            // Leaving page 2 backwards closes its sub-forms before the page changes.
            if (this.index == 2)
            {
                this.closeSubFrm();
            }

            // index is decremented first and then the new page is shown. For example, from index 3
            // it becomes 2 and case 2 shows the page-2 control again. There is no case 3, because
            // a decrement cannot land there.
            index--;

            switch (this.index)
            {
                case 0:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = true;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = true;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }

                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = false;
                    // step0 disables this button again, since page 0 has no predecessor.
                    this.step0();
                    break;

                case 1:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }

                    this.controlStep1.Visible = true;
                    this.controlStep3.Visible = false;
                    this.step1();
                    break;

                case 2:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = true;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = true;
                            break;
                    }

                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = false;
                    this.step2();
                    break;
            }
        }

        // 下一步
        private void nextBtn_Click(object sender, System.EventArgs e)
        {
            // The page-0 input is validated on every Next, not only on page 0, so invalid project
            // info blocks moving forward from any page.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!this.controlStep0_GQI.InfoValidation())
                        return;
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    if (!this.controlStep0_GMP.InfoValidation())
                        return;
                    break;
            }

            // Only the move off page 0 commits the page-0 input here; ChangeStep does the same for
            // radio navigation.
            if (this.index == 0)
            {
                switch (Revit2GFCModel.RevitModel.Current().ProductName)
                {
                    case "GQI":
                        this.controlStep0_GQI.ProjectInfoSetting();
                        break;
                    case "GMP":
                    case "GCL":
                    case "GGJ":
                    default:
                        this.controlStep0_GMP.ProjectInfoSetting();
                        break;
                }
            }

            if (this.index == 1)
            {
                // Page 1 cannot be left forward until FirstFloorValidation passes; on failure the
                // handler returns with index and page unchanged.
                if (!this.controlStep1.FirstFloorValidation())
                    return;
            }

            if (this.index == 2)
            {
                // Leaving page 2 forward closes its sub-forms, as moving back from it does.
                this.closeSubFrm();
            }

            // For example, on page 1 with valid input, index goes from 1 to 2 and case 2 shows the
            // page-2 control and calls step2. There is no case for 0 or 4, because step3 disables
            // this button at index 3.
            this.index++;

            switch (this.index)
            {
                case 1:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            // IsSelectionChanged is called only on the move from page 0 to page 1,
                            // the same point where ProjectInfoSetting ran above.
                            this.controlStep0_GQI.IsSelectionChanged();
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.IsSelectionChanged();
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }

                    this.controlStep1.Visible = true;
                    this.controlStep3.Visible = false;
                    this.step1();
                    break;

                case 2:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = true;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = true;
                            break;
                    }

                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = false;
                    this.step2();
                    break;

                case 3:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            this.controlStep0_GQI.Visible = false;
                            this.controlStep2_GQI.Visible = false;
                            break;
                        case "GMP":
                        case "GCL":
                        case "GGJ":
                        default:
                            this.controlStep0_GMP.Visible = false;
                            this.controlStep2_GMP.Visible = false;
                            break;
                    }

                    this.controlStep1.Visible = false;
                    this.controlStep3.Visible = true;
                    this.step3();
                    break;
            }
        }

        // 完成
        private void exportBtn_Click(object sender, System.EventArgs e)
        {
            // 关闭打开的子窗口
            this.closeSubFrm();

            // Validation runs after the sub-forms are already closed; a failure returns with the
            // wizard still open on the same page.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!this.controlStep0_GQI.InfoValidation())
                        return;
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    if (!this.controlStep0_GMP.InfoValidation())
                        return;
                    break;
            }

            // The page-1 floor check applies at Finish whichever page is current, so a user can
            // press Finish from page 0 and still be stopped here.
            if (!this.controlStep1.FirstFloorValidation())
                return;

            // Commits the page-0 settings and collects the page-2 export elements, then clears the
            // page-2 control's changed-element record, in that order.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    this.controlStep0_GQI.ProjectInfoSetting();
                    this.controlStep2_GQI.ObtainExportElement();
                    this.controlStep2_GQI.ClearChangedElements();
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    this.controlStep0_GMP.ProjectInfoSetting();
                    this.controlStep2_GMP.ObtainExportElement();
                    this.controlStep2_GMP.ClearChangedElements();
                    break;
            }
            
            // Page 3 is confirmed even if the user never opened it.
            this.controlStep3.ConfirmOperation(true);
            // Cleared before the storage write below, so the write happens with this flag already
            // false.
            Revit2GFCModel.RevitModel.Current().IsFirstSetProject = false;

            //只要点完成按钮，就说明工程属性已经设定过了。
            Revit2GFCModel.StoragerManager.GetInstance(Revit2GFCModel.RevitModel.Current().CurDocument).WriteUniversalExtendData();
            // Sends one pair of tracking codes chosen by the page the user finished from, index 0
            // to 3; an index outside that range sends nothing.
            switch (index)
            {
                case 0:
                    controlStep2_GMP.GetTransTrackingInfo("20208", "20210");
                    break;

                case 1:
                    controlStep2_GMP.GetTransTrackingInfo("20307", "20309");
                    break;

                case 2:
                    controlStep2_GMP.GetTransTrackingInfo("20410", "20412");
                    break;

                case 3:
                    controlStep2_GMP.GetTransTrackingInfo("20703", "20705");
                    break;
            }
            
            // DialogResult is set before Close, so a caller that showed the form modally receives
            // OK. The statements after Close still run in this handler, so the menu button and the
            // visibility page are updated after the wizard has closed.
            this.DialogResult = DialogResult.OK;
            this.Close();

            // Enables the export menu item and marks it as set.
            Revit2GFCModel.MenuData.ExportBtn.Item.Enabled = true;
            Revit2GFCModel.MenuData.ExportBtn.IsSetted = true;

            // UpLoad(true) runs before LoadData on the current element visibility page instance.
            Revit2GFCControls.ElementVisibility.ElementVisibilityPage.Current().UpLoad(true);
            Revit2GFCControls.ElementVisibility.ElementVisibilityPage.Current().LoadData();
        }

        // 取消
        private void cancelBtn_Click(object sender, System.EventArgs e)
        {
            //日志记录在“菜单状态”界面下的“取消”按钮上
            UserTrackingAction.GetInstance().SendNavigationTracking(this.index);

            // Any page-2 sub-forms are closed before the Cancel result is set and the form closes.
            this.closeSubFrm();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// 工程概况按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_projectAtrriRB_Click(object sender, System.EventArgs e)
        {
            // Only page 1 guards leaving toward page 0. If FirstFloorValidation fails, the click
            // has already checked this radio (a RadioButton checks itself before raising Click),
            // so the floor radio is checked again and the page and index stay as they were.
            if (index == 1)
            {
                if (!this.controlStep1.FirstFloorValidation())
                {
                    m_floorTransRB.Checked = true;
                    return;
                }
            }

            // Sub-forms are closed on every move to page 0, whichever page the user is leaving.
            this.closeSubFrm();

            var rb = sender as RadioButton;
            this.ChangeStep(rb);
            SetRadioColor("工程概况");
        }

        /// <summary>
        /// 楼层转化按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_floorTransRB_Click(object sender, System.EventArgs e)
        {
            // Invalid page-0 input cancels the move and checks the "工程概况" radio again; the page
            // shown and index are left as they were.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!this.controlStep0_GQI.InfoValidation())
                    {
                        m_projectAtrriRB.Checked = true;
                        return;
                    }
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    if (!this.controlStep0_GMP.InfoValidation())
                    {
                        m_projectAtrriRB.Checked = true;
                        return;
                    }
                    break;
            }

            // The sub-forms close only after validation has passed, so a refused move leaves them
            // open.
            this.closeSubFrm();

            var rb = sender as RadioButton;
            this.ChangeStep(rb);
            SetRadioColor("楼层转化");
        }

        /// <summary>
        /// 构件转化按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_elementTransRB_Click(object sender, System.EventArgs e)
        {
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!this.controlStep0_GQI.InfoValidation())
                    {
                        m_projectAtrriRB.Checked = true;
                        return;
                    }
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    if (!this.controlStep0_GMP.InfoValidation())
                    {
                        m_projectAtrriRB.Checked = true;
                        return;
                    }
                    break;
            }

            // Leaving page 1 by this radio requires FirstFloorValidation, as the Next button does;
            // on failure the floor radio is checked again.
            if (index == 1)
            {
                if (!this.controlStep1.FirstFloorValidation())
                {
                    m_floorTransRB.Checked = true;
                    return;
                }
            }

            var rb = sender as RadioButton;
            // ChangeStep commits the page-0 input and moves to page 2 with index set to 2.
            this.ChangeStep(rb);
            SetRadioColor("构件转化");
        }

        /// <summary>
        /// 楼层设置按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_elementFloorSetRB_Click(object sender, System.EventArgs e)
        {
            // The same page-0 validation and fallback as the other forward radios applies before
            // page 3 can be reached.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!this.controlStep0_GQI.InfoValidation())
                    {
                        m_projectAtrriRB.Checked = true;
                        return;
                    }
                    break;
                case "GMP":
                case "GCL":
                case "GGJ":
                default:
                    if (!this.controlStep0_GMP.InfoValidation())
                    {
                        m_projectAtrriRB.Checked = true;
                        return;
                    }
                    break;
            }

            // From page 1 the floor check must also pass before jumping ahead to page 3.
            if (index == 1)
            {
                if (!this.controlStep1.FirstFloorValidation())
                {
                    m_floorTransRB.Checked = true;
                    return;
                }
            }

            // Closes page-2 sub-forms before switching, so none stay open while page 3 is shown.
            this.closeSubFrm();

            var rb = sender as RadioButton;
            this.ChangeStep(rb);
            SetRadioColor("构件楼层归属");
        }

        /// <summary>
        /// Disposes the designer container when disposing and it exists. The step controls sit in
        /// contentPanel's Controls and are disposed with their parent by base.Dispose.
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
        /// Lays out the four buttons, the navigation panel with its four radios and the content
        /// panel, and wires their Click handlers plus FormClosing and FormClosed. After
        /// ResumeLayout it creates the step controls. Each one is hidden, given the content panel's
        /// anchor and size and placed at (0,0) inside it, so later code switches pages only through
        /// Visible and DoShow/DoHidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.preBtn = new System.Windows.Forms.Button();
            this.exportBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.controlStep3 = new Revit2GFCControls.NavigationPage.Step3();
            this.m_nextBtn = new System.Windows.Forms.Button();
            this.m_elementFloorSetRB = new System.Windows.Forms.RadioButton();
            this.m_elementTransRB = new System.Windows.Forms.RadioButton();
            this.m_floorTransRB = new System.Windows.Forms.RadioButton();
            this.m_projectAtrriRB = new System.Windows.Forms.RadioButton();
            this.m_navigationPanel = new System.Windows.Forms.Panel();
            this.contentPanel.SuspendLayout();
            this.m_navigationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // preBtn
            // 
            this.preBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.preBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.preBtn.Location = new System.Drawing.Point(586, 457);
            this.preBtn.Name = "preBtn";
            this.preBtn.Size = new System.Drawing.Size(75, 23);
            this.preBtn.TabIndex = 0;
            this.preBtn.Text = "上一步";
            this.preBtn.UseVisualStyleBackColor = true;
            this.preBtn.Click += new System.EventHandler(this.preBtn_Click);
            // 
            // exportBtn
            // 
            this.exportBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exportBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.exportBtn.Location = new System.Drawing.Point(748, 457);
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.Size = new System.Drawing.Size(75, 23);
            this.exportBtn.TabIndex = 2;
            this.exportBtn.Text = "完成";
            this.exportBtn.UseVisualStyleBackColor = true;
            this.exportBtn.Click += new System.EventHandler(this.exportBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cancelBtn.Location = new System.Drawing.Point(829, 457);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 3;
            this.cancelBtn.Text = "取消";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // contentPanel
            // 
            this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.contentPanel.Controls.Add(this.controlStep3);
            this.contentPanel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.contentPanel.Location = new System.Drawing.Point(123, 1);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(789, 450);
            this.contentPanel.TabIndex = 5;
            // 
            // controlStep3
            // 
            this.controlStep3.Anchor = this.contentPanel.Anchor;
            this.controlStep3.Location = new System.Drawing.Point(0, 0);
            this.controlStep3.Name = "controlStep3";
            this.controlStep3.Size = this.contentPanel.Size;
            this.controlStep3.TabIndex = 0;
            this.controlStep3.Visible = false;
            // 
            // m_nextBtn
            // 
            this.m_nextBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_nextBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_nextBtn.Location = new System.Drawing.Point(667, 457);
            this.m_nextBtn.Name = "m_nextBtn";
            this.m_nextBtn.Size = new System.Drawing.Size(75, 23);
            this.m_nextBtn.TabIndex = 6;
            this.m_nextBtn.Text = "下一步";
            this.m_nextBtn.UseVisualStyleBackColor = true;
            this.m_nextBtn.Click += new System.EventHandler(this.nextBtn_Click);
            // 
            // m_elementFloorSetRB
            // 
            this.m_elementFloorSetRB.AutoSize = true;
            this.m_elementFloorSetRB.BackColor = System.Drawing.Color.Transparent;
            this.m_elementFloorSetRB.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_elementFloorSetRB.ForeColor = System.Drawing.Color.SteelBlue;
            this.m_elementFloorSetRB.Location = new System.Drawing.Point(18, 197);
            this.m_elementFloorSetRB.Name = "m_elementFloorSetRB";
            this.m_elementFloorSetRB.Size = new System.Drawing.Size(98, 21);
            this.m_elementFloorSetRB.TabIndex = 3;
            this.m_elementFloorSetRB.TabStop = true;
            this.m_elementFloorSetRB.Text = "构件楼层归属";
            this.m_elementFloorSetRB.UseVisualStyleBackColor = false;
            this.m_elementFloorSetRB.Click += new System.EventHandler(this.m_elementFloorSetRB_Click);
            // 
            // m_elementTransRB
            // 
            this.m_elementTransRB.AutoSize = true;
            this.m_elementTransRB.BackColor = System.Drawing.Color.Transparent;
            this.m_elementTransRB.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_elementTransRB.ForeColor = System.Drawing.Color.SteelBlue;
            this.m_elementTransRB.Location = new System.Drawing.Point(18, 154);
            this.m_elementTransRB.Name = "m_elementTransRB";
            this.m_elementTransRB.Size = new System.Drawing.Size(74, 21);
            this.m_elementTransRB.TabIndex = 2;
            this.m_elementTransRB.TabStop = true;
            this.m_elementTransRB.Text = "构件转化";
            this.m_elementTransRB.UseVisualStyleBackColor = false;
            this.m_elementTransRB.Click += new System.EventHandler(this.m_elementTransRB_Click);
            // 
            // m_floorTransRB
            // 
            this.m_floorTransRB.AutoSize = true;
            this.m_floorTransRB.BackColor = System.Drawing.Color.Transparent;
            this.m_floorTransRB.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_floorTransRB.ForeColor = System.Drawing.Color.SteelBlue;
            this.m_floorTransRB.Location = new System.Drawing.Point(18, 111);
            this.m_floorTransRB.Name = "m_floorTransRB";
            this.m_floorTransRB.Size = new System.Drawing.Size(74, 21);
            this.m_floorTransRB.TabIndex = 1;
            this.m_floorTransRB.TabStop = true;
            this.m_floorTransRB.Text = "楼层转化";
            this.m_floorTransRB.UseVisualStyleBackColor = false;
            this.m_floorTransRB.Click += new System.EventHandler(this.m_floorTransRB_Click);
            // 
            // m_projectAtrriRB
            // 
            this.m_projectAtrriRB.AutoSize = true;
            this.m_projectAtrriRB.BackColor = System.Drawing.Color.Transparent;
            this.m_projectAtrriRB.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_projectAtrriRB.ForeColor = System.Drawing.Color.SteelBlue;
            this.m_projectAtrriRB.Location = new System.Drawing.Point(18, 68);
            this.m_projectAtrriRB.Name = "m_projectAtrriRB";
            this.m_projectAtrriRB.Size = new System.Drawing.Size(74, 21);
            this.m_projectAtrriRB.TabIndex = 0;
            this.m_projectAtrriRB.TabStop = true;
            this.m_projectAtrriRB.Text = "工程概况";
            this.m_projectAtrriRB.UseVisualStyleBackColor = false;
            this.m_projectAtrriRB.Click += new System.EventHandler(this.m_projectAtrriRB_Click);
            // 
            // m_navigationPanel
            // 
            this.m_navigationPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left))));
            this.m_navigationPanel.Controls.Add(this.m_elementFloorSetRB);
            this.m_navigationPanel.Controls.Add(this.m_elementTransRB);
            this.m_navigationPanel.Controls.Add(this.m_floorTransRB);
            this.m_navigationPanel.Controls.Add(this.m_projectAtrriRB);
            this.m_navigationPanel.Location = new System.Drawing.Point(3, 1);
            this.m_navigationPanel.Name = "m_navigationPanel";
            this.m_navigationPanel.Size = new System.Drawing.Size(118, 450);
            this.m_navigationPanel.TabIndex = 17;
            // 
            // WizardFrom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(913, 484);
            this.Controls.Add(this.m_navigationPanel);
            this.Controls.Add(this.m_nextBtn);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.exportBtn);
            this.Controls.Add(this.preBtn);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Location = new System.Drawing.Point(0, 1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardFrom";
            this.Text = "WizardFrom";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardFrom_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WizardFrom_FormClosed);
            this.contentPanel.ResumeLayout(false);
            this.m_navigationPanel.ResumeLayout(false);
            this.m_navigationPanel.PerformLayout();
            this.ResumeLayout(false);

            // 
            // controlStep0_GMP
            // 
            this.controlStep0_GMP = new Step0();
            this.controlStep0_GMP.Anchor = this.contentPanel.Anchor;
            this.controlStep0_GMP.Visible = false;
            this.controlStep0_GMP.Size = this.contentPanel.Size;
            this.controlStep0_GMP.Top = 0;
            this.controlStep0_GMP.Left = 0;
            this.contentPanel.Controls.Add(this.controlStep0_GMP);
            // 
            // controlStep0_GQI
            // 
            this.controlStep0_GQI = new Step0_SYBENEX();
            this.controlStep0_GQI.Anchor = this.contentPanel.Anchor;
            this.controlStep0_GQI.Visible = false;
            this.controlStep0_GQI.Size = this.contentPanel.Size;
            this.controlStep0_GQI.Top = 0;
            this.controlStep0_GQI.Left = 0;
            this.contentPanel.Controls.Add(this.controlStep0_GQI);
            // 
            // controlStep1
            // 
            this.controlStep1 = new Step1();
            this.controlStep1.Anchor = this.contentPanel.Anchor;
            this.controlStep1.Visible = false;
            this.controlStep1.Size = this.contentPanel.Size;
            this.controlStep1.Top = 0;
            this.controlStep1.Left = 0;
            this.contentPanel.Controls.Add(this.controlStep1);
            // 
            // controlStep2_GMP
            // 
            this.controlStep2_GMP = new Step2();
            this.controlStep2_GMP.Anchor = this.contentPanel.Anchor;
            this.controlStep2_GMP.Visible = false;
            this.controlStep2_GMP.Size = this.contentPanel.Size;
            this.controlStep2_GMP.Top = 0;
            this.controlStep2_GMP.Left = 0;
            this.contentPanel.Controls.Add(this.controlStep2_GMP);
            // 
            // controlStep2_GQI
            // 
            this.controlStep2_GQI = new Step2_GQI();
            this.controlStep2_GQI.Anchor = this.contentPanel.Anchor;
            this.controlStep2_GQI.Visible = false;
            this.controlStep2_GQI.Size = this.contentPanel.Size;
            this.controlStep2_GQI.Top = 0;
            this.controlStep2_GQI.Left = 0;
            this.contentPanel.Controls.Add(this.controlStep2_GQI);
            // 
            // controlStep3
            // 
            this.controlStep3 = new Step3();
            this.controlStep3.Anchor = this.contentPanel.Anchor;
            this.controlStep3.Visible = false;
            this.controlStep3.Size = this.contentPanel.Size;
            this.controlStep3.Top = 0;
            this.controlStep3.Left = 0;
            this.contentPanel.Controls.Add(this.controlStep3);
        }

        /// <summary>
        /// Runs for every close, including the title-bar close button, so page-2 sub-forms are
        /// closed even when neither Finish nor Cancel was pressed.
        /// </summary>
        private void WizardFrom_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.closeSubFrm();
        }
    }
}
