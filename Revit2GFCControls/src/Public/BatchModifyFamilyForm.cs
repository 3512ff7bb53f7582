/*
 * Runs a modeless, single-instance dialog that batch-renames the checked leaf rows of a host
 * page's tree list and, for the GQI product, writes the new names back to Revit element types.
 * Each of the three Apply handlers branches on RevitModel.Current().ProductName: "GQI" works
 * through the Step2_GQI host, and every other product works through the Step2 host. Each branch
 * returns early unless the host's pageIndex is 0. It then edits SubItems[0].Text of each checked
 * leaf, leaves unchanged any row whose candidate name Utility.IsNameExsit reports as taken, and
 * lists those names in one TaskDialog. When a handler does not return early, SynchronizeToRevit
 * runs, and only its GQI branch does work. The static Frm and the host's BMForm point at the open
 * instance, and both are cleared when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Revit2GFCControls.NavigationPage;
using Revit2GFCModel;
using Autodesk.Revit.DB;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace Revit2GFCControls.Public
{
    /// <summary>
    /// Only the host passed to the constructor is stored, so one of mainFrm and mainFrm_GQI is set
    /// and the other stays null. The handlers choose which one to read from the product name, not
    /// from which field is set.
    /// </summary>
    public class BatchModifyFamilyForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Host page read by every non-GQI branch. It supplies pageIndex, curTreeListView and the
        /// BMForm back-reference that is cleared on close.
        /// </summary>
        NavigationPage.Step2 mainFrm = null;
        /// <summary>
        /// Host page for the GQI branches. Besides the tree, it supplies GetOriginalName, GetPosfix
        /// and the curve-renaming helpers that SynchronizeToRevit calls.
        /// </summary>
        NavigationPage.Step2_GQI mainFrm_GQI = null;
        /// <summary>
        /// Disposed in Dispose only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The open instance. GetInstance reuses it while it is set, and both close handlers reset
        /// it to null so the next call builds a new form.
        /// </summary>
        private static BatchModifyFamilyForm Frm;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnCopyRun;
        /// <summary>
        /// Read by btnCopyRun_Click. When checked, this box prepends the grandparent row's
        /// first-column text, and the family box prepends the parent row's text.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxCopyCategory;
        private System.Windows.Forms.CheckBox checkBoxCopyFamily;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Find text for execute_Click. An empty value makes the click return without editing
        /// anything.
        /// </summary>
        private System.Windows.Forms.TextBox oldNameText;
        /// <summary>
        /// Replacement text. The GQI branch rejects a blank value, while the other branch accepts
        /// an empty one and so deletes every match.
        /// </summary>
        private System.Windows.Forms.TextBox newNameText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button execute;
        private GroupBox groupBox3;
        private Button executePrefix;
        private Label label2;
        /// <summary>
        /// Prefix text read by executePrefix_Click_1. When it is empty, the prefix pass is skipped.
        /// </summary>
        private TextBox prefixText;
        private Button m_btnFinish;
        private Label label3;
        /// <summary>
        /// Suffix text read by executePrefix_Click_1. When it is empty, the suffix pass is skipped.
        /// </summary>
        private TextBox posFixText;
        /// <summary>
        /// The first call creates and shows the form. Later calls only restore the window state and
        /// ignore the passed host, so the form keeps working with the host it was created for.
        /// TopMost is set on every call so the dialog stays above the host page.
        /// </summary>
        public static BatchModifyFamilyForm GetInstance(NavigationPage.Step2 form)
        {
            if (Frm == null)
            {
                Frm = new BatchModifyFamilyForm(form);
                Frm.Show();
            }
            else
            {
                Frm.WindowState = System.Windows.Forms.FormWindowState.Normal;
            }

            Frm.TopMost = true;
            return Frm;
        }
        /// <summary>
        /// Follows the same reuse rule as the Step2 overload. If an instance created for a Step2
        /// host is open, it is returned as is and this host is not attached.
        /// </summary>
        public static BatchModifyFamilyForm GetInstance(NavigationPage.Step2_GQI form)
        {
            if (Frm == null)
            {
                Frm = new BatchModifyFamilyForm(form);
                Frm.Show();
            }
            else
            {
                Frm.WindowState = System.Windows.Forms.FormWindowState.Normal;
            }

            Frm.TopMost = true;
            return Frm;
        }

        /// <summary>
        /// Used for non-GQI products. mainFrm_GQI stays null.
        /// </summary>
        public BatchModifyFamilyForm(NavigationPage.Step2 mainForm)
        {
            InitializeComponent();
            mainFrm = mainForm;
        }
        /// <summary>
        /// Used for GQI. mainFrm stays null.
        /// </summary>
        public BatchModifyFamilyForm(NavigationPage.Step2_GQI mainForm)
        {
            InitializeComponent();
            mainFrm_GQI = mainForm;
        }
        /// <summary>
        /// Close raises FormClosing and FormClosed, which send tracking info and clear the
        /// singleton and host references.
        /// </summary>
        private void m_btnFinish_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Prepends the category name and/or family name, each followed by "-", to every checked
        /// leaf. The category always comes first: category "Pipe", family "Valve" and type "T1"
        /// give "Pipe-Valve-T1". With neither box checked, the candidate is the unchanged name.
        /// </summary>
        private void btnCopyRun_Click(object sender, EventArgs e)
        {
            switch (RevitModel.Current().ProductName)
            {
                case "GQI":
                    // Renaming works only on page 0. Returning here also skips SynchronizeToRevit,
                    // so nothing reaches Revit.
                    if (mainFrm_GQI.pageIndex != 0)//不是未映射设备页
                    {
                        MessageBox.Show("只能在未映射页签进行构件转化!");
                        return;
                    }

                    TreeListViewItem[] tems_GQI = mainFrm_GQI.curTreeListView.CheckedItems;
                    List<string> listrepeatName_GQI = new List<string>();

                    // Holds each leaf's text from before this click, keyed by its tag under
                    // FamilyTagComparer. The rollback loop below uses it to restore rows whose tag
                    // collided.
                    Dictionary<FamilyTag, string> orginalNameDic = new Dictionary<FamilyTag, string>(FamilyTagComparer.Comparer);
                    // Holds tags whose candidate name was taken. The stored value is a new
                    // FamilyTag built from Name and ID, so whether a lookup matches depends on how
                    // FamilyTagComparer compares those fields.
                    HashSet<FamilyTag> temsTabSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                    foreach (TreeListViewItem item in tems_GQI)
                    {
                        // Rows with children are skipped. Only leaf rows are renamed, and their
                        // parent rows only supply the category and family text.
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        if (item.Tag is FamilyTag)
                        {
                            orginalNameDic[item.Tag as FamilyTag] = item.SubItems[0].Text;
                        }
                        string orginalName = item.SubItems[0].Text;
                        string strPostPrefix = "";
                        if (checkBoxCopyCategory.Checked == true)
                        {
                            // Expects the leaf to sit at least two levels deep, with its
                            // grandparent row holding the category text.
                            string strCategory = item.Parent.Parent.SubItems[0].Text;
                            strPostPrefix += strCategory + "-";
                        }
                        if (checkBoxCopyFamily.Checked == true)
                        {
                            string strFamily = item.Parent.SubItems[0].Text;
                            strPostPrefix += strFamily + "-";
                        }

                        // If the name is taken, the row is not touched yet and the name is
                        // reported. Otherwise the row's text is changed right away, before the
                        // next row is examined.
                        bool isRepeat = NavigationPage.Utility.IsNameExsit(strPostPrefix + orginalName, item, mainFrm_GQI.curTreeListView);
                        //名称已存在
                        if (isRepeat == true)
                        {
                            // Records the collision by tag so the rollback loop can find every row
                            // that carries the same tag.
                            FamilyTag refTag = item.Tag as FamilyTag;
                            temsTabSet.Add(new FamilyTag(refTag.Name, refTag.ID));
                            listrepeatName_GQI.Add(strPostPrefix + orginalName);
                        }
                        else
                        {
                            item.SubItems[0].Text = strPostPrefix + orginalName;
                        }
                    }
                    // Rollback pass. Every leaf whose tag is in temsTabSet gets back the text
                    // captured in orginalNameDic. This undoes the click for all rows sharing that
                    // tag, not only the one that collided.
                    foreach (TreeListViewItem item in tems_GQI)
                    {
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        FamilyTag itemTag = item.Tag as FamilyTag;
                        if (itemTag != null)
                        {
                            if (temsTabSet.Contains(new FamilyTag(itemTag.Name, itemTag.ID)))
                            {
                                if (orginalNameDic.ContainsKey(itemTag))
                                {
                                    item.SubItems[0].Text = orginalNameDic[itemTag];
                                }
                            }
                        }
                    }

                    // Builds one dialog that lists each rejected name in curly quotes, separated
                    // by line breaks, with no spaces added. Names A and B give "Family
                    // type“A”\n“B”has been used.".
                    if (listrepeatName_GQI.Count > 0)
                    {
                        string strMessage = "Family type";
                        for (int i = 0; i < listrepeatName_GQI.Count; ++i)
                        {
                            if (i == listrepeatName_GQI.Count - 1)
                            {
                                strMessage += "“" + listrepeatName_GQI[i] + "”";
                            }
                            else
                            {
                                strMessage += "“" + listrepeatName_GQI[i] + "”" + "\n";
                            }
                        }

                        strMessage += "has been used.";
                        TaskDialog.Show("Prompt", strMessage);
                    }
                    break;
                case "GCL":
                case "GGJ":
                case "GMP":
                // Non-GQI path. It builds prefixes the same way but has no rollback: only the
                // colliding rows stay unchanged, and the other rows keep their new names.
                default:
                    // 遍历选中树Tab树，获取要更改的节点集合
                    // 2019.12.24--增加判断，若未映射树节点不为零，提示只能在未映射设备进行构件批量重命名
                    if (mainFrm.pageIndex != 0)//不是未映射设备页
                    {
                        MessageBox.Show("只能在未映射页签进行构件转化!");
                        return;
                    }
                    TreeListViewItem[] tems = mainFrm.curTreeListView.CheckedItems;
                    List<string> listrepeatName = new List<string>();
                    foreach (TreeListViewItem item in tems)
                    {
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        string orginalName = item.SubItems[0].Text;
                        string strPostPrefix = "";
                        if (checkBoxCopyCategory.Checked == true)
                        {
                            // The same depth assumption holds here: the grandparent row supplies
                            // the category text and the parent row supplies the family text.
                            string strCategory = item.Parent.Parent.SubItems[0].Text;
                            strPostPrefix += strCategory + "-";
                        }
                        if (checkBoxCopyFamily.Checked == true)
                        {
                            string strFamily = item.Parent.SubItems[0].Text;
                            strPostPrefix += strFamily + "-";
                        }

                        bool isRepeat = NavigationPage.Utility.IsNameExsit(strPostPrefix + orginalName, item, mainFrm.curTreeListView);
                        //名称已存在
                        if (isRepeat == true)
                        {
                            listrepeatName.Add(strPostPrefix + orginalName);
                        }
                        else
                        {
                            item.SubItems[0].Text = strPostPrefix + orginalName;
                        }
                    }

                    // Uses the same layout as the GQI message, with Chinese text around the names.
                    if (listrepeatName.Count > 0)
                    {
                        string strMessage = "名称";
                        for (int i = 0; i < listrepeatName.Count; ++i)
                        {
                            if (i == listrepeatName.Count - 1)
                            {
                                strMessage += "“" + listrepeatName[i] + "”";
                            }
                            else
                            {
                                strMessage += "“" + listrepeatName[i] + "”" + "\n";
                            }
                        }
                        strMessage += "已被使用";
                        TaskDialog.Show("提示", strMessage);
                    }
                    break;
            }
            // 将名称的修改与revit同步
            SynchronizeToRevit();
        }
        /// <summary>
        /// Replaces every occurrence of the find text in each checked leaf name, using
        /// String.Replace, which is ordinal and case-sensitive. For GQI, only the part returned by
        /// GetOriginalName is searched, and GetPosfix of the current text is appended again. Other
        /// products search the whole display text.
        /// </summary>
        private void execute_Click(object sender, EventArgs e)
        {
            switch (RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (mainFrm_GQI.pageIndex != 0)//不是未映射设备页
                    {
                        MessageBox.Show("只能在未映射页签进行构件转化!");
                        return;
                    }
                    TreeListViewItem[] tems_GQI = mainFrm_GQI.curTreeListView.CheckedItems;
                    string strOld_GQI = this.oldNameText.Text;
                    string strNew_GQI = this.newNameText.Text;
                    // An empty find text returns silently, before any edit and without syncing.
                    // String.Replace would throw on an empty search string.
                    if (strOld_GQI.CompareTo("") == 0)
                    {
                        return;
                    }
                    // A replacement that is empty or all whitespace is refused with a message, and
                    // nothing is edited or synced.
                    bool emptyText_GQI = strNew_GQI.Trim().Length == 0;
                    if ((strNew_GQI.CompareTo("") == 0) | emptyText_GQI)
                    {
                        MessageBox.Show("The Family Type Name cannot be empty", "Prompt");
                        return;
                    }
                    List<string> listrepeatName_GQI = new List<string>();

                    // Snapshot and collision set serve the same rollback as in the copy handler.
                    Dictionary<FamilyTag, string> orginalNameDic = new Dictionary<FamilyTag, string>(FamilyTagComparer.Comparer);
                    HashSet<FamilyTag> temsTabSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                    foreach (TreeListViewItem item in tems_GQI)
                    {
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        if (item.Tag is FamilyTag)
                        {
                            orginalNameDic[item.Tag as FamilyTag] = item.SubItems[0].Text;
                        }
                        string strOrginalName = item.SubItems[0].Text;
                        // The replacement applies only to the part GetOriginalName returns. For
                        // example, if that part is "DN20" and GetPosfix gives "(x)", replacing
                        // "20" with "25" yields "DN25(x)".
                        strOrginalName = mainFrm_GQI.GetOriginalName(strOrginalName);
                        string orginalName = strOrginalName;
                        bool isRepeat = NavigationPage.Utility.IsNameExsit(orginalName.Replace(strOld_GQI, strNew_GQI) + mainFrm_GQI.GetPosfix(item.SubItems[0].Text), item, mainFrm_GQI.curTreeListView);
                        //名称已存在
                        if (isRepeat == true)
                        {
                            FamilyTag refTag = item.Tag as FamilyTag;
                            temsTabSet.Add(new FamilyTag(refTag.Name, refTag.ID));
                            // The reported name leaves out the GetPosfix part, even though the
                            // collision check included it.
                            listrepeatName_GQI.Add(orginalName.Replace(strOld_GQI, strNew_GQI));
                        }
                        else
                        {
                            item.SubItems[0].Text = strOrginalName.Replace(strOld_GQI, strNew_GQI) + mainFrm_GQI.GetPosfix(item.SubItems[0].Text);
                        }
                    }
                    // Restores every row whose tag collided to its text from before this click.
                    foreach (TreeListViewItem item in tems_GQI)
                    {
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        FamilyTag itemTag = item.Tag as FamilyTag;
                        if (itemTag != null)
                        {
                            if (temsTabSet.Contains(new FamilyTag(itemTag.Name, itemTag.ID)))
                            {
                                if (orginalNameDic.ContainsKey(itemTag))
                                {
                                    item.SubItems[0].Text = orginalNameDic[itemTag];
                                }
                            }
                        }
                    }

                    if (listrepeatName_GQI.Count > 0)
                    {
                        string strMessage = "Family type";
                        for (int i = 0; i < listrepeatName_GQI.Count; ++i)
                        {
                            if (i == listrepeatName_GQI.Count - 1)
                            {
                                strMessage += "“" + listrepeatName_GQI[i] + "”";
                            }
                            else
                            {
                                strMessage += "“" + listrepeatName_GQI[i] + "”" + "\n";
                            }
                        }

                        strMessage += "has been used.";
                        TaskDialog.Show("Prompt", strMessage);
                    }
                    break;
                case "GCL":
                case "GGJ":
                case "GMP":
                default:
                    // 遍历选中树Tab树，获取要更改的节点集合
                    // 2019.12.24--增加判断，若未映射树节点不为零，提示只能在未映射设备进行构件批量重命名

                    if (mainFrm.pageIndex != 0)//不是未映射设备页
                    {
                        MessageBox.Show("只能在未映射页签进行构件转化!");
                        return;
                    }
                    TreeListViewItem[] tems = mainFrm.curTreeListView.CheckedItems;
                    string strOld = this.oldNameText.Text;
                    string strNew = this.newNameText.Text;
                    // Same silent return on an empty find text. This branch has no check on the
                    // replacement, so an empty one removes each match.
                    if (strOld.CompareTo("") == 0)
                    {
                        return;
                    }
                    List<string> listrepeatName = new List<string>();
                    foreach (TreeListViewItem item in tems)
                    {
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        string orginalName = item.SubItems[0].Text;
                        // The whole display text is searched, so a match anywhere in it is
                        // replaced, and the same replaced string is both checked and written.
                        bool isRepeat = NavigationPage.Utility.IsNameExsit(orginalName.Replace(strOld, strNew), item, mainFrm.curTreeListView);
                        //名称已存在
                        if (isRepeat == true)
                        {
                            listrepeatName.Add(orginalName.Replace(strOld, strNew));
                        }
                        else
                        {
                            item.SubItems[0].Text = orginalName.Replace(strOld, strNew);
                        }
                    }

                    if (listrepeatName.Count > 0)
                    {
                        string strMessage = "名称";
                        for (int i = 0; i < listrepeatName.Count; ++i)
                        {
                            if (i == listrepeatName.Count - 1)
                            {
                                strMessage += "“" + listrepeatName[i] + "”";
                            }
                            else
                            {
                                strMessage += "“" + listrepeatName[i] + "”" + "\n";
                            }
                        }
                        strMessage += "已被使用";
                        TaskDialog.Show("提示", strMessage);
                    }
                    break;
            }


            // 将名称的修改与revit同步
            SynchronizeToRevit();
        }

        /// <summary>
        /// Runs a prefix pass and then a suffix pass, and each pass is skipped when its text box is
        /// empty. The suffix pass reads the text the prefix pass has just written. Non-GQI example:
        /// "T1" with prefix "A-" and suffix "-B" gives "A-T1-B".
        /// </summary>
        private void executePrefix_Click_1(object sender, EventArgs e)
        {
            switch (RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (mainFrm_GQI.pageIndex != 0)//不是未映射设备页
                    {
                        MessageBox.Show("只能在未映射页签进行构件转化!");
                        return;
                    }

                    TreeListViewItem[] tems_GQI = mainFrm_GQI.curTreeListView.CheckedItems;
                    List<string> listrepeatName_GQI = new List<string>();

                    string prefix = this.prefixText.Text;
                    Dictionary<FamilyTag, string> orginalNameDic = new Dictionary<FamilyTag, string>(FamilyTagComparer.Comparer);
                    HashSet<FamilyTag> temsTabSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                    // The GQI prefix goes in front of the full display text, including any part
                    // GetPosfix would return.
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        foreach (TreeListViewItem item in tems_GQI)
                        {
                            if (item.Items.Count > 0)
                            {
                                continue;
                            }
                            if (item.Tag is FamilyTag)
                            {
                                orginalNameDic[item.Tag as FamilyTag] = item.SubItems[0].Text;
                            }
                            string orginalName = item.SubItems[0].Text;
                            bool isRepeat = NavigationPage.Utility.IsNameExsit(prefix + orginalName, item, mainFrm_GQI.curTreeListView);
                            //名称已存在
                            if (isRepeat == true)
                            {
                                FamilyTag refTag = item.Tag as FamilyTag;
                                temsTabSet.Add(new FamilyTag(refTag.Name, refTag.ID));
                                listrepeatName_GQI.Add(prefix + orginalName);
                            }
                            else
                            {
                                item.SubItems[0].Text = prefix + orginalName;
                            }
                        }
                    }

                    // The GQI suffix is inserted between GetOriginalName and GetPosfix of the
                    // current text, not at the very end. If the prefix pass left a row unchanged,
                    // this pass still works from that row's current text.
                    string posfix = this.posFixText.Text;
                    if (!string.IsNullOrEmpty(posfix))
                    {
                        foreach (TreeListViewItem item in tems_GQI)
                        {
                            if (item.Items.Count > 0)
                            {
                                continue;
                            }

                            string strOrigianlName = mainFrm_GQI.GetOriginalName(item.SubItems[0].Text);
                            bool isRepeat = NavigationPage.Utility.IsNameExsit(strOrigianlName + posfix + mainFrm_GQI.GetPosfix(item.SubItems[0].Text), item, mainFrm_GQI.curTreeListView);
                            //名称已存在
                            if (isRepeat == true)
                            {
                                FamilyTag refTag = item.Tag as FamilyTag;
                                temsTabSet.Add(new FamilyTag(refTag.Name, refTag.ID));
                                listrepeatName_GQI.Add(strOrigianlName + posfix);
                            }
                            else
                            {
                                item.SubItems[0].Text = strOrigianlName + posfix + mainFrm_GQI.GetPosfix(item.SubItems[0].Text);
                            }
                        }
                    }
                    // orginalNameDic holds text from before the prefix pass. So a row whose suffix
                    // collides also loses a prefix that succeeded, and a prefix collision also
                    // undoes the suffix.
                    foreach (TreeListViewItem item in tems_GQI)
                    {
                        if (item.Items.Count > 0)
                        {
                            continue;
                        }
                        FamilyTag itemTag = item.Tag as FamilyTag;
                        if (itemTag != null)
                        {
                            if (temsTabSet.Contains(new FamilyTag(itemTag.Name, itemTag.ID)))
                            {
                                if (orginalNameDic.ContainsKey(itemTag))
                                {
                                    item.SubItems[0].Text = orginalNameDic[itemTag];
                                }
                            }
                        }
                    }

                    if (listrepeatName_GQI.Count > 0)
                    {
                        string strMessage = "Family type";
                        for (int i = 0; i < listrepeatName_GQI.Count; ++i)
                        {
                            if (i == listrepeatName_GQI.Count - 1)
                            {
                                strMessage += "“" + listrepeatName_GQI[i] + "”";
                            }
                            else
                            {
                                strMessage += "“" + listrepeatName_GQI[i] + "”" + "\n";
                            }
                        }

                        strMessage += "has been used.";
                        TaskDialog.Show("Prompt", strMessage);
                    }
                    break;
                case "GCL":
                case "GGJ":
                case "GMP":
                default:
                    // 遍历选中树Tab树，获取要更改的节点集合
                    // 2019.12.24--增加判断，若未映射树节点不为零，提示只能在未映射设备进行构件批量重命名

                    if (mainFrm.pageIndex != 0)//不是未映射设备页
                    {
                        MessageBox.Show("只能在未映射页签进行构件转化!");
                        return;
                    }
                    TreeListViewItem[] tems = mainFrm.curTreeListView.CheckedItems;
                    List<string> listrepeatName = new List<string>();
                    string strPrefix = prefixText.Text;
                    // Non-GQI prefix pass. It works like the GQI one but records no snapshot for
                    // rollback.
                    if (!string.IsNullOrEmpty(strPrefix))
                    {

                        foreach (TreeListViewItem item in tems)
                        {
                            if (item.Items.Count > 0)
                            {
                                continue;
                            }
                            string orginalName = item.SubItems[0].Text;
                            bool isRepeat = NavigationPage.Utility.IsNameExsit(strPrefix + orginalName, item, mainFrm.curTreeListView);
                            //名称已存在
                            if (isRepeat == true)
                            {
                                listrepeatName.Add(strPrefix + orginalName);
                            }
                            else
                            {
                                item.SubItems[0].Text = strPrefix + orginalName;
                            }
                        }
                    }

                    // Non-GQI suffix pass. The suffix is appended at the very end of the text, and
                    // a row keeps a successful prefix even if its suffix collides.
                    string strpostfix = posFixText.Text;
                    if (!string.IsNullOrEmpty(strpostfix))
                    {
                        foreach (TreeListViewItem item in tems)
                        {
                            if (item.Items.Count > 0)
                            {
                                continue;
                            }
                            string orginalName = item.SubItems[0].Text;
                            bool isRepeat = NavigationPage.Utility.IsNameExsit(orginalName + strpostfix, item, mainFrm.curTreeListView);
                            //名称已存在
                            if (isRepeat == true)
                            {
                                listrepeatName.Add(orginalName + strpostfix);
                            }
                            else
                            {
                                item.SubItems[0].Text = orginalName + strpostfix;
                            }
                        }
                    }


                    // When both passes collide for a row, both candidate names appear in the list.
                    if (listrepeatName.Count > 0)
                    {
                        string strMessage = "名称";
                        for (int i = 0; i < listrepeatName.Count; ++i)
                        {
                            if (i == listrepeatName.Count - 1)
                            {
                                strMessage += "“" + listrepeatName[i] + "”";
                            }
                            else
                            {
                                strMessage += "“" + listrepeatName[i] + "”" + "\n";
                            }
                        }
                        strMessage += "已被使用";
                        TaskDialog.Show("提示", strMessage);
                    }
                    break;
            }
            // 将名称的修改与revit同步
            SynchronizeToRevit();
        }

        /// <summary>
        /// Sends a tracking record for the current document with a fixed action code. It then
        /// clears the singleton and the host's BMForm so that neither GetInstance nor the host
        /// keeps using a closed form.
        /// </summary>
        private void BatchModifyFamilyForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            string action = "20408";
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, action, "", "");

            // The clearing happens whether the form was closed by the Close button or by the
            // window frame.
            Frm = null;
            if (mainFrm != null)
            {
                mainFrm.BMForm = null;
            }
            else if (mainFrm_GQI != null)
            {
                mainFrm_GQI.BMForm = null;
            }
        }

        /// <summary>
        /// Repeats the clearing done in FormClosing. Assigning null a second time changes nothing
        /// further.
        /// </summary>
        private void BatchModifyFamilyForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Frm = null;
            if (mainFrm != null)
            {
                mainFrm.BMForm = null;
            }
            else if (mainFrm_GQI != null)
            {
                mainFrm_GQI.BMForm = null;
            }
        }

        /// <summary>
        /// Writes renamed leaf names back to Revit element types, then passes the new names on to
        /// related curves. Only GQI on page 0 does anything here, and every other product falls
        /// through to a no-op. All renames share one transaction, committed once after the loop.
        /// </summary>
        private void SynchronizeToRevit()
        {
            switch (RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (mainFrm_GQI.pageIndex == 0)
                    {
                        HashSet<FamilyTag> renamedFamilyTags = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                        TreeListViewItem[] itemsGQI = mainFrm_GQI.curTreeListView.CheckedItems;
                        // Revit allows element type changes only inside an open transaction. The
                        // transaction is committed even if every row was skipped.
                        Transaction transGQI = new Transaction(RevitModel.Current().CurDocument, "Change elementType name");
                        transGQI.Start();

                        foreach (TreeListViewItem item in itemsGQI)
                        {
                            // An exception on one row skips only that row, and the shared
                            // transaction still commits the others.
                            try
                            {
                                FamilyTag curFamilyTag = null;
                                RevitData curRevitData = null;
                                if (!NavigationPage.Utility.GetTreeItemData(item, ref curFamilyTag, ref curRevitData) || curFamilyTag == null || curRevitData == null)
                                {
                                    continue;
                                }
                                // Only rows whose RevitData.UniqueID is -1 are written to Revit.
                                if (!(curRevitData.UniqueID == -1))
                                {
                                    continue;
                                }
                                // The tag's ID is used as a Revit element id. Rows with an invalid
                                // id, a missing element, or an element that is not an ElementType
                                // are skipped.
                                ElementId id = new ElementId(curFamilyTag.ID);
                                if (id == ElementId.InvalidElementId)
                                    continue;
                                Element element = RevitModel.Current().CurDocument.GetElement(id);
                                if (element == null || !(element is ElementType))
                                    continue;
                                ElementType elementType = element as ElementType;
                                // The new type name is the part of the display text returned by
                                // GetOriginalName. It is skipped when it matches the tag's stored
                                // Name or is empty. Otherwise the ElementType is renamed and its
                                // tag recorded.
                                string eleTypeNameOld = mainFrm_GQI.GetOriginalName(item.SubItems[0].Text);
                                bool needAdd = true;
                                if (eleTypeNameOld.CompareTo(curFamilyTag.Name) == 0)
                                {
                                    needAdd = false;
                                    continue;
                                }
                                else if (string.IsNullOrEmpty(eleTypeNameOld))
                                {
                                    needAdd = false;
                                    continue;
                                }
                                else
                                {
                                    elementType.Name = eleTypeNameOld;
                                }
                                if (needAdd)
                                {
                                    // Only tags whose element was actually assigned a new name
                                    // reach renamedFamilyTags, and the curve pass filters on this
                                    // set.
                                    renamedFamilyTags.Add(item.Tag as FamilyTag);
                                }
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        transGQI.Commit();
                        // 将所有修改过名称的FamilyTag关联的Curves的name改变
                        Dictionary<FamilyTag, FamilyTag> changeNameCurvesFamilyTagsGQI = new Dictionary<FamilyTag, FamilyTag>(FamilyTagComparer.Comparer);
                        foreach (TreeListViewItem treeItem in mainFrm_GQI.curTreeListView.CheckedItems)
                        {
                            FamilyTag familyTag = null;
                            RevitData revitData = null;
                            // Applies the same filter as the rename loop: rows without tree data
                            // or with a UniqueID other than -1 are ignored.
                            if (!NavigationPage.Utility.GetTreeItemData(treeItem, ref familyTag, ref revitData) || familyTag == null || revitData == null)
                            {
                                continue;
                            }
                            if (!(revitData.UniqueID == -1))
                            {
                                continue;
                            }
                            if (!renamedFamilyTags.Contains(familyTag))
                            {
                                continue;
                            }
                            // Builds a tag with the new name but the old ID and SystemTypeName.
                            // Related curves are collected only when the row's SymbolTable holds a
                            // key equal to it.
                            FamilyTag anotherTag = new FamilyTag(mainFrm_GQI.GetOriginalName(treeItem.SubItems[0].Text), familyTag.ID, familyTag.SystemTypeName);
                            if (!revitData.SymbolTable.ContainsKey(anotherTag))
                            {
                                continue;
                            }
                            mainFrm_GQI.SetRelatedMepCurves(mainFrm_GQI.curTreeListView, anotherTag, ref changeNameCurvesFamilyTagsGQI);
                        }
                        // 修改Curves的名称
                        if (changeNameCurvesFamilyTagsGQI.Count > 0)
                        {
                            mainFrm_GQI.ChangedDeviceName(mainFrm_GQI.curTreeListView, changeNameCurvesFamilyTagsGQI);
                        }
                    }
                    break;

                case "GCL":
                case "GGJ":
                case "GMP":
                default:
                    break;
            }

        }

        /// <summary>
        /// Disposes the designer container when disposing is true and it exists, then lets the base
        /// form release its own resources.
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
        /// Designer layout. Three 250-pixel group boxes sit side by side (copy names, replace text,
        /// add prefix/suffix), each with its own Apply button wired to its handler, and a Close
        /// button sits below. The form has a fixed border, no minimize or maximize box, and does
        /// not appear in the taskbar. Both close events are hooked here.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnCopyRun = new System.Windows.Forms.Button();
            this.checkBoxCopyCategory = new System.Windows.Forms.CheckBox();
            this.checkBoxCopyFamily = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.oldNameText = new System.Windows.Forms.TextBox();
            this.newNameText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.execute = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.posFixText = new System.Windows.Forms.TextBox();
            this.executePrefix = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.prefixText = new System.Windows.Forms.TextBox();
            this.m_btnFinish = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCopyRun);
            this.groupBox1.Controls.Add(this.checkBoxCopyCategory);
            this.groupBox1.Controls.Add(this.checkBoxCopyFamily);
            this.groupBox1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBox1.Location = new System.Drawing.Point(8, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(250, 103);
            this.groupBox1.TabIndex = 22;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Copy name to family type";
            // 
            // btnCopyRun
            // 
            this.btnCopyRun.Location = new System.Drawing.Point(197, 74);
            this.btnCopyRun.Name = "btnCopyRun";
            this.btnCopyRun.Size = new System.Drawing.Size(49, 23);
            this.btnCopyRun.TabIndex = 1;
            this.btnCopyRun.Text = "Apply";
            this.btnCopyRun.UseVisualStyleBackColor = true;
            this.btnCopyRun.Click += new System.EventHandler(this.btnCopyRun_Click);
            // 
            // checkBoxCopyCategory
            // 
            this.checkBoxCopyCategory.AutoSize = true;
            this.checkBoxCopyCategory.Location = new System.Drawing.Point(8, 53);
            this.checkBoxCopyCategory.Name = "checkBoxCopyCategory";
            this.checkBoxCopyCategory.Size = new System.Drawing.Size(111, 21);
            this.checkBoxCopyCategory.TabIndex = 0;
            this.checkBoxCopyCategory.Text = "Copy category name";
            this.checkBoxCopyCategory.UseVisualStyleBackColor = true;
            // 
            // checkBoxCopyFamily
            // 
            this.checkBoxCopyFamily.AutoSize = true;
            this.checkBoxCopyFamily.Location = new System.Drawing.Point(8, 31);
            this.checkBoxCopyFamily.Name = "checkBoxCopyFamily";
            this.checkBoxCopyFamily.Size = new System.Drawing.Size(87, 21);
            this.checkBoxCopyFamily.TabIndex = 0;
            this.checkBoxCopyFamily.Text = "Copy family name";
            this.checkBoxCopyFamily.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.oldNameText);
            this.groupBox2.Controls.Add(this.newNameText);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.execute);
            this.groupBox2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBox2.Location = new System.Drawing.Point(264, 5);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(250, 103);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Replace family type name";
            // 
            // oldNameText
            // 
            this.oldNameText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.oldNameText.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.oldNameText.Location = new System.Drawing.Point(6, 37);
            this.oldNameText.Name = "oldNameText";
            this.oldNameText.Size = new System.Drawing.Size(90, 23);
            this.oldNameText.TabIndex = 12;
            // 
            // newNameText
            // 
            this.newNameText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.newNameText.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.newNameText.Location = new System.Drawing.Point(154, 37);
            this.newNameText.Name = "newNameText";
            this.newNameText.Size = new System.Drawing.Size(90, 23);
            this.newNameText.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label1.Location = new System.Drawing.Point(107, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 17);
            this.label1.TabIndex = 13;
            this.label1.Text = "Repl.";
            // 
            // execute
            // 
            this.execute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.execute.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.execute.Location = new System.Drawing.Point(197, 74);
            this.execute.Name = "execute";
            this.execute.Size = new System.Drawing.Size(49, 23);
            this.execute.TabIndex = 15;
            this.execute.Text = "Apply";
            this.execute.UseVisualStyleBackColor = true;
            this.execute.Click += new System.EventHandler(this.execute_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.posFixText);
            this.groupBox3.Controls.Add(this.executePrefix);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.prefixText);
            this.groupBox3.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBox3.Location = new System.Drawing.Point(520, 5);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(250, 103);
            this.groupBox3.TabIndex = 24;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Add prefix/suffix to family type name";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label3.Location = new System.Drawing.Point(6, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 17);
            this.label3.TabIndex = 19;
            this.label3.Text = "Add Suffix";
            // 
            // posFixText
            // 
            this.posFixText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.posFixText.Location = new System.Drawing.Point(73, 57);
            this.posFixText.Name = "posFixText";
            this.posFixText.Size = new System.Drawing.Size(100, 23);
            this.posFixText.TabIndex = 20;
            // 
            // executePrefix
            // 
            this.executePrefix.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.executePrefix.Location = new System.Drawing.Point(195, 74);
            this.executePrefix.Name = "executePrefix";
            this.executePrefix.Size = new System.Drawing.Size(49, 23);
            this.executePrefix.TabIndex = 18;
            this.executePrefix.Text = "Apply";
            this.executePrefix.UseVisualStyleBackColor = true;
            this.executePrefix.Click += new System.EventHandler(this.executePrefix_Click_1);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label2.Location = new System.Drawing.Point(5, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 17);
            this.label2.TabIndex = 16;
            this.label2.Text = "Add Prefix";
            // 
            // prefixText
            // 
            this.prefixText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.prefixText.Location = new System.Drawing.Point(73, 29);
            this.prefixText.Name = "prefixText";
            this.prefixText.Size = new System.Drawing.Size(100, 23);
            this.prefixText.TabIndex = 17;
            // 
            // m_btnFinish
            // 
            this.m_btnFinish.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.m_btnFinish.Location = new System.Drawing.Point(685, 116);
            this.m_btnFinish.Name = "m_btnFinish";
            this.m_btnFinish.Size = new System.Drawing.Size(85, 23);
            this.m_btnFinish.TabIndex = 25;
            this.m_btnFinish.Text = "Close";
            this.m_btnFinish.UseVisualStyleBackColor = true;
            this.m_btnFinish.Click += new System.EventHandler(this.m_btnFinish_Click);
            // 
            // BatchModifyFamilyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 143);
            this.Controls.Add(this.m_btnFinish);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchModifyFamilyForm";
            this.ShowInTaskbar = false;
            this.Text = "Batch Rename Family Type";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BatchModifyFamilyForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BatchModifyFamilyForm_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
