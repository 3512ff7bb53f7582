using System.IO;
using System.Linq;
using Revit2GFCControls.ElementTransRule.Models;
using Revit2GFCControls.ElementTransRule.ViewModels;
using Revit2GFCCore;
using Revit2GFCModel;
using Xunit;

namespace Revit2GFC.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// The rule window's view model edits a keyword and writes the rules as the window's Apply
        /// does (the grid into RevitModel.KeywordTableGTJ, the table into Keywords.xml in the user
        /// folder); the conversion of the next opening of the model, saved before with no types
        /// confirmed, reads them. The user's own Keywords.xml, if any, is put back afterwards.
        /// </summary>
        [Fact]
        public void RulesTheViewModelWritesGiveTheNextConversionItsTypes()
        {
            string model = WizardModel.Copy();
            HostFixture.StartHost(model, new StringWriter()).Run("save");
            Assert.Equal("砌体墙", TypeOf("GQ 200"));

            string rules = Path.Combine(Global.Current().UserPath, "Keywords.xml");
            string kept = File.Exists(rules) ? File.ReadAllText(rules) : null;
            try
            {
                var viewModel = new TransRuleViewModelGTJ();
                TransPair insulation = viewModel.NormerixItems.Single(item => item.NORMERIXTypeName == "墙").Pairs.Single(pair => pair.GQIName == "保温墙");
                insulation.Keyword += "、GQ";
                Directory.CreateDirectory(Global.Current().UserPath);
                viewModel.Updata();
                viewModel.WriteXML(Global.Current().UserPath + "\\Keywords.xml");

                HostFixture.StartHost(model, new StringWriter());
                Assert.Equal("保温墙", TypeOf("GQ 200"));
                Assert.Equal("剪力墙", TypeOf("混凝土墙 200"));
            }
            finally
            {
                if (kept == null)
                    File.Delete(rules);
                else
                    File.WriteAllText(rules, kept);
            }
        }

        private static string TypeOf(string typeName)
        {
            return RevitModel.Current().CurRevitData.NORMERIXTypeTable.Single(item => item.Key.Name == typeName).Value;
        }
    }
}
