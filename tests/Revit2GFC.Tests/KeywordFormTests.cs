using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Revit2GFCControls;
using Revit2GFCCore;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    public class KeywordFormTests
    {
        /// <summary>
        /// The command converts the model and shows NORMERIXRulesForm modally. In it, the rules
        /// dialog (规则) adds the keyword GQ to 保温墙 and the tree shows the types the new rules
        /// give; 现浇板 120 is then given 有梁板 by hand and 确定 stores the types, which a save
        /// and a reopen keep after the rules are put back. The user's own Keywords.xml, if any,
        /// is put back afterwards.
        /// </summary>
        [Fact]
        public void TestKeywordFormShowsTheModelsTypesAndKeepsThoseTheRulesAndAHandChoiceGiveThroughASave()
        {
            var output = new StringWriter();
            string model = WizardModel.Copy();
            Host host = HostFixture.StartHost(model, output);
            string rules = Path.Combine(Global.Current().UserPath, "Keywords.xml");
            string kept = File.Exists(rules) ? File.ReadAllText(rules) : null;
            var shown = new List<string>();
            var retyped = new List<string>();
            When<NORMERIXRulesForm>(form =>
            {
                shown.AddRange(Rows(form));
                When<TransformRuleForm>(dialog =>
                {
                    ((ListBox)dialog.Controls.Find("m_typeList", true).Single()).SelectedIndex = 0;
                    DataGridViewRow row = ((DataGridView)dialog.Controls.Find("m_pairGrid", true).Single()).Rows.Cast<DataGridViewRow>()
                        .Single(r => (string)r.Cells["typeColumn"].Value == "保温墙");
                    row.Cells["keywordColumn"].Value += "、GQ";
                    Press(dialog, "btnOK");
                });
                Press(form, "btnGCLRules");
                retyped.AddRange(Rows(form));
                Choose(form, "现浇板 120", "有梁板");
                Press(form, "btnOK");
            });
            try
            {
                Assert.Equal(Result.Succeeded, host.Run("TestKeywordForm"));
            }
            finally
            {
                if (kept == null)
                    File.Delete(rules);
                else
                    File.WriteAllText(rules, kept);
            }

            Assert.Equal(new[] { "GQ 200 砌体墙", "KL 300x600 梁", "KZ 500x500 柱", "M0921 门", "混凝土墙 200 剪力墙", "现浇板 120 现浇板" }, shown);
            Assert.Equal(new[] { "GQ 200 保温墙", "KL 300x600 梁", "KZ 500x500 柱", "M0921 门", "混凝土墙 200 剪力墙", "现浇板 120 现浇板" }, retyped);
            host.Run("save");
            HostFixture.StartHost(model, output);
            Assert.Equal(new[] { "GQ 200 保温墙", "现浇板 120 有梁板" }, new[] { "GQ 200", "现浇板 120" }
                .Select(type => type + " " + Revit2GFCModel.RevitModel.Current().CurRevitData.NORMERIXTypeTable.Single(item => item.Key.Name == type).Value));
        }

        /// <summary>Works a dialog of the type once it is shown.</summary>
        private static void When<T>(Action<T> work) where T : Form
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Dispose();
                work(form);
            };
            timer.Start();
        }

        private static void Press(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true).Single()).PerformClick();
        }

        private static TreeListView Tree(Form form)
        {
            return (TreeListView)form.Controls.Find("treeListViewGCLRules", true).Single();
        }

        /// <summary>The rules form's family types with their cost-model types.</summary>
        private static IEnumerable<string> Rows(Form form)
        {
            return WizardModel.Leaves(Tree(form).Items).Select(item => item.Text + " " + item.SubItems[1].Text).OrderBy(row => row, StringComparer.Ordinal).ToList();
        }

        /// <summary>A click on the type's cost-model cell, then the choice in the list it opens.</summary>
        private static void Choose(Form form, string typeName, string normerixType)
        {
            TreeListView tree = Tree(form);
            TreeListViewItem item = WizardModel.Leaves(tree.Items).Single(i => i.Text == typeName);
            var click = new MouseEventArgs(MouseButtons.Left, 1, tree.Left + tree.Columns[0].Width + 10, item.Bounds.Y + 2, 0);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { click });
            ((ComboBox)form.Controls.Find("comboBoxGCL", true).Single()).SelectedItem = normerixType;
        }
    }
}
