using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Revit2GFCControls.NavigationPage;
using Revit2GFCModel;
using Revit2GFCModel.Floor;
using RevitExport.GMP;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The export settings wizard on wizard-house.xml. WizardFrom cannot load under Mono (its Step2
    /// holds a WPF ElementHost), so its pages that load are shown on the opened model as the wizard
    /// shows them, and the steps of Finish that do not live on Step2 or the wizard run directly.
    /// </summary>
    public class WizardTests : IDisposable
    {
        private readonly List<Form> forms = new List<Form>();
        private readonly StringWriter output = new StringWriter();

        public void Dispose()
        {
            DialogCloser.Stop();
            forms.ForEach(form => form.Dispose());
        }

        [Fact]
        public void ThePagesShowTheOpenedModel()
        {
            string model = WizardModel.Copy();
            HostFixture.StartHost(model, output);

            Step0 step0 = Show(new Step0());
            Assert.Equal(Path.GetFileNameWithoutExtension(model), Find<TextBox>(step0, "txtProjectName").Text);
            TreeNode link = Assert.Single(Find<TreeView>(step0, "m_linkRevittree").Nodes[0].Nodes.Cast<TreeNode>());
            Assert.Equal("Link", link.Text);
            Assert.Equal(180, link.Tag);

            Step1 step1 = Show(new Step1());
            DataGridView floors = Find<DataGridView>(step1, "floorGridView");
            Assert.Equal(new[] { "屋面 6.6 3", "2F 3.3 3.3", "1F 0 3.3", "基础层 -3 3" }, Rows(floors, "floorName", "bottomLevel", "floorHeight"));
            Assert.Equal(new object[] { false, false, true, false }, Cells(floors, "firstFloor"));
            Assert.Equal("结构标高", Find<ComboBox>(step1, "cboElevType").Text);
            Assert.Equal(new[] { "6.6", "3.3", "0", "-0.05" }, Find<Panel>(step1, "levelContentPanel").Controls.OfType<CheckBox>().Select(box => box.Text));

            Step3 step3 = Show(new Step3());
            Assert.True(Find<Control>(step3, "controlCivil").Visible);
            Assert.False(Find<Control>(step3, "controlMEP").Visible);

            // The GQI product's page 0 lists every level as a floor and the model's family types.
            Step0_SYBENEX gqi = Show(new Step0_SYBENEX());
            Assert.Equal(new[] { "屋面", "2F", "1F", "结构-0.05", "基础层" }, Cells(Find<DataGridView>(gqi, "floorGridView"), "floorName"));
            Assert.Equal(new[] { "GQ 200", "KL 300x600", "KZ 500x500", "M0921", "混凝土墙 200", "现浇板 120" },
                WizardModel.Leaves(Find<TreeListView>(gqi, "treeListViewGLDType").Items).Select(item => item.Text).OrderBy(name => name, StringComparer.Ordinal));
        }

        [Fact]
        public void Step0RefusesAnEavesHeightOutsideTheRange()
        {
            HostFixture.StartHost(WizardModel.Copy(), output);
            Step0 step0 = Show(new Step0());
            Find<TextBox>(step0, "txtEavesHeight").Text = "0";

            DialogCloser.Start(0.2);
            Assert.False(step0.InfoValidation());
            Assert.Contains("[RevitHost] dialog '提示' closed (Cancel)", output.ToString());
        }

        /// <summary>
        /// Finish, as WizardFrom.exportBtn_Click runs it for the product GMP, without the calls on
        /// Step2 (ObtainExportElement, ClearChangedElements, GetTransTrackingInfo) and the visibility
        /// pane: the settings written into the document come back when the saved model is opened.
        /// </summary>
        [Fact]
        public void FinishWritesTheSettingsAndFloorsThatASaveAndAReopenBringBack()
        {
            string model = WizardModel.Copy();
            Host host = HostFixture.StartHost(model, output);
            Step0 step0 = Show(new Step0());
            Step1 step1 = Show(new Step1());
            Step3 step3 = Show(new Step3());
            Find<TextBox>(step0, "txtProjectName").Text = "住宅楼";
            Find<TextBox>(step0, "txtEavesHeight").Text = "7.2";
            Find<ComboBox>(step1, "cboElevType").SelectedItem = "建筑标高";
            Find<TextBox>(step3, "txtFloorSetting").Text = "200";
            Find<CheckBox>(step3, "chkBreakByFloor").Checked = true;
            // The rule window's wall and floor face ranges (ElementTransRuleGTJ.ValidateNum).
            RevitModel.Current().WallRefValue = 250;
            RevitModel.Current().GroundRefValue = 600;

            Assert.True(step0.InfoValidation());
            Assert.True(step1.FirstFloorValidation());
            step0.ProjectInfoSetting();
            step3.ConfirmOperation(true);
            RevitModel.Current().IsFirstSetProject = false;
            StoragerManager.GetInstance(RevitModel.Current().CurDocument).WriteUniversalExtendData();

            string[] floors = { "屋面(6.6m) []", "2F(3.3m) [102]", "1F(0m) first [100,101,110,120,130,140]", "基础层(-3m) []" };
            Assert.Equal(floors, FloorTable());
            host.Run("save");
            HostFixture.StartHost(model, output);

            Assert.Equal("住宅楼", RevitModel.Current().ProjectInfoSettingTable["ProjectName"]);
            Assert.Equal("7.2", RevitModel.Current().ProjectInfoSettingTable["EavesHeight"]);
            Assert.Equal("180", RevitModel.Current().ProjectInfoSettingTable["LinkIds"]);
            Assert.Equal(floors, FloorTable());
            Assert.Equal(new[] { 250.0, 600.0 }, new[] { RevitModel.Current().WallRefValue, RevitModel.Current().GroundRefValue });
            Assert.Equal("住宅楼", Find<TextBox>(Show(new Step0()), "txtProjectName").Text);
            Assert.Equal("建筑标高", Find<ComboBox>(Show(new Step1()), "cboElevType").Text);
            Step3 reopened = Show(new Step3());
            Assert.Equal("200", Find<TextBox>(reopened, "txtFloorSetting").Text);
            Assert.True(Find<CheckBox>(reopened, "chkBreakByFloor").Checked);
            // The GQI product's page 0 shows the saved link choice (state image 1, checked) and leaves the stored project info.
            TreeNode link = Find<TreeView>(Show(new Step0_SYBENEX()), "m_linkRevittree").Nodes[0].Nodes[0];
            Assert.Equal(1, link.StateImageIndex);
            Assert.Equal("住宅楼", RevitModel.Current().ProjectInfoSettingTable["ProjectName"]);
        }

        /// <summary>Shows a page in a form of its own, as the wizard's content panel shows it.</summary>
        private T Show<T>(T page) where T : Control
        {
            Form form = new Form { Size = new System.Drawing.Size(913, 484) };
            forms.Add(form);
            page.Dock = DockStyle.Fill;
            form.Controls.Add(page);
            form.Show();
            Application.DoEvents();
            return page;
        }

        private static T Find<T>(Control page, string name) where T : Control
        {
            return (T)page.Controls.Find(name, true).Single();
        }

        private static IEnumerable<object> Cells(DataGridView grid, string column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[column].Value);
        }

        private static IEnumerable<string> Rows(DataGridView grid, params string[] columns)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(row => string.Join(" ", columns.Select(column => row.Cells[column].Value)));
        }

        /// <summary>The host model's floors with the elements filed on each (RevitData.FloorBelongTable).</summary>
        private static IEnumerable<string> FloorTable()
        {
            return GFloorManager.Instance().GFloors.Select(floor => floor.ToDescript() + (floor.FirstFloor ? " first" : "") + " ["
                + string.Join(",", RevitModel.Current().CurRevitData.FloorBelongTable[floor].Select(element => element.Id.IntegerValue).OrderBy(id => id)) + "]");
        }
    }

    /// <summary>wizard-house.xml with its linked link.xml, copied to a folder of their own.</summary>
    internal static class WizardModel
    {
        public static string Copy()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Revit2GFC.Tests.Wizard", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(HostFixture.Sample("link.xml"), Path.Combine(folder, "link.xml"));
            string model = Path.Combine(folder, "wizard-house.xml");
            File.Copy(HostFixture.Sample("wizard-house.xml"), model);
            return model;
        }

        /// <summary>The rows without children of a tree list.</summary>
        public static IEnumerable<TreeListViewItem> Leaves(TreeListViewItemCollection items)
        {
            return items.Cast<TreeListViewItem>().SelectMany(item => item.Items.Count == 0 ? new[] { item } : Leaves(item.Items));
        }
    }
}
