/*
 * Drives the model-check report pane's view model on stored check results: locate, refresh,
 * ignore, auto-correct, and the batch forms of correct and refresh. xUnit builds a new instance
 * for each test, so each test gets its own host and its own freshly loaded pane, and deletions
 * made in one test do not carry into another. Rows are found by the element they report, and the
 * host's console output is captured so that dialog prompts can be checked.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.ViewModels;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The report pane's actions on the stored results of report-stored.xml (the wall's and the
    /// window's manual results, the window's ignored, and the duplicate column's automatic one),
    /// through the view-model methods that ModelCheckReportViewHelper's external event calls,
    /// with the active document of the runner. The pane's rows are the results, as
    /// ModelCheckCommand hands them to it.
    /// </summary>
    public class ReportPaneTests
    {
        /// <summary>
        /// The host writes its log here, including TaskDialog prompts, so the tests can search the
        /// text.
        /// </summary>
        private readonly StringWriter output = new StringWriter();
        private readonly Host host;
        /// <summary>
        /// The delegate fills ErrorInfos with every result in ResultInstance.Total. The rows are
        /// those CheckResult objects themselves, so a row a test holds shows every change the pane
        /// makes to it.
        /// </summary>
        private readonly ModelCheckReportViewModel pane = new ModelCheckReportViewModel(viewModel => viewModel.ErrorInfos = new ObservableCollection<CheckResult>(viewModel.ResultInstance.Total));

        public ReportPaneTests()
        {
            host = HostFixture.StartHost(HostFixture.Sample("report-stored.xml"), output);
            pane.RefreshData(ResourceManager.MCModel());
        }

        private UIDocument UIDoc => host.UIApplication.ActiveUIDocument;

        /// <summary>
        /// Single throws if no row, or more than one row, reports the element.
        /// </summary>
        private CheckResult Row(int element) => pane.ErrorInfos.Single(r => r.CurElement == element);

        [Fact]
        public void LocateFailsOnlyWithoutARow()
        {
            pane.LocateErrorModelCommandExecute(Row(300), UIDoc);
            Assert.DoesNotContain("Locate failure!", output.ToString());

            // Only a null row makes locate fail, and the failure appears as a TaskDialog prompt in
            // the output.
            pane.LocateErrorModelCommandExecute(null, UIDoc);
            Assert.Contains("[TaskDialog] Prompt: Locate failure!", output.ToString());
        }

        [Fact]
        public void RefreshClearsAResultOnceItsFaultIsGone()
        {
            CheckResult column = Row(300);
            // While the duplicate 301 still exists, a refresh leaves the result imperfect with the
            // plain refresh icon. Once 301 is deleted, the next refresh marks it perfect, switches
            // to the post-refresh icon and sets foreground colour 1.
            pane.RefreshErrorModelCommandExecute(column, UIDoc);
            Assert.False(column.Perfect);
            Assert.Equal(ImageSourceCategory.eRefresh, column.RefreshState);

            Delete(301);
            pane.RefreshErrorModelCommandExecute(column, UIDoc);
            Assert.True(column.Perfect);
            Assert.Equal(ImageSourceCategory.ePostRefresh, column.RefreshState);
            Assert.Equal(1, column.ForegroundColor);
        }

        [Fact]
        public void IgnoreTogglesAResultInAndOutOfTheIgnoredList()
        {
            CheckResult wall = Row(100), window = Row(110);
            pane.IgnoreErrorModelCommandExecute(wall, UIDoc);
            // The window's result is already ignored in the stored data, so the same command takes
            // it out again while the wall's goes in. The model's ignored list then holds only
            // element 100's result.
            pane.IgnoreErrorModelCommandExecute(window, UIDoc);

            Assert.True(wall.Ignore);
            Assert.Equal(ImageSourceCategory.ePostIgnore, wall.IgnoreState);
            Assert.Equal(1, wall.ForegroundColor);
            Assert.False(window.Ignore);
            Assert.Equal(ImageSourceCategory.eIgnore, window.IgnoreState);
            Assert.Equal(100, Assert.Single(ResourceManager.MCModel().IgnoreResults).CurElement);
        }

        [Fact]
        public void AutoCorrectRepairsAnAutomaticResultOnly()
        {
            CheckResult column = Row(300), wall = Row(100);
            // Correcting the automatic column result deletes 301 and also moves the refresh icon
            // to post-refresh. The manual wall result keeps state Manual and its plain icon, and
            // stays imperfect.
            pane.AutoCorrectModelCommandExecute(column, UIDoc);
            pane.AutoCorrectModelCommandExecute(wall, UIDoc);

            Assert.Null(host.Document.GetElement(new ElementId(301)));
            Assert.Equal(RepairState.OK, column.State);
            Assert.Equal(ImageSourceCategory.ePostAutoCorrect, column.AutoCorrectState);
            Assert.Equal(ImageSourceCategory.ePostRefresh, column.RefreshState);
            Assert.Equal(RepairState.Manual, wall.State);
            Assert.Equal(ImageSourceCategory.eAutoCorrect, wall.AutoCorrectState);
            Assert.False(wall.Perfect);
        }

        [Fact]
        public void BatchActionsWorkOnTheSelectedRows()
        {
            CheckResult wall = Row(100), window = Row(110), column = Row(300);
            // Only the wall and the column are selected; the batch correct repairs the column and
            // leaves the manual wall imperfect.
            wall.IsSelected = column.IsSelected = true;
            pane.BatchCorrectCommandExecute(UIDoc);
            Assert.Equal(RepairState.OK, column.State);
            Assert.Null(host.Document.GetElement(new ElementId(301)));
            Assert.False(wall.Perfect);

            Delete(110);
            // The window is not selected yet, so this refresh skips it even though element 110 is
            // gone. After it is selected, the next batch refresh marks it perfect, while the
            // still-selected wall stays imperfect.
            pane.BatchRefreshCommandExecute(UIDoc);
            Assert.False(window.Perfect);
            window.IsSelected = true;
            pane.BatchRefreshCommandExecute(UIDoc);
            Assert.True(window.Perfect);
            Assert.Equal(ImageSourceCategory.ePostRefresh, window.RefreshState);
            Assert.False(wall.Perfect);
        }

        /// <summary>
        /// Deletes an element by hand, in a transaction of its own.
        /// </summary>
        private void Delete(int id)
        {
            // Deleting from the document needs a started transaction, and the commit makes the
            // deletion visible to the pane's next refresh.
            var transaction = new Transaction(host.Document, "Delete");
            transaction.Start();
            host.Document.Delete(new ElementId(id));
            transaction.Commit();
        }
    }
}
