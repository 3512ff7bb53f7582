using System.IO;
using Revit2GFCModel;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The export report commands as far as Mono lets them run: ExportReportUtil holds a static
    /// field of the WPF type ExportReportView, so the class cannot load, and every command that
    /// names it (or the view) stops at its first line.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ReportCommandsStopAtTheReportClassesBeforeTheLoginCheck()
        {
            var output = new StringWriter();
            Host host = HostFixture.StartHost(HostFixture.Sample("sample.xml"), output);
            // The opened handler that fills the report menu from the stored reports.
            Assert.Contains("[Revit] DocumentOpened handler failed: System.TypeLoadException: Could not load type of field 'Revit2GFCControls.ExportReportUtil:exportView'", output.ToString());
            Assert.Contains("ExportReport1Command: the ribbon button is disabled", Run(host, output, "ExportReport1Command"));

            // Enabled as that handler enables it for a model with stored reports.
            MenuData.ExportReport.Item.Enabled = true;
            foreach (string command in new[] { "ShowReport", "TestDockablePane", "ExportReport1Command" })
            {
                string shown = Run(host, output, command);
                Assert.StartsWith("[RevitHost] exception System.TypeLoadException: Could not load", shown);
                Assert.Contains("'PresentationFramework, Version=4.0.0.0", shown);
                Assert.EndsWith("Revit2GFCControls." + command + ": Failed" + System.Environment.NewLine, shown);
            }
            Assert.DoesNotContain("[Login]", output.ToString());
        }

        /// <summary>Runs the command in the runner and gives what it printed.</summary>
        private static string Run(Host host, StringWriter output, string command)
        {
            int start = output.ToString().Length;
            host.Run(command);
            return output.ToString().Substring(start);
        }
    }
}
