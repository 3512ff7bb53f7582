/*
 * Runs add-in commands by name through the test host on sample models. Each test checks the Result
 * the command returns, together with what the host logged or what RevitModel holds afterwards.
 */
using System.IO;
using Autodesk.Revit.UI;
using Revit2GFCCore;
using Revit2GFCModel;
using Xunit;

namespace Revit2GFC.Tests
{
    public class StartTests
    {
        [Fact]
        public void TestDockRunsFromTheManifestOnTheSampleModel()
        {
            var output = new StringWriter();
            var host = HostFixture.StartHost(HostFixture.Sample("sample.xml"), output);

            Assert.Equal(Result.Succeeded, host.Run("Revit2GFCControls.TestDock"));
            // The log shows that a ModelCheck entry was added to the GFC ribbon while the add-in
            // loaded.
            Assert.Contains("[RevitHost] ribbon GFC: ModelCheck", output.ToString());
            Assert.Contains("[RevitHost] Revit2GFCControls.TestDock: Succeeded", output.ToString());
        }
    

        [Fact]
        public void TestModelCheckFormInitialisesFromTheAddinFolderAndConverts()
        {
            var host = HostFixture.StartHost(HostFixture.Sample("check-report.xml"), new StringWriter());
            RevitData opened = RevitModel.Current().CurRevitData;

            Assert.Equal(Result.Succeeded, host.Run("TestModelCheckForm"));
            RevitData converted = RevitModel.Current().CurRevitData;
            // The command converts the model again: the current data is a new RevitData object but
            // wraps the same document.
            Assert.NotSame(opened, converted);
            Assert.Same(host.Document, converted.Document);
            // Both sides are full paths, and the trailing slash is trimmed so a separator at the
            // end does not decide the comparison.
            Assert.Equal(Path.GetFullPath(HostFixture.AddinDir).TrimEnd('/'), Global.Current().WorkPath);
            Assert.Contains("柱", converted.NORMERIXTypeTable.Values);
        }
    }
}
