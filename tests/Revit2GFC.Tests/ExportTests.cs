using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Revit2GFCControls.NavigationPage;
using Revit2GFCControls.Public;
using Revit2GFCModel;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The 导出GFC button (ExportCommand) on wizard-house.xml and its link, after the export settings
    /// wizard's Finish has run as WizardTests runs it and enabled the button; the export dialog is
    /// worked by clicks on its trees and buttons while it is shown.
    /// </summary>
    public class ExportTests
    {
        private readonly StringWriter output = new StringWriter();

        /// <summary>
        /// 1F and 屋面 with GQ 200, 现浇板 120 and the link's wall chosen: each document's SelectElement
        /// holds exactly those types' elements on those floors (not GQ 200's wall on 2F), and the
        /// dialog opened on the saved and reopened model shows the same choice.
        /// </summary>
        [Fact]
        public void ExportSelectsTheChosenTypesOnTheChosenFloorsAndTheSavedModelKeepsTheChoice()
        {
            string model = WizardModel.Copy();
            Host host = Finish(model);
            string[] floors = { @"楼层\屋面", @"楼层\1F" };
            string[] types = { @"主模型\墙\砌体墙\GQ 200", @"主模型\板\现浇板\现浇板 120", @"链接模型 - Link\墙\砌体墙\常规 - 200mm" };
            Assert.Equal(Result.Succeeded, Export(host, form =>
            {
                Press(form, "m_levelUnSelectAllBtn");
                Press(form, "m_elementUnSelectAllBtn");
                Array.ForEach(floors, path => Click(Tree(form, "m_levelTree"), path));
                Array.ForEach(types, path => Click(Tree(form, "m_elementTree"), path));
                Press(form, "m_exportBtn");
            }));

            Assert.Equal(new[] { "-1: 101,120", "180: 50" }, RevitModel.Current().RevitDataCollection
                .Select(data => data.UniqueID + ": " + string.Join(",", data.SelectElement.Select(element => element.Id.IntegerValue).OrderBy(id => id))));
            host.Run("save");
            host = HostFixture.StartHost(model, output);
            MenuData.ExportBtn.Item.Enabled = true;
            var shown = new List<string>();
            Export(host, form =>
            {
                shown.AddRange(Checked(Tree(form, "m_levelTree")).Concat(Checked(Tree(form, "m_elementTree"))));
                form.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(floors.Concat(types), shown);
        }

        [Fact]
        public void ExportWithNoFloorChosenIsRefusedAndChangesNothing()
        {
            Host host = Finish(WizardModel.Copy());
            DialogResult afterRefusal = DialogResult.OK;
            Result result = Export(host, form =>
            {
                Press(form, "m_levelUnSelectAllBtn");
                Press(form, "m_exportBtn");
                afterRefusal = form.DialogResult;
                Press(form, "m_cancelBtn");
            });

            Assert.Contains("没有选择楼层，请重新选择", output.ToString());
            Assert.Equal(DialogResult.None, afterRefusal);
            Assert.Equal(Result.Cancelled, result);
            Assert.All(RevitModel.Current().RevitDataCollection, data => Assert.Empty(data.SelectElement));
            Assert.Null(StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportFloorData());
        }

        /// <summary>Opens the model and runs the steps of the wizard's Finish that load under Mono.</summary>
        private Host Finish(string model)
        {
            Host host = HostFixture.StartHost(model, output);
            using (var form = new Form())
            {
                var step0 = new Step0();
                var step3 = new Step3();
                form.Controls.Add(step0);
                form.Controls.Add(step3);
                form.Show();
                step0.ProjectInfoSetting();
                step3.ConfirmOperation(true);
            }
            RevitModel.Current().IsFirstSetProject = false;
            StoragerManager.GetInstance(RevitModel.Current().CurDocument).WriteUniversalExtendData();
            MenuData.ExportBtn.Item.Enabled = true;
            return host;
        }

        /// <summary>Clicks the ribbon's 导出GFC button and works the dialog once it is shown.</summary>
        private static Result Export(Host host, Action<ExportFrm> work)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                ExportFrm form = Application.OpenForms.OfType<ExportFrm>().FirstOrDefault();
                if (form == null || !form.Visible)
                    return;
                timer.Stop();
                work(form);
            };
            timer.Start();
            try
            {
                return host.Run("Export");
            }
            finally
            {
                timer.Dispose();
            }
        }

        private static TreeView Tree(Form form, string name)
        {
            return (TreeView)form.Controls.Find(name, true).Single();
        }

        private static void Press(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true).Single()).PerformClick();
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(Nodes(node.Nodes)));
        }

        /// <summary>A click on a node's check box (the state image left of its text).</summary>
        private static void Click(TreeView tree, string path)
        {
            TreeNode node = Nodes(tree.Nodes).Single(n => n.FullPath == path);
            var click = new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, node.Bounds.X - 5, node.Bounds.Y + 2);
            typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { click });
        }

        /// <summary>The checked leaves of a tree.</summary>
        private static IEnumerable<string> Checked(TreeView tree)
        {
            return Nodes(tree.Nodes).Where(node => node.Nodes.Count == 0 && node.StateImageIndex == 1).Select(node => node.FullPath);
        }
    }
}
