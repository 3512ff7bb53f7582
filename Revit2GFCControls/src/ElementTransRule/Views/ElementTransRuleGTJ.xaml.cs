/*
 * A window for editing keyword conversion rules and two range values: the wall range and the floor
 * range. The constructor binds a TransRuleViewModelGTJ. It also loads the two ranges stored for
 * the current Revit document into RevitModel and shows them in text boxes. Choosing a type in the
 * list box binds that type's pairs to the grid. Save and Apply both do the same steps in order:
 * check the ranges, write Keywords.xml under the user path, and send a tracking event. When the
 * parent Step2 is on page 0, they then refresh the rows of checked tree items. Save then closes
 * the window, and closing sends one more tracking event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Revit2GFCControls.ElementTransRule.ViewModels;
using Revit2GFCCore;
using System.IO;
using Revit2GFCControls.ElementTransRule.Models;
using Revit2GFCModel;
using System.Windows.Input;
using Revit2GFCLogin;
using Revit2GFCControls.NavigationPage;
namespace Revit2GFCControls.ElementTransRule.Views
{
    /// <summary>
    /// ElementTransRuleGTJ.xaml 的交互逻辑
    /// </summary>
    public partial class ElementTransRuleGTJ : Window
    {
        /// <summary>
        /// The parent step window. BtnOk reads its pageIndex, tree views and GetRowData, so it must
        /// be given at construction.
        /// </summary>
        private Step2 mainFrm = null;
        public ElementTransRuleGTJ(Step2 parentFrm)
        {
            InitializeComponent();
            TransViewModelGTJ = new TransRuleViewModelGTJ();
            DataContext = TransViewModelGTJ;
            mainFrm = parentFrm;
            // A stored value replaces the RevitModel value only when it is greater than zero. For
            // example, a stored 0 keeps the WallRefValue already in RevitModel.
            double value = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetWallFaceSetVal();
            if (value > 0)
            {
                RevitModel.Current().WallRefValue = value;
            }
            value = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetFloorFaceSetVal();
            if (value > 0)
            {
                RevitModel.Current().GroundRefValue = value;
            }
            txtGroundRef.Text = RevitModel.Current().GroundRefValue.ToString();
            txtWallRef.Text = RevitModel.Current().WallRefValue.ToString();
        }
        public TransRuleViewModelGTJ TransViewModelGTJ
        {
            get; set;
        }

        /// <summary>
        /// Looks for the NormerixItems entry whose NORMERIXTypeName compares equal to the selected
        /// item's name. It binds the grid to that entry's Pairs and stops at the first match. With
        /// no selection, or no match, the grid keeps its current source.
        /// </summary>
        private void SelectionChanged(ListBox listBox, DataGrid dataGrid)
        {
            NORMERIXTypeItem normerixItem = listBox.SelectedItem as NORMERIXTypeItem;
            if (normerixItem == null)
                return;
            foreach (NORMERIXTypeItem item in TransViewModelGTJ.NormerixItems)
            {
                if (normerixItem.NORMERIXTypeName.CompareTo(item.NORMERIXTypeName) == 0)
                {
                    dataGrid.ItemsSource = item.Pairs;
                    break;
                }
            }
        }

        private void ListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged(m_heatList, m_heatGrid);
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            // Validation runs first, so bad input stops both the XML write and the close.
            if (!ValidateNum())
                return;
            BtnOk();
            Close();
        }

        private void BtnApply_OnClick(object sender, RoutedEventArgs e)
        {
            if (!ValidateNum())
                return;
            // Apply leaves the window open. Passing false changes only which tracking code is
            // sent.
            BtnOk(false);
        }

        /// <summary>
        /// bSave picks only the tracking code. Every other step is the same for Save and Apply.
        /// </summary>
        private void BtnOk(bool bSave = true)
        {
            try
            {
                string path = "";
                // Creates the user folder if needed, so the XML write into it does not fail for a
                // missing folder.
                if (!Directory.Exists(Global.Current().UserPath))
                    Directory.CreateDirectory(Global.Current().UserPath);
                path = Global.Current().UserPath + "\\Keywords.xml";
                // Updata runs before WriteXML, in that order.
                TransViewModelGTJ.Updata();
                TransViewModelGTJ.WriteXML(path);

                if (bSave)
                {
                    UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20607", "", "");
                }
                else
                {
                    UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20606", "", "");
                }

                        // Only page 0 refreshes the tree rows. On any other page a message box is
                        // shown instead, after the XML has already been written.
                        if (mainFrm.pageIndex == 0)
                        {
                            foreach (System.Windows.Forms.TreeListViewItem child in mainFrm.curTreeListView.CheckedItems)
                            {
                        FamilyTag settingA = null;
                        RevitData rvDataA = null;
                        // An item is skipped if its data cannot be read, if either its setting or
                        // its Revit data is null, or if it is collapsed.
                        if (!Utility.GetTreeItemData(child, ref settingA, ref rvDataA))
                                    continue;

                        if (settingA == null)
                            continue;
                        if (rvDataA == null)
                            continue;
                        if (!child.IsExpanded)
                            continue;
                        string code = "";
                        string name = "";
                        string component = "";
                        string layer = "";
                        // GetRowData fills the four strings by reference. They are written to
                        // sub-items 1 to 4 in the order code, component, name, layer.
                        mainFrm.GetRowData(rvDataA, settingA, ref code, ref component, ref name, ref layer, true);
                        child.SubItems[1].Text = code;
                        child.SubItems[2].Text = component;
                        child.SubItems[3].Text = name;
                        child.SubItems[4].Text = layer;
                        if (mainFrm.pageIndex == 0)
                        {
                            Utility.SyncData(mainFrm.treeListViewAll, rvDataA, child);
                        }
                        else
                        {
                            Utility.SyncData(mainFrm.treeListViewUnMapped, rvDataA, child);
                        }
                    }
                        }
                        else
                        {
                    System.Windows.Forms.MessageBox.Show("只能在未映射页签进行构件转化!");
                }
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show("保存失败：" + ee.Message, "提示");
            }
        }

        private bool ValidateNum()
        {
            string value1 = txtWallRef.Text.Trim();
            string value2 = txtGroundRef.Text.Trim();

            try
            {
                double wallRef = System.Convert.ToDouble(value1);
                if (wallRef < 0 || wallRef > 1000)
                {
                    System.Windows.Forms.MessageBox.Show("墙面范围输入非法，请输入[0，1000]之间的正整数。", "提示");
                    txtWallRef.Focus();
                    return false;
                }
                RevitModel.Current().WallRefValue = wallRef;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("墙面范围输入非法，请输入[0，1000]之间的正整数。", "提示");
                txtWallRef.Focus();
                return false;
            }

            try
            {
                double groundRef = System.Convert.ToDouble(value2);
                if (groundRef < 0 || groundRef > 10000)
                {
                    System.Windows.Forms.MessageBox.Show("楼地面范围输入非法，请输入[0，10000]之间的正整数。", "提示");
                    txtGroundRef.Focus();
                    return false;
                }
                 RevitModel.Current().GroundRefValue = groundRef;
                
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("楼地面范围输入非法，请输入[0，10000]之间的正整数。", "提示");
                txtGroundRef.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Key filtering for this box is handed to LoginUtil.OnlyNum.
        /// </summary>
        private void TxtWallRef_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            LoginUtil.OnlyNum(e);
        }

        private void TxtGroundRef_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            LoginUtil.OnlyNum(e);
        }

        /// <summary>
        /// Closing fires for Save, Cancel and the window's own close button, so this tracking event
        /// is sent in each case.
        /// </summary>
        private void ElementTransRuleGTJ_OnClosing(object sender, CancelEventArgs e)
        {
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20409", "", "");
        }

        private void M_heatGrid_OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // GetIndex returns -1 when the row is not bound to an item, and no tracking is sent
            // for such a row.
            if (e.Row.GetIndex() == -1)
                return;            
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20601", "", "");            
        }

        /// <summary>
        /// Selects the whole text of the double-clicked box.
        /// </summary>
        private void TextBox_PreviewMouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }
        /// <summary>
        /// Moves the caret to the end of the text instead of selecting it.
        /// </summary>
        private void TextBox_PreviewMouseDoubleClick_2(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectionStart = tb.Text.Length;
        }
    }
}
