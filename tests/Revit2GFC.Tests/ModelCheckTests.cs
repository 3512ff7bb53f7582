using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using ModelCheck;
using NPOI.SS.UserModel;
using Revit2GFCCore;
using Revit2GFCModel;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The model check on the converted model, joined as the add-in joins it: the
    /// document-opened handler (Revit2GFCControlsAPI.CommandInit), then ModelCheckCommand's
    /// CheckerFactory with the contents of the check form, and the report pane's actions.
    /// </summary>
    public class ModelCheckTests : IDisposable
    {
        /// <summary>
        /// CheckerFactory makes folders for its time and error-log workbooks under a fixed
        /// D:\ExportInfo path, which Mono takes as a folder name in the working folder: the tests
        /// run in one temporary folder, kept from run to run, so none is left in the repository.
        /// </summary>
        private static readonly string workDir = Path.Combine(Path.GetTempPath(), "Revit2GFC.Tests.ModelCheck");
        private readonly string previousDir = Environment.CurrentDirectory;

        public ModelCheckTests()
        {
            Directory.CreateDirectory(workDir);
            Environment.CurrentDirectory = workDir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDir;
        }

        [Theory]
        [InlineData("check-same-kind-inside", CheckKind.SameKindInside, 100)]
        [InlineData("check-same-kind-intersects", CheckKind.SameKindIntersects, 100)]
        [InlineData("check-boundary-range", CheckKind.BoundaryRange, 110)]
        [InlineData("check-openning-and-host", CheckKind.OpenningAndHost, 110)]
        [InlineData("check-surface-and-structure-layer", CheckKind.SurfaceAndStructureLayer, 101)]
        [InlineData("check-wall-material-is-null", CheckKind.WallMaterialIsNull, 100)]
        [InlineData("check-connector-lost", CheckKind.ConnectorLost, 160)]
        [InlineData("check-pipe-overlay", CheckKind.PipeOverlay, 100)]
        [InlineData("check-connector-not-link", CheckKind.ConnectorNotLink, 200)]
        [InlineData("check-connector-and-host", CheckKind.ConnectorAndHost, 200)]
        public void EachCheckFindsItsFaultAndNothingOnTheModelWithout(string model, CheckKind kind, int element)
        {
            Open(HostFixture.Sample(model + ".xml"));
            CheckResult result = Assert.Single(Check(kind));
            Assert.Equal(kind, result.CheckKind);
            Assert.Equal(element, result.CurElement);
            Assert.Equal(new CheckContent(kind).Content, result.Content);

            Open(HostFixture.Sample(model + "-ok.xml"));
            Assert.Empty(Check(kind));
        }

        [Fact]
        public void AFinishWithNoWallInTheModelHasNoHost()
        {
            string path = HostFixture.CopyOfSample("check-surface-and-structure-layer.xml");
            XDocument model = XDocument.Load(path);
            model.Root.Elements("Element").Single(e => (string)e.Attribute("id") == "100").Remove();
            model.Save(path);
            Open(path);

            CheckResult result = Assert.Single(Check(CheckKind.SurfaceAndStructureLayer));
            Assert.Equal(101, result.CurElement);
            Assert.Contains("无主体", result.Descript);
        }

        /// <summary>
        /// A check whose work fails tells its caller, and a check whose report folders cannot be
        /// made still gives its results.
        /// </summary>
        [Fact]
        public void ACheckThatFailsSaysSoAndAReportFolderThatCannotBeMadeStopsNoCheck()
        {
            Host host = Open(HostFixture.Sample("check-pipe-overlay.xml"));
            Transaction open = new Transaction(host.Document, "open");
            open.Start();
            Assert.Throws<InvalidOperationException>(() => Check(CheckKind.PipeOverlay));
            open.RollBack();

            // A working folder that is gone has no room for the reports' folders.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(workDir, "gone")).FullName;
            Directory.Delete(Environment.CurrentDirectory);
            Assert.Single(Check(CheckKind.PipeOverlay));
        }

        [Fact]
        public void ResultsAreGroupedByTypeAndByCheck()
        {
            Open(HostFixture.Sample("check-report.xml"));
            Check();
            CheckResultModel model = ResourceManager.MCModel();

            Assert.Equal(Sorted("柱", "窗", "砌体墙"), Sorted(model.FilterNORMERIXType().ToArray()));
            Assert.Equal(Sorted("图元完全包含", "墙材质为空", "门、窗洞与墙关系"), Sorted(model.FilterContent().ToArray()));
            Assert.Equal(Sorted("图元完全包含 300", "墙材质为空 ", "门、窗洞与墙关系 110"),
                Groups(model.FilterResult(new List<string> { "柱", "窗" }, model.FilterContent(), true)));
            Assert.Equal(Sorted("柱 ", "窗 ", "砌体墙 100"),
                Groups(model.FilterResult(model.FilterNORMERIXType(), new List<string> { "墙材质为空" }, false)));
        }

        [Fact]
        public void UpdateRechecksOneResult()
        {
            Host host = Open(HostFixture.Sample("check-surface-and-structure-layer.xml"));
            CheckResult result = Assert.Single(Check(CheckKind.SurfaceAndStructureLayer));

            Assert.False(InTransaction(host.Document, () => CheckResultController.Update(ResourceManager.MCModel(), result)));
            Assert.False(result.Perfect);

            // The wall finish is moved onto the side of its wall.
            InTransaction(host.Document, () => host.Document.GetElement(new ElementId(101)).Location.Move(new XYZ(0, -2, 0)));
            Assert.True(InTransaction(host.Document, () => CheckResultController.Update(ResourceManager.MCModel(), result)));
            Assert.True(result.Perfect);
        }

        [Fact]
        public void RepairDeletesTheDuplicatePipe()
        {
            Host host = Open(HostFixture.Sample("check-pipe-overlay.xml"));
            CheckResult result = Assert.Single(Check(CheckKind.PipeOverlay));
            Assert.Equal(RepairState.Auto, result.State);

            Assert.True(InTransaction(host.Document, () => CheckResultController.Repair(ResourceManager.MCModel(), result)));
            Assert.Equal(RepairState.OK, result.State);
            Assert.Null(host.Document.GetElement(new ElementId(101)));
            Assert.NotNull(host.Document.GetElement(new ElementId(100)));
            Assert.Empty(Check(CheckKind.PipeOverlay));
        }

        [Fact]
        public void ExportExcelWritesARowAResult()
        {
            Open(HostFixture.Sample("check-report.xml"));
            List<CheckResult> results = Check();
            // The first result is ignored in the report pane.
            results[0].Ignore = true;
            string checks = Path.Combine(workDir, "checks.xls"), report = Path.Combine(workDir, "report.xls");
            File.Delete(checks);
            File.Delete(report);

            Assert.True(ExportExcelUtil.ExportExcel(checks, ResourceManager.MCModel(), 0));
            Assert.True(ExportExcelUtil.ExportExcel(report, ResourceManager.MCModel(), 1));

            var rows = new List<string[]> { new[] { "图元ID", "检查项", "相关图元ID", "构件类型", "描述", "修复状态", "是否忽略", "是否完好" } };
            rows.AddRange(results.Select(r => new[] { r.CurElement.ToString(), r.Content, string.Join(",", r.Relations), r.NORMERIXType, r.Descript,
                r.State == RepairState.Auto ? "自动修复" : "手动修复", r.Ignore ? "是" : "否", "否" }));
            Assert.Equal(rows, Rows(checks, "模型检查结果", 8));

            rows = new List<string[]> { new[] { "Element ID", "ZENVARO Element Type", "Description" } };
            rows.AddRange(results.Select(r => new[] { r.CurElement.ToString(), r.NORMERIXType, r.Descript }));
            Assert.Equal(rows, Rows(report, "Report", 3));
        }

        /// <summary>
        /// Opens the model in the runner; the add-in's document-opened handler converts it.
        /// </summary>
        private static Host Open(string path) => HostFixture.StartHost(path, new StringWriter());

        /// <summary>
        /// Runs the offered checks of the kinds (all of them when none is named) as the check
        /// form leaves them: every element and floor chosen, previous ignored results kept.
        /// </summary>
        private static List<CheckResult> Check(params CheckKind[] kinds)
        {
            RevitData data = RevitModel.Current().CurRevitData;
            data.SelectElement.Clear();
            data.SelectElement.AddRange(data.Elements);
            data.Levels.ForEach(level => level.Selected = true);
            RevitController.FilterElementsByFloor(data);
            List<CheckContent> contents = CheckContent.CreateContents(RevitModel.Current().CheckContents)
                .Where(content => kinds.Length == 0 || kinds.Contains(content.CheckKind)).ToList();
            new CheckerFactory(data, ResourceManager.MCModel(), contents, true).Check(false);
            return ResourceManager.MCModel().Total;
        }

        /// <summary>
        /// Runs a report-pane action in a transaction of its own, as its external event does.
        /// </summary>
        private static bool InTransaction(Document document, Func<bool> action)
        {
            Transaction transaction = new Transaction(document, "ModelCheck");
            transaction.Start();
            bool done = action();
            transaction.Commit();
            return done;
        }

        private static IEnumerable<string> Groups(List<CheckClassify> groups) =>
            Sorted(groups.Select(g => g.Name + " " + string.Join(",", g.Results.Select(r => r.CurElement))).ToArray());

        private static IEnumerable<string> Sorted(params string[] items) => items.OrderBy(item => item, StringComparer.Ordinal);

        private static List<string[]> Rows(string path, string sheetName, int columns)
        {
            using (var stream = File.OpenRead(path))
            {
                ISheet sheet = WorkbookFactory.Create(stream).GetSheet(sheetName);
                var formatter = new DataFormatter();
                return Enumerable.Range(0, sheet.LastRowNum + 1)
                    .Select(i => Enumerable.Range(0, columns).Select(c => formatter.FormatCellValue(sheet.GetRow(i)?.GetCell(c))).ToArray())
                    .ToList();
            }
        }
    }
}
