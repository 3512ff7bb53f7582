using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using ModelCheck;
using Revit2GFCControls.DocumentChanged;
using Revit2GFCModel;
using RevitHost;
using Xunit;

namespace Revit2GFC.Tests
{
    /// <summary>
    /// Changes made in a transaction raise the document-changed event on commit; the responses the
    /// add-in's changed handler makes of its ids (ChangedResponseFactory.CreateResponse) keep
    /// RevitData right. The factory's Run names the WPF visibility page, so under Mono the
    /// handler stops there and each response is run here on the event's ids.
    /// </summary>
    public class ChangedResponseTests
    {
        private readonly StringWriter output = new StringWriter();
        private readonly List<DocumentChangedEventArgs> changes = new List<DocumentChangedEventArgs>();

        [Fact]
        public void RepairDeletingADuplicateAndItsUndoReachRevitData()
        {
            Host host = Open();
            RevitData data = RevitModel.Current().CurRevitData;
            CheckResult result = CheckerFactory.CreateChecker(CheckKind.SameKindInside, data).Check(host.Document.GetElement(new ElementId(100)));

            // The report pane's auto-correct, in the transaction of its external event.
            InTransaction(host.Document, "AutoCorrectModel", () => Assert.True(CheckResultController.Repair(ResourceManager.MCModel(), result)));
            DocumentChangedEventArgs repaired = Assert.Single(changes);
            new ChangedResponseFactory().CreateResponse(DocumentChangedType.Delete, repaired.GetDeletedElementIds()).Run();
            Assert.Equal("500x500mm:100 1F:100", Filed(data));

            host.Run("undo");
            DocumentChangedEventArgs undone = changes.Last();
            var factory = new ChangedResponseFactory();
            factory.CreateResponse(DocumentChangedType.Undo, undone.GetModifiedElementIds()).Run();
            factory.CreateResponse(DocumentChangedType.Add, undone.GetAddedElementIds()).Run();
            Assert.Equal("500x500mm:100,101 1F:100,101", Filed(data));
        }

        [Fact]
        public void RenamedTypeAndChangedPropertyReachRevitData()
        {
            Host host = Open();
            RevitData data = RevitModel.Current().CurRevitData;
            FamilyTag type = data.SymbolTable.Keys.Single();
            string normerixType = data.NORMERIXTypeTable[type];
            // The type's mapping was confirmed in the export settings and its node hidden in the pane.
            data.ElementTransData[type].IsTrans = true;
            data.VData.SymbolVisibleTable[type] = 0;

            // The wizard's rename of a type.
            InTransaction(host.Document, "Change Single elementType name", () => host.Document.GetElement(new ElementId(60)).Name = "600x600mm");
            DocumentChangedEventArgs renamed = Assert.Single(changes);
            new ChangedResponseFactory().CreateResponse(DocumentChangedType.NameChanged, renamed.GetModifiedElementIds()).Run();
            FamilyTag newType = new FamilyTag("600x600mm", 60);
            Assert.Equal("600x600mm:100,101 1F:100,101", Filed(data));
            Assert.Equal(normerixType, data.NORMERIXTypeTable[newType]);
            Assert.True(data.ElementTransData[newType].IsTrans);
            Assert.Equal(0, data.VData.SymbolVisibleTable[newType]);

            // Column 100 raised to 3F in its properties.
            InTransaction(host.Document, "Modify", () => host.Document.GetElement(new ElementId(100)).get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(new ElementId(12)));
            DocumentChangedEventArgs changed = changes.Last();
            new ChangedResponseFactory().CreateResponse(DocumentChangedType.PropertyChanged, changed.GetModifiedElementIds()).Run();
            Assert.Equal("600x600mm:100,101 1F:100,101 2F:100", Filed(data));
        }

        private Host Open()
        {
            Host host = HostFixture.StartHost(HostFixture.Sample("changes-columns.xml"), output);
            host.Application.DocumentChanged += (sender, e) => changes.Add(e);
            return host;
        }

        private static void InTransaction(Document document, string name, System.Action change)
        {
            Transaction transaction = new Transaction(document, name);
            transaction.Start();
            change();
            transaction.Commit();
        }

        /// <summary>The elements by type, then by floor (floors without elements left out).</summary>
        private static string Filed(RevitData data) =>
            string.Join(" ", data.SymbolTable.Select(item => item.Key.Name + ":" + Join(item.Value))
                .Concat(data.FloorBelongTable.Where(item => item.Value.Count > 0).OrderBy(item => item.Key.Elevation)
                    .Select(item => item.Key.Description + ":" + Join(item.Value))));

        private static string Join(IEnumerable<Element> elements) =>
            string.Join(",", elements.Select(element => element.Id.IntegerValue).OrderBy(id => id));
    }
}
