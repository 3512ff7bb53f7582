/*
 * Opens the stored-report sample in the runner and checks that the converted data, the
 * check-result model and the stored results come up together. The second test ignores a result
 * through the report pane's view model, saves, reopens the saved copy and expects the ignore to be
 * kept. After each StartHost, reads of RevitModel.Current and ResourceManager.MCModel are taken to
 * refer to the model it opened.
 */
using System.IO;
using System.Linq;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.ViewModels;
using Revit2GFCModel;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// Opening and saving a model in the runner: the add-in's document-opened handler
    /// (Revit2GFCControlsAPI.CommandInit) and saving handler (DocumnetSave) do the work.
    /// </summary>
    public class OpenSaveTests
    {
        [Fact]
        public void OpeningConvertsTheModelAndLoadsItsStoredResults()
        {
            Host host = HostFixture.StartHost(HostFixture.Sample("report-stored.xml"), new StringWriter());
            RevitData data = RevitModel.Current().CurRevitData;
            CheckResultModel model = ResourceManager.MCModel();

            Assert.Same(host.Document, data.Document);
            Assert.Equal(new[] { "柱", "砌体墙", "窗" }, data.NORMERIXTypeTable.Values.OrderBy(type => type));
            Assert.Same(data, model.CurRevitData);
            Assert.Equal(new[] { "WallMaterialIsNull 100", "OpenningAndHost 110", "SameKindInside 300" },
                model.Total.Select(r => r.CheckKind + " " + r.CurElement));
            // Of the three stored results, only element 110's was stored as ignored.
            Assert.Equal(110, Assert.Single(model.IgnoreResults).CurElement);
            Assert.Equal(3, model.NORMERIXTable.Count);
        }

        [Fact]
        public void SaveWritesTheResultsIntoTheModelAndASecondRunFindsThem()
        {
            // A temporary copy is opened so the save writes into it and not into the sample; the
            // copy is deleted after the reopen.
            string path = HostFixture.CopyOfSample("report-stored.xml");
            Host host = HostFixture.StartHost(path, new StringWriter());
            // The wall's result is ignored in the report pane.
            var pane = new ModelCheckReportViewModel(viewModel => { });
            pane.RefreshData(ResourceManager.MCModel());
            pane.IgnoreErrorModelCommandExecute(ResourceManager.MCModel().Total[0], host.UIApplication.ActiveUIDocument);
            host.Run("save");

            HostFixture.StartHost(path, new StringWriter());
            File.Delete(path);

            Assert.Equal(3, ResourceManager.MCModel().Total.Count);
            Assert.True(ResourceManager.MCModel().Total[0].Ignore);
            // The ignored list now holds the wall's 100, added through the pane, alongside the
            // stored 110.
            Assert.Equal(new[] { 100, 110 }, ResourceManager.MCModel().IgnoreResults.Select(r => r.CurElement).OrderBy(id => id));
        }
    }
}
