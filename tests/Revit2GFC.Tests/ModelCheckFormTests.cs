using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ModelCheck;
using Revit2GFCControls;
using Revit2GFCModel;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The check form of the model-check command under Xvfb, used through its controls, and
    /// CheckerFactory run with what it hands back, as ModelCheckCommand runs it.
    /// </summary>
    public class ModelCheckFormTests : IDisposable
    {
        /// <summary>
        /// CheckerFactory makes folders under a fixed D:\ExportInfo path, a folder name under
        /// Mono: the checks run in a temporary folder.
        /// </summary>
        private readonly string previousDir = Environment.CurrentDirectory;

        public ModelCheckFormTests()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Revit2GFC.Tests.ModelCheck")).FullName;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDir;
        }

        [Fact]
        public void TheFormListsTheChecksAndHandsBackTheChosenOnes()
        {
            HostFixture.StartHost(HostFixture.Sample("report-stored.xml"), new StringWriter());
            var form = new ModelCheckForm();
            form.Show();
            var checks = Control<ListView>(form, "listViewContents").Items.Cast<ListViewItem>().ToList();
            Assert.Equal(CheckContent.CreateContents(RevitModel.Current().CheckContents).Select(c => c.Content), checks.Select(item => item.Text));
            Assert.All(checks, item => Assert.True(item.Checked));

            // Three checks are chosen and the columns are left out; the ignored results stay ignored.
            var chosen = new[] { CheckKind.SameKindInside, CheckKind.OpenningAndHost, CheckKind.WallMaterialIsNull };
            checks.ForEach(item => item.Checked = chosen.Contains(((CheckContent)item.Tag).CheckKind));
            TreeView elements = Control<TreeView>(form, "treeViewElement");
            ClickCheckBox(elements, elements.Nodes.Cast<TreeNode>().Single(node => node.Text == "结构柱"));
            Control<Button>(form, "btnCheck").PerformClick();

            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(chosen, form.SelectContents.Select(c => c.CheckKind).ToArray());
            Assert.Same(RevitModel.Current().CurRevitData, form.CurData);
            Assert.True(form.IgnorePrevious);
            Assert.Equal(new[] { 100, 110 }, form.CurData.SelectElement.Select(e => e.Id.IntegerValue).OrderBy(id => id));

            new CheckerFactory(form.CurData, ResourceManager.MCModel(), form.SelectContents, form.IgnorePrevious).Check(false);
            Assert.Equal(100, Assert.Single(ResourceManager.MCModel().Total).CurElement);
        }

        [Fact]
        public void BackToTheCurrentFloorChoosesItAlone()
        {
            HostFixture.StartHost(HostFixture.Sample("building.xml"), new StringWriter());
            var form = new ModelCheckForm();
            form.Show();
            Control<RadioButton>(form, "rbSelectLevel").PerformClick();
            Control<RadioButton>(form, "rbCurrentLevel").PerformClick();
            Control<Button>(form, "btnCheck").PerformClick();

            Assert.Equal(new[] { "1F" }, form.CurData.Levels.Where(level => level.Selected).Select(level => level.Name));
        }

        /// <summary>
        /// A click on the node's check box, drawn just left of its text.
        /// </summary>
        private static void ClickCheckBox(TreeView tree, TreeNode node)
        {
            var click = new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, node.Bounds.X - 5, node.Bounds.Y + 5);
            typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { click });
        }

        private static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();
    }
}
