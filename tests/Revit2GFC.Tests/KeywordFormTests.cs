using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    public class KeywordFormTests
    {
        /// <summary>
        /// The command converts the model and shows NORMERIXRulesForm modally; the runner's dialog
        /// closer reads its tree before closing it.
        /// </summary>
        [Fact]
        public void TestKeywordFormShowsTheModelsTypesInTheRulesForm()
        {
            var output = new StringWriter();
            Host host = HostFixture.StartHost(HostFixture.Sample("wizard-house.xml"), output);
            var shown = new List<string>();
            Action<Form> read = form => shown.AddRange(WizardModel.Leaves(((TreeListView)form.Controls.Find("treeListViewGCLRules", true).Single()).Items)
                .Select(item => item.Text + " " + item.SubItems[1].Text));
            DialogCloser.Closing += read;
            DialogCloser.Start(0.2);
            try
            {
                Assert.Equal(Result.Succeeded, host.Run("TestKeywordForm"));
            }
            finally
            {
                DialogCloser.Stop();
                DialogCloser.Closing -= read;
            }

            Assert.Contains("[RevitHost] dialog '构件映射' closed (Cancel)", output.ToString());
            Assert.Equal(new[] { "GQ 200 砌体墙", "KL 300x600 梁", "KZ 500x500 柱", "M0921 门", "混凝土墙 200 剪力墙", "现浇板 120 现浇板" },
                shown.OrderBy(row => row, StringComparer.Ordinal));
        }
    }
}
