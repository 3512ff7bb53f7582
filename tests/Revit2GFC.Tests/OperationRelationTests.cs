/*
 * Builds the parent-child relations over a host model and its link, then checks three tables on
 * RevitModel: the elements attached to each wall, the child-to-parent map and the elements without
 * a parent. The first two are keyed by UniqueId, while the no-parent table holds integer ids under
 * the key "-1".
 */
using System.Collections.Generic;
using System.Linq;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationRelationTests
    {
        [Fact]
        public void BuildParentChildShipFillsTheRelationTablesOfTheModelAndItsLink()
        {
            RevitData host = OperationModel.Open("ops-parent.xml");
            RevitModel model = RevitModel.Current();
            // Entry 1 of the collection is the link's data; the host's data comes back from Open.
            RevitData link = model.RevitDataCollection[1];
            string U(RevitData data, int id) => data.Get(id).UniqueId;

            ParentChildShip.Current().BuildParentChildShip(model.RevitDataCollection);

            // The order of the attached elements is not asserted, so they are sorted before
            // comparing.
            Assert.Equal(new[] { U(host, 101), U(host, 110), U(host, 112) }, model.WallAttchElementTable[U(host, 100)].OrderBy(u => u));
            Assert.Equal(new[] { U(host, 140) }, model.WallAttchElementTable[U(host, 110)]);
            Assert.Equal(new[] { U(link, 310) }, model.WallAttchElementTable[U(link, 300)]);
            // The whole dictionary is compared, so these two pairs must be its only entries.
            Assert.Equal(new Dictionary<string, string> { { U(host, 121), U(host, 120) }, { U(host, 150), U(host, 151) } }, model.ChildParentTable);
            // Only the host's window without a wall and its ceiling without a slab have no parent;
            // nothing of the host is filed under the link.
            Assert.Equal(new[] { "-1" }, model.NoParentElemTable.Keys);
            Assert.Equal(new[] { 111, 122 }, model.NoParentElemTable["-1"].OrderBy(id => id));
        }
    }
}
