using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCControls.ElementVisibility;
using Revit2GFCModel;
using Revit2GFCModel.Floor;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// The element visibility pane without its WPF page: the elements its nodes cover (RevitData,
    /// VisibilityData), its external event handler on the runner's UIApplication, and its node
    /// states kept in the document.
    /// </summary>
    public class VisibilityTests
    {
        [Fact]
        public void HandlerHidesThenShowsTheNodesElementsAndTheSavedModelKeepsThemWithTheNodeStates()
        {
            string path = HostFixture.CopyOfSample("visibility-pane.xml");
            Host host = HostFixture.StartHost(path, new StringWriter());
            RevitData data = RevitModel.Current().CurRevitData;
            GFloor floor1 = data.FloorBelongTable.Keys.Single(f => f.RevitId == 10), floor2 = data.FloorBelongTable.Keys.Single(f => f.RevitId == 11);
            FamilyTag masonry = Symbol(data, "砌体墙"), curtain = Symbol(data, "幕墙");

            // What the pane sends when, with only floor 1F checked, the cost-model category 墙 (its
            // types' elements on the checked floors), the link node and the annotation category
            // 标高 (VisibilityData) are unchecked.
            var handler = new VisibilityExternalEvent();
            handler.HideElements.UnionWith(data.ElementTransData.Where(item => item.Value.NormerixCategory == "墙")
                .SelectMany(item => data.SymbolTable[item.Key]).Where(data.FloorBelongTable[floor1].Contains));
            foreach (FamilyTag node in data.VData.RevitLinkTable.Keys.Concat(data.VData.AnnotationCatTable.Keys))
            {
                handler.HideElements.UnionWith(data.VData.FilterElements(node));
            }
            handler.Execute(host.UIApplication);
            Assert.Equal(new[] { 10, 11, 100, 102, 104, 105, 180 }, Hidden(host.Document));

            // The curtain wall's type checked again.
            handler.ShowElements.UnionWith(data.SymbolTable[curtain].Where(data.FloorBelongTable[floor1].Contains));
            handler.Execute(host.UIApplication);
            Assert.Equal(new[] { 10, 11, 100, 180 }, Hidden(host.Document));

            // The node states as the pane uploads them (1 shown, 0 hidden), then the save.
            data.VData.SymbolVisibleTable[masonry] = 0;
            data.VData.SymbolVisibleTable[curtain] = 1;
            data.VData.FloorVisibleTable[floor1] = 1;
            data.VData.FloorVisibleTable[floor2] = 0;
            StoragerManager.GetInstance(host.Document).SetSymbolVisibleTable();
            StoragerManager.GetInstance(host.Document).SetFloorVisibleTable();
            host.Run("save");

            Document reopened = HostFixture.StartHost(path, new StringWriter()).Document;
            File.Delete(path);
            Assert.Equal(new[] { 10, 11, 100, 180 }, Hidden(reopened));
            var symbolStates = StoragerManager.GetInstance(reopened).GetSymbolVisibleTable()[-1];
            var floorStates = StoragerManager.GetInstance(reopened).GetFloorVisibleTable()[-1];
            Assert.Equal(new[] { 0, 1 }, new[] { masonry, curtain }.Select(tag => symbolStates[tag]));
            Assert.Equal(new[] { 1, 0 }, new[] { floor1, floor2 }.Select(floor => floorStates[floor]));
        }

        private static FamilyTag Symbol(RevitData data, string normerixType) =>
            data.ElementTransData.Single(item => item.Value.NormerixType == normerixType).Key;

        private static int[] Hidden(Document document) =>
            new FilteredElementCollector(document).WhereElementIsNotElementType().ToElementIds()
                .Where(document.ActiveView.IsElementHidden).Select(id => id.IntegerValue).OrderBy(id => id).ToArray();
    }
}
