using System.IO;
using Autodesk.Revit.UI;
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
            Assert.Contains("[RevitHost] ribbon GFC: ModelCheck", output.ToString());
            Assert.Contains("[RevitHost] Revit2GFCControls.TestDock: Succeeded", output.ToString());
        }
    }
}
