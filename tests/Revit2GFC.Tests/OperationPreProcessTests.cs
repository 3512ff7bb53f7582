using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationPreProcessTests
    {
        [Fact]
        public void PreHandleUnjoinsAndUncutsAndKeepsWallEndsSquare()
        {
            RevitData data = OperationModel.Open("ops-preprocess.xml");
            Wall wall = (Wall)data.Get(100);
            double mitredEnd = wall.get_BoundingBox(null).Max.X;

            PreProcessOperation.PreHandle(data);

            Assert.False(WallUtils.IsWallJoinAllowedAtEnd(wall, 0));
            Assert.False(WallUtils.IsWallJoinAllowedAtEnd(wall, 1));
            Assert.Empty(JoinGeometryUtils.GetJoinedElements(data.Document, wall));
            Assert.Empty(SolidSolidCutUtils.GetCuttingSolids(data.Get(101)));
            // The corner at (20,0) was mitred out to the far face of wall 101 (half of 200 mm); now it ends square.
            Assert.Equal(20 + 0.328, mitredEnd, 3);
            Assert.Equal(20, wall.get_BoundingBox(null).Max.X, 3);
        }

        [Fact]
        public void PreProcessFillsTheGlobalTablesAndRollsTheModelBack()
        {
            RevitData data = OperationModel.Open("ops-preprocess.xml");
            GlobalDocumentVar.ClearDatas();

            PreProcessOperation.PreProcess(data, "墙");

            // A wall with a rectangular side (101 once its door is gone) is normal: its extent runs base to
            // top, on its interior side 20 ft plus the mitre at the corner with wall 100.
            WallExtend straight = GlobalDocumentVar.curWallExtendTable[101].Single();
            Assert.Equal(0, straight.PtStBottom.Z, 6);
            Assert.Equal(10, straight.PtStTop.Z, 6);
            Assert.Equal(20.328, straight.PtStBottom.DistanceTo(straight.PtEndBottom), 3);
            // The stepped wall is split into a 10 ft high part and a 6 ft high part, 10 ft long each.
            Assert.False(GlobalDocumentVar.curWallExtendTable.ContainsKey(102));
            var parts = GlobalDocumentVar.curSplitWallTable[102].OfType<SplitParaWallExtend>().Single().GenerateWallExtend();
            Assert.Equal(new[] { 6.0, 10.0 }, parts.Select(p => System.Math.Round(p.PtStTop.Z - p.PtStBottom.Z, 6)).OrderBy(h => h));
            // The curtain wall and the glazed roof get solids 100 mm thick.
            Solid curtain = GlobalDocumentVar.curCurtainSolidTable[103].OfType<Solid>().Single();
            Assert.Equal(20 * 10 * 100 / 304.8, curtain.Volume, 6);
            Solid roof = GlobalDocumentVar.curCurtainSolidTable[123].OfType<Solid>().Single();
            Assert.Equal(20 * 20 * 100 / 304.8, roof.Volume, 6);
            // The raft's top face, at its level, is recorded with its outline.
            SumpExtend raft = GlobalDocumentVar.curSumpHostExtendTable[130];
            Assert.All(raft.TopFacesXyz.Single(), p => Assert.Equal(0, p.Z, 6));
            Assert.Equal(4, raft.Loops.Single().Single().Count());
            // Everything done to the model is rolled back.
            Assert.NotNull(data.Get(110));
            Assert.Equal(WallKind.Curtain, ((Wall)data.Get(103)).WallType.Kind);
        }

        [Fact]
        public void MemoryReadingsShowWhatAStepTookAndThePeak()
        {
            long before = PreProcessOperation.CalMemory();
            byte[] block = new byte[64 << 20];
            for (int i = 0; i < block.Length; i += 4096) block[i] = 1;
            long after = PreProcessOperation.CalMemory();

            Assert.InRange(after - before, 60L << 20, 1L << 40);
            Assert.InRange(PreProcessOperation.MaxMemory(), after, long.MaxValue);
            System.GC.KeepAlive(block);
        }
    }
}
