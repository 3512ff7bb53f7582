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

        /// <summary>
        /// The older rule window's view model: keywords given to two types that Keywords.xml does
        /// not hold reach the element keyword table of both types.
        /// </summary>
        [Fact]
        public void TheOlderViewModelGivesEveryChangedTypeItsNewKeywords()
        {
            RevitModel model = RevitModel.Current();
            try
            {
                foreach (var (type, name, word) in new[] { ("墙", "保温墙", "BW"), ("梁", "框架梁", "KL") })
                {
                    var config = new SubKeywordConfig { NORMERIXType = type };
                    config.Keywords[name] = word;
                    model.SubKeywordTable.Add(config);
                    model.KeywordTable.Add(new KeywordConfig { NORMERIXType = type });
                }

                new TransRuleViewModel().Updata();

                Assert.Equal(new[] { "BW" }, model.KeywordTable.Single(config => config.NORMERIXType == "墙").Keywords);
                Assert.Equal(new[] { "KL" }, model.KeywordTable.Single(config => config.NORMERIXType == "梁").Keywords);
            }
            finally
            {
                model.SubKeywordTable.Clear();
                model.KeywordTable.Clear();
                model.ProfessionKeywordTable.Clear();
            }
        }

        /// <summary>
        /// Reset in both rule windows' view models when the add-in folder's Keywords.xml cannot be
        /// read: the rules stay as they were.
        /// </summary>
        [Fact]
        public void ResetWithAnUnreadableRuleFileKeepsTheRules()
        {
            HostFixture.StartHost(WizardModel.Copy(), new StringWriter());
            RevitModel model = RevitModel.Current();
            int types = model.KeywordTableGTJ.Count;
            var keywords = new KeywordConfig { NORMERIXType = "墙" };
            model.KeywordTable.Add(keywords);
            var viewModelGTJ = new TransRuleViewModelGTJ();
            var viewModel = new TransRuleViewModel();

            string work = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            File.Copy(Path.Combine(HostFixture.AddinDir, "Settings.xml"), Path.Combine(work, "Settings.xml"));
            File.WriteAllText(Path.Combine(work, "Keywords.xml"), "<KeywordConfig><ElementKeyword>");
            Global.Current().Init(work);
            try
            {
                viewModelGTJ.ResetCommand.Execute(null);
                viewModel.ResetCommand.Execute(null);

                Assert.True(types > 0);
                Assert.Equal(types, model.KeywordTableGTJ.Count);
                Assert.Same(keywords, model.KeywordTable.Single());
            }
            finally
            {
                Global.Current().Init(HostFixture.AddinDir);
                model.KeywordTable.Clear();
                Directory.Delete(work, true);
            }
        }

        private static string TypeOf(string typeName)
        {
            return RevitModel.Current().CurRevitData.NORMERIXTypeTable.Single(item => item.Key.Name == typeName).Value;
        }
    }
}
