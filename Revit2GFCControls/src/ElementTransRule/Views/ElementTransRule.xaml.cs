/*
 * Code-behind for a WPF window that edits sub-element/keyword pairs, grouped by profession and
 * then by type, held in a TransRuleViewModel that serves as the DataContext. Selecting a type in
 * one of four list boxes points the matching data grid at that type's Pairs collection.
 * Context-menu handlers either add an editable pair at the end or remove a selected pair that the
 * user added, using the same profession and type lookup. Apply saves the model to Keywords.xml
 * under the user path and, on the parent window's first page, refreshes the checked and expanded
 * tree rows from the updated rules. OK runs Apply and closes only if Apply raised no exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit2GFCControls.ElementTransRule.Helper;
using Revit2GFCControls.ElementTransRule.Models;
using Revit2GFCControls.ElementTransRule.ViewModels;
using Revit2GFCControls.NavigationPage;
using Revit2GFCCore;
using Revit2GFCModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Window = System.Windows.Window;
using TextBox = System.Windows.Controls.TextBox;

namespace Revit2GFCControls.ElementTransRule.Views
{
    /// <summary>
    /// ElementTransRule.xaml 的交互逻辑
    /// </summary>
    public partial class ElementTransRule : Window, IComponentConnector
    {
        /// <summary>
        /// Parent step window: Apply reads its page index and tree, and fills its rows through
        /// GetRowData.
        /// </summary>
        Step2_GALMEDEX mainFrm = null;
        /// <summary>
        /// Set by Apply's catch block and read by the OK handler, which clears it before calling
        /// Apply.
        /// </summary>
        private bool applyFailed = false;
        public ElementTransRule(Step2_GALMEDEX parentFrm)
        {
            InitializeComponent();

            TransViewModel = new TransRuleViewModel();

            // The XAML bindings resolve against this view model, so it must be assigned before the
            // window is used.
            this.DataContext = TransViewModel;
            mainFrm = parentFrm;
        }

        private TransRuleHelper Helper { get; set; }
        public ExternalEvent Event { get; set; }
        public TransRuleViewModel TransViewModel { get; set; }
        /// <summary>
        /// Shared by the list-box handlers: finds the selected type by name in every profession and
        /// binds its Pairs to the grid, so edits in the grid go straight into the view model's
        /// collection. A null selection leaves the grid unchanged. The break leaves only the inner
        /// loop, so the remaining professions are still scanned.
        /// </summary>
        private void SelectionChanged(ListBox listBox, DataGrid dataGrid)
        {
            NORMERIXTypeItem normerixItem = listBox.SelectedItem as NORMERIXTypeItem;
            int index = listBox.SelectedIndex;
            if (normerixItem == null)
            {
                return;
            }
            foreach (ProfessionItem p in TransViewModel.ProfessionItems)
            {
                foreach (NORMERIXTypeItem g in p.NormerixItems)
                {
                    if (normerixItem.NORMERIXTypeName.CompareTo(g.NORMERIXTypeName) == 0)
                    {
                        dataGrid.ItemsSource = g.Pairs;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Plumbing_Sanitary list and grid; the electrical, fire and ventilation lists
        /// have their own handlers below.
        /// </summary>
        private void m_listBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged(m_listBox, m_dataGrid);
        }

        /// <summary>
        /// Closes without writing: rule edits stay in the view model but are not saved to
        /// Keywords.xml.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Apply persists the rules, then pushes them into the parent tree. Any exception is shown
        /// in a message box and sets applyFailed. If the failure happens during the tree update,
        /// the file has already been written.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = "";
                // The user directory is created on demand so WriteXML has a folder to write into.
                if (!Directory.Exists(Global.Current().UserPath))
                    Directory.CreateDirectory(Global.Current().UserPath);
                path = Global.Current().UserPath+"\\Keywords.xml";

                TransViewModel.Updata();
                TransViewModel.WriteXML(path);
                #region update sub element
                // Tree rows are refreshed only on the first page. Other pages get a message
                // instead, but the file has still been saved above.
                if (mainFrm.pageIndex == 0)
                {
                    TransViewModel.Updata();
                    // 传入element数据 - 用checked控制
                    foreach (System.Windows.Forms.TreeListViewItem item in mainFrm.curTreeListView.CheckedItems)
                    {
                        FamilyTag familyTag = null;
                        RevitData revitData = null;
                        // Rows whose tag data cannot be read or is incomplete fall into the empty
                        // branch and are left as they are.
                        if (!Utility.GetTreeItemData(item, ref familyTag, ref revitData)
                           || familyTag == null || revitData == null)
                        {
                        }
                        else
                        {
                            {
                                // Collapsed rows are skipped, so only rows that are both checked
                                // and expanded are refreshed.
                                if (!item.IsExpanded)
                                    continue;
                                string glodType = "";
                                string normerixHandle = "";
                                string keywords = "";

                                string partType = "";
                                // GetRowData fills the four output strings for this element.
                                // familyTag is passed by ref, and whatever it holds afterwards is
                                // what the row's Tag receives.
                                mainFrm.GetRowData(revitData, ref familyTag,
                                    ref glodType, ref keywords, ref normerixHandle, ref partType, true);

                                // Columns 0 to 3 receive the symbol name, keywords, handle and
                                // type string, in that order.
                                item.SubItems[0].Text = EdoCommonOperation.GetSymbolName(familyTag);
                                // The FamilyTag two levels up decides whether the profession is
                                // enabled; if it is not, the keyword column is blanked. A
                                // grandparent without a FamilyTag keeps the keywords.
                                var parent = (item.Parent.Parent) as System.Windows.Forms.ListViewItem;
                                FamilyTag family = parent.Tag as FamilyTag;
                                if (family != null)
                                {
                                    var enable = mainFrm.IsProfessionEnable(family);
                                    if (!enable)
                                        keywords = "";
                                }
                                item.SubItems[1].Text = keywords;
                                item.SubItems[2].Text = normerixHandle;
                                item.SubItems[3].Text = glodType;
                                item.Tag = familyTag;

                                // Copies the refreshed row into the full tree so both views show
                                // the same values.
                                if (mainFrm.pageIndex == 0)
                                {
                                    Utility.SyncData(mainFrm.treeListViewAll, revitData, item, null);
                                }
                                else
                                {
                                    Utility.SyncData(mainFrm.treeListViewUnMapped, revitData, item, null);
                                }
                            }
                        }
                    }
                }
                #endregion
                else
                {
                    MessageBox.Show("只能在未映射页签进行构件转化!");
                }
            }
            catch (System.Exception ex)
            {
                applyFailed = true;
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// OK saves like Apply and then closes; when saving failed, the window stays open.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Cleared first so that a failure from an earlier Apply click does not keep the window
            // open.
            applyFailed = false;
            Button_Click_2(sender, e);
            if (!applyFailed)
                Close();
        }

        private void ListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

        }

        private void ListBox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged(m_electricList, m_electricGrid);
        }

        private void ListBox_SelectionChanged_3(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged(m_fireFightList, m_fireFightGrid);
        }

        private void ListBox_SelectionChanged_4(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged(m_ventList, m_ventGrid);
        }

        private void ListBox_SelectionChanged_5(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Adds an editable placeholder pair to the named profession's type. Callers pass the
        /// grid's item count as the index, so the row lands at the end, and because the grid is
        /// bound to the same Pairs collection it appears without a refresh. Nothing happens when no
        /// profession or type name matches. A null type throws, and the caller's empty catch
        /// absorbs it.
        /// </summary>
        private void AddItem(string profession, NORMERIXTypeItem normerixItem, int gridRowCount)
        {
            foreach (ProfessionItem p in TransViewModel.ProfessionItems)
            {
                if (p.ProfessionName.CompareTo(profession) == 0)
                {
                    foreach (NORMERIXTypeItem g in p.NormerixItems)
                    {
                        if (g.NORMERIXTypeName.CompareTo(normerixItem.NORMERIXTypeName) == 0)
                        {
                            TransPair pair = new TransPair("TME Sub-Element", "Keyword");
                            // Marking the name editable is also what lets RemoveItem delete this
                            // row later.
                            pair.IsNameReadOnly = false;
                            g.Pairs.Insert(gridRowCount, pair);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the row at the grid's selected index from the type's Pairs. The index addresses
        /// Pairs directly, which relies on SelectionChanged having bound the grid to that
        /// collection. Rows with a read-only name are refused with a prompt. A null pair or type
        /// throws, and the caller's catch swallows it.
        /// </summary>
        private void RemoveItem(string profession, NORMERIXTypeItem normerixItem, TransPair curPair, int curRowIndex)
        {
            foreach (ProfessionItem p in TransViewModel.ProfessionItems)
            {
                if (p.ProfessionName.CompareTo(profession) == 0)
                {
                    foreach (NORMERIXTypeItem g in p.NormerixItems)
                    {
                        if (g.NORMERIXTypeName.CompareTo(normerixItem.NORMERIXTypeName) == 0)
                        {
                            if (!curPair.IsNameReadOnly)
                            {
                                g.Pairs.RemoveAt(curRowIndex);
                                return;
                            }
                            else
                            {
                                TaskDialog.Show("Prompt", "Cannot delete this row!");
                            }
                        }
                    }
                }
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Add and remove handlers come in pairs per profession, each reading its own list, grid
        /// and profession name. The name must match a ProfessionName exactly, or the call does
        /// nothing.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_electricList.SelectedItem as NORMERIXTypeItem;
                string profession = "Electrical";
                int gridRowCount = m_electricGrid.Items.Count;
                AddItem(profession, normerixItem, gridRowCount);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_electricList.SelectedItem as NORMERIXTypeItem;
                string professtion = "Electrical";
                int index = m_electricGrid.SelectedIndex;
                TransPair curPair = m_electricGrid.SelectedItem as TransPair;
                RemoveItem(professtion, normerixItem, curPair, index);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Fire Service uses the fire-fighting list and grid.
        /// </summary>
        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_fireFightList.SelectedItem as NORMERIXTypeItem;
                string profession = "Fire Service";
                int gridRowCount = m_fireFightGrid.Items.Count;
                AddItem(profession, normerixItem, gridRowCount);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_fireFightList.SelectedItem as NORMERIXTypeItem;
                string professtion = "Fire Service";
                int index = m_fireFightGrid.SelectedIndex;
                TransPair curPair = m_fireFightGrid.SelectedItem as TransPair;
                RemoveItem(professtion, normerixItem, curPair, index);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// ACMV uses the ventilation list and grid.
        /// </summary>
        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_ventList.SelectedItem as NORMERIXTypeItem;
                string profession = "ACMV";
                int gridRowCount = m_ventGrid.Items.Count;
                AddItem(profession, normerixItem, gridRowCount);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void MenuItem_Click_8(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_ventList.SelectedItem as NORMERIXTypeItem;
                string professtion = "ACMV";
                int index = m_ventGrid.SelectedIndex;
                TransPair curPair = m_ventGrid.SelectedItem as TransPair;
                RemoveItem(professtion, normerixItem, curPair, index);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void MenuItem_Click_9(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem_Click_10(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Plumbing_Sanitary is served by the generic m_listBox and m_dataGrid.
        /// </summary>
        private void MenuItem_Click_11(object sender, RoutedEventArgs e)
        {
            try
            {
                NORMERIXTypeItem normerixItem = m_listBox.SelectedItem as NORMERIXTypeItem;
                string profession = "Plumbing_Sanitary";
                int gridRowCount = m_dataGrid.Items.Count;
                AddItem(profession, normerixItem, gridRowCount);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void MenuItem_Click_12(object sender, RoutedEventArgs e)
        {

            try
            {
                NORMERIXTypeItem normerixItem = m_listBox.SelectedItem as NORMERIXTypeItem;
                string professtion = "Plumbing_Sanitary";
                int index = m_dataGrid.SelectedIndex;
                TransPair curPair = m_dataGrid.SelectedItem as TransPair;
                RemoveItem(professtion, normerixItem, curPair, index);
            }
            catch (System.Exception ex)
            {
            }

        }

        /// <summary>
        /// Double-click selects the whole text so a value can be overwritten in one go; each text
        /// box handler below repeats this body.
        /// </summary>
        private void TextBox_PreviewMouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        private void TextBox_PreviewMouseDoubleClick_4(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        private void TextBox_PreviewMouseDoubleClick_5(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        private void TextBox_PreviewMouseDoubleClick_6(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        private void TextBox_PreviewMouseDoubleClick_7(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        private void TextBox_PreviewMouseDoubleClick_3(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }
    }
}
