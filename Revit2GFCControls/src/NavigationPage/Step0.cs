/*
 * Backs a wizard page where the user enters project characteristics (name, structure type,
 * fortification intensity, eaves height, seismic grade, ground elevation) and picks which linked
 * Revit models to export from a checkable tree. On Load, the combo boxes are filled from the three
 * static dictionaries. The settings saved in the document are then copied into
 * RevitModel.Current().ProjectInfoSettingTable, and the controls are restored from that table or,
 * when it is empty, filled with ProjectSetting defaults. InfoValidation checks the text fields;
 * ProjectInfoSetting turns the controls back into a fresh string table, joining the checked link
 * IDs with commas. IsSelectionChanged compares those IDs with the stored ones and saves a rebuilt
 * table when they differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Revit2GFCModel;

namespace Revit2GFCControls.NavigationPage
{
    public partial class Step0 : UserControl
    {
        /// <summary>
        /// The int keys, not the display text, are what gets stored under "StructureType"; the
        /// combo items are the KeyValuePair entries themselves, shown through DisplayMember
        /// "Value".
        /// </summary>
        public static Dictionary<int, string> StructureTypeDict = new Dictionary<int, string>()
        {
            {0, "框架结构" },
            {1, "框架-剪力墙结构" },
            {2, "剪力墙结构" },
            {3, "框支-剪力墙结构"  },
            {4, "框架-核心筒结构" },
            {5, "筒中筒结构" },
            {6, "单层厂房" },
            {7, "砖混结构" },
            {8, "其他" },
        };

        /// <summary>
        /// Keys 0 to 3 are stored under "ProtectedIntensity", and the values are the displayed
        /// intensity text.
        /// </summary>
        public static Dictionary<int, string> ProtectedIntensityDict = new Dictionary<int, string>()
        {
            {0, "6" },
            {1, "7" },
            {2, "8" },
            {3, "9" },
        };

        /// <summary>
        /// Keys 0 to 4 are stored under "AseismicGrade".
        /// </summary>
        public static Dictionary<int, string> AseismicGradeDict = new Dictionary<int, string>()
        {
            {0, "非抗震" },
            {1, "一级抗震" },
            {2, "二级抗震" },
            {3, "三级抗震" },
            {4, "四级抗震" }
        };

        string m_stepName = "工程概况";

        public Step0()
        {
            InitializeComponent();
            // The page is only populated when Load fires, not in the constructor, so the tree and
            // combos stay empty until the control is first shown.
            this.Load += Step0_Load;
            // Fires after a tree node's check state changes; only clicks on the node the tree
            // reports as CurClickNode are tracked.
            m_linkRevittree.AfterCheckEx += LinkRevitTree_AfterClickEvent;
        }
        public void Step0_Load(object sender, EventArgs e)
        {
            // Combos and the root node must exist before either ReadProjectInfo or InitProjectInfo
            // runs, since both select combo indexes and add link nodes under root.
            TreeNode root = InitData();

            //先从model中查看是否存在
            var curdict = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetProjectSetInfo();
            // A table found in document storage replaces the in-memory one; otherwise the
            // in-memory table is emptied so stale values from another document are not restored.
            if (curdict != null)
            {
                RevitModel.Current().ProjectInfoSettingTable = curdict;
            }
            else
            {
                RevitModel.Current().ProjectInfoSettingTable.Clear();
            }
            var dict = RevitModel.Current().ProjectInfoSettingTable;
            // A non-empty table means saved values exist, so fields and link checks are restored;
            // otherwise defaults are used and every linked model starts checked.
            if (dict != null && dict.Count != 0)
            {
                ReadProjectInfo(dict, root);
            }
            else
            {
                InitProjectInfo(root);
            }
            // Runs after link nodes are added so the root shows all its children.
            m_linkRevittree.ExpandAll();
        }

        private TreeNode InitData()
        {
            TreeNode root = null;
            // RevitDataCollection holding one entry means only the active document is present, so
            // there are no links to choose.
            if (RevitModel.Current().RevitDataCollection.Count == 1) //没有链接模型默认当前模型导出
            {
                root = m_linkRevittree.AddNodeEx("导出链接模型", false, null);
                m_linkRevittree.Enabled = false;//当map中只有一个元素即当前activiedocument时，设置navigationTree的choose属性为false,即用户不能更改
            }
            else
            {
                root = m_linkRevittree.AddNodeEx("导出链接模型", true, null);
            }
            // Only the root is added here; link children are added later by ReadLinkInfo or
            // InitProjectInfo.
            m_linkRevittree.SelectedNode = root;

            //结构类型信息下拉列表框初始化
            foreach (KeyValuePair<int, string> temp in StructureTypeDict)
            {
                // Items are added in dictionary insertion order, keys 0,1,2,…, so each item's
                // index equals its key; InitProjectInfo depends on this.
                cbxStructureType.Items.Add(temp);
            }
            //设防抗震等级下拉列表框初始化
            foreach (KeyValuePair<int, string> temp in AseismicGradeDict)
            {
                cbxAseismicGrade.Items.Add(temp);
            }
            //设防烈度下拉列表框初始化
            foreach (KeyValuePair<int, string> temp in ProtectedIntensityDict)
            {
                cbxProtectedIntensity.Items.Add(temp);
            }
            return root;
        }
        void LinkRevitTree_AfterClickEvent(TreeNode node)
        {
            // Tracking is sent only for a node the user actually clicked, not for nodes whose
            // state changed as a side effect.
            if (node == m_linkRevittree.CurClickNode)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20207", string.Empty, string.Empty);
            }
        }

        private void ReadProjectInfo(IDictionary<string, string> dict, TreeNode root)
        {
            // Every key read here must exist in the table, which ProjectInfoSetting guarantees by
            // always writing all seven keys.
            this.txtProjectName.Text = dict["ProjectName"];
            this.txtEavesHeight.Text = dict["EavesHeight"];
            this.txtGroundElev.Text = dict["GroundElev"];
            for (int i = 0; i < cbxStructureType.Items.Count; i++)
            {
                // Finds the item whose key matches the stored number; if none matches, the
                // selection is left unchanged.
                if (((KeyValuePair<int, string>)cbxStructureType.Items[i]).Key == Convert.ToInt32(dict["StructureType"]))
                {
                    cbxStructureType.SelectedIndex = i;
                    break;
                }
            }
            for (int i = 0; i < cbxAseismicGrade.Items.Count; i++)
            {
                if (((KeyValuePair<int, string>)cbxAseismicGrade.Items[i]).Key == Convert.ToInt32(dict["AseismicGrade"]))
                {
                    cbxAseismicGrade.SelectedIndex = i;
                    break;
                }
            }
            for (int i = 0; i < cbxProtectedIntensity.Items.Count; i++)
            {
                if (((KeyValuePair<int, string>)cbxProtectedIntensity.Items[i]).Key == Convert.ToInt32(dict["ProtectedIntensity"]))
                {
                    cbxProtectedIntensity.SelectedIndex = i;
                    break;
                }
            }
            // Link nodes are built last, after the field values are restored.
            ReadLinkInfo(dict, root);
        }
        private void ReadLinkInfo(IDictionary<string, string> dict, TreeNode root)
        {
            try
            {
                List<int> linkIds = new List<int>();
                // The stored value is a comma-joined list such as "12,34"; an empty string means
                // no link was checked.
                string str = dict["LinkIds"];
                if (!string.IsNullOrEmpty(str))
                {
                    string[] strarry = str.Split(',');
                    foreach (var s in strarry)
                    {
                        // Each entry is parsed with int.Parse, so a non-numeric entry jumps to the
                        // catch below and the remaining links are not added.
                        linkIds.Add(int.Parse(s));
                    }
                }
                foreach (var data in RevitModel.Current().RevitDataCollection)
                {
                    if (data.Document.IsLinked)
                    {
                        TreeNode node = null;
                        // A linked model is checked only if its UniqueID was saved; links added to
                        // the project since then start unchecked.
                        if (linkIds.Contains(data.UniqueID))
                        {
                            node = m_linkRevittree.AddNodeEx(Utility.GetProjectName(data.Document), true, root);
                        }
                        else
                        {
                            node = m_linkRevittree.AddNodeEx(Utility.GetProjectName(data.Document), false, root);
                        }
                        // The Tag holds the UniqueID that GetLinkIds reads back, cast to int.
                        node.Tag = data.UniqueID;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void InitProjectInfo(TreeNode root)
        {
            // Setting SelectedIndex from the ProjectSetting value works because index equals key
            // in each combo, e.g. StructureType 2 selects the item with key 2.
            this.cbxStructureType.SelectedIndex = ProjectSetting.StructureType;
            this.cbxAseismicGrade.SelectedIndex = ProjectSetting.AseismicGrade;
            this.cbxProtectedIntensity.SelectedIndex = ProjectSetting.ProtectedIntensity;
            // An unsaved document has an empty PathName, which gives an empty name and falls back
            // to the default text below.
            this.txtProjectName.Text = Path.GetFileNameWithoutExtension(RevitModel.Current().CurDocument.PathName);
            if (string.IsNullOrEmpty(this.txtProjectName.Text))
            {
                this.txtProjectName.Text = "工程1";
            }
            this.txtEavesHeight.Text = ProjectSetting.EavesHeight.ToString();
            this.txtGroundElev.Text = ProjectSetting.GroundElev.ToString();
            foreach (var data in RevitModel.Current().RevitDataCollection)
            {
                if (data.Document.IsLinked)
                {
                    // With no saved table, every linked model starts checked.
                    TreeNode node = m_linkRevittree.AddNodeEx(Utility.GetProjectName(data.Document), true, root);
                    node.Tag = data.UniqueID;
                }
            }
        }

        public void DoShow()
        {
            this.Visible = true;
        }
        public void DoHidden()
        {
            this.Visible = false;
        }
        /// <summary>
        /// Shows a message and returns false on the first failing check. An empty project name or
        /// eaves height is rejected, while an empty ground elevation is filled with "0" and
        /// accepted.
        /// </summary>
        public bool InfoValidation()
        {
            if (string.IsNullOrEmpty(this.txtProjectName.Text.Trim()))
            {
                MessageBox.Show("项目名称不能为空", "提示");
                return false;
            }
            else if (string.IsNullOrEmpty(this.txtEavesHeight.Text.Trim()))
            {
                MessageBox.Show("檐高不能为空", "提示");
                return false;
            }
            else
            {
                if (string.IsNullOrEmpty(this.txtGroundElev.Text))
                {
                    this.txtGroundElev.Text = "0";
                }

                double eaveHeight = 0;
                // Eaves height must fall in (0, 1000]: for example, 0 and 1000.5 are rejected and
                // 1000 is accepted; text that does not parse gets the same message.
                bool isEvaeHeigetCanConvert = double.TryParse(this.txtEavesHeight.Text, out eaveHeight);
                if (isEvaeHeigetCanConvert)
                {
                    if (eaveHeight > 1000.0 || eaveHeight <= 0.0)
                    {
                        MessageBox.Show("檐高输入非法，请输入(0，1000]之间的实数，请重新输入", "提示");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show("檐高输入非法，请输入(0，1000]之间的实数，请重新输入", "提示");
                    return false;
                }
                double temp = 0;
                bool isGroundElevCanConvert = double.TryParse(this.txtGroundElev.Text, out temp);
                // Ground elevation must fall in [-100, 100] inclusive, for example -100 passes and
                // 100.01 fails.
                if (!isGroundElevCanConvert || temp > 100.0 || temp < -100.0)
                {
                    MessageBox.Show("室内外地坪标高输入非法，请输入[-100，100]之间的实数，请重新输入", "提示");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Only the link selection is compared here; edits to the name, combos or heights alone do
        /// not trigger the rebuild and save.
        /// </summary>
        public void IsSelectionChanged()
        {
            // Unlike Step0_Load, a missing stored table leaves the in-memory table as it is.
            var curdict = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetProjectSetInfo();
            if (curdict != null)
            {
                RevitModel.Current().ProjectInfoSettingTable = curdict;
            }
            var cur_dict = RevitModel.Current().ProjectInfoSettingTable;
            List<int> curlinkIds = GetLinkIds();
            string curLinkIdStr = "";
            foreach (var curlinkid in curlinkIds)
            {
                curLinkIdStr += curlinkid + ",";
            }
            curLinkIdStr = curLinkIdStr.TrimEnd(',');
            string pjLinkIdStr = "";
            if (cur_dict != null && cur_dict.ContainsKey("LinkIds"))
            {
                pjLinkIdStr = cur_dict["LinkIds"];
            }
            // An ordinal string comparison, so the same IDs in a different order, such as "3,5"
            // against "5,3", count as a change; the order comes from the tree's node order.
            if (curLinkIdStr.CompareTo(pjLinkIdStr) != 0)
            {
                ProjectSetting.IsChanged = true;
                // Rebuilds the table from the current controls before it is written to document
                // storage.
                ProjectInfoSetting();
                //保存RevitSetting到项目中
                StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetProjectSetInfo(RevitModel.Current().ProjectInfoSettingTable);
            }
        }

        public void ProjectInfoSetting()
        {
            List<int> curlinkIds = GetLinkIds();
            string curLinkIdStr = "";
            foreach (var curlinkid in curlinkIds)
            {
                curLinkIdStr += curlinkid + ",";
            }
            curLinkIdStr = curLinkIdStr.TrimEnd(',');

            //工程信息
            var pjInfo = new Dictionary<string, string>();
            pjInfo.Add("ProjectName", this.txtProjectName.Text);
            pjInfo.Add("StructureType", ((KeyValuePair<int, string>)cbxStructureType.SelectedItem).Key.ToString());
            pjInfo.Add("AseismicGrade", ((KeyValuePair<int, string>)cbxAseismicGrade.SelectedItem).Key.ToString());
            // Rounded to three decimals before storing, for example 12.34567 is stored as 12.346.
            pjInfo.Add("EavesHeight", Math.Round(Convert.ToDouble(this.txtEavesHeight.Text), 3).ToString());
            pjInfo.Add("ProtectedIntensity", ((KeyValuePair<int, string>)cbxProtectedIntensity.SelectedItem).Key.ToString());
            pjInfo.Add("GroundElev", Math.Round(Convert.ToDouble(this.txtGroundElev.Text), 3).ToString());
            // An empty string when no link is checked, which ReadLinkInfo reads as no checked
            // links.
            pjInfo.Add("LinkIds", curLinkIdStr);
            RevitModel.Current().ProjectInfoSettingTable = pjInfo;
        }
        private List<int> GetLinkIds()
        {
            List<int> linkIds = new List<int>();
            // Only second-level nodes, the children of each top-level node, are inspected; the
            // root itself is never added.
            foreach (TreeNode n in m_linkRevittree.Nodes)
            {
                foreach (TreeNode node in n.Nodes)
                {
                    // Nodes without a Tag are skipped, and only fully Checked nodes count.
                    if (node.Tag != null && TreeViewEx.GetNodeState(node) == CheckState.Checked)
                    {
                        linkIds.Add((int)node.Tag);
                    }
                }
            }
            return linkIds;
        }
        /// <summary>
        /// 檐高非法字符输入设置
        /// </summary>
        private void txtEavesHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets only digits, character code 8 (backspace) and '.' through. Repeated dots are
            // not blocked here, so InfoValidation still has to parse the value.
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)8 || e.KeyChar == '.')) e.Handled = true;
        }

        /// <summary>
        /// 室内外地坪标高非法字符输入设置
        /// </summary>
        private void txtGroundElev_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same filter as the eaves height, plus '-' to allow negative elevations; '-' is
            // accepted anywhere, so malformed text is left for InfoValidation to reject.
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)8 || e.KeyChar == '-' || e.KeyChar == '.')) e.Handled = true;
        }
    }
}
