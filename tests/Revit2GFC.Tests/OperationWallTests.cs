/*
 * Tests the wall operations on the walls and wall-like family instances of one sample model. It
 * checks the core layers, core line, finish layers, host walls, the BeNomal classification,
 * openings kept by SplitWallUtils, and the point-in-polygon test used on arc-edged outlines.
 * Offsets are compared in feet, with millimetre figures turned into feet by dividing by 304.8.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationWallTests
    {
        [Fact]
        public void WallOperationReadsLayersCoreLineFinishesAndHost()
        {
            RevitData data = OperationModel.Open("ops-walls.xml");
            Wall wall = (Wall)data.Get(100);

            // 0.6562 ft is the 200 mm core (0.6562 × 304.8 ≈ 200).
            Assert.Equal(0.6562, WallOperation.GetCoreLayersThickness(wall), 6);
            Assert.Equal("混凝土", WallOperation.GetWallMaterial(wall));
            // The core's middle lies 0.0820 ft (25 mm) inside the location line.
            Curve core = WallOperation.GetWallCoreLocation(wall, null);
            Assert.Equal(-0.082, core.GetEndPoint(0).Y, 4);
            // Outside: plaster and insulation, at the core's outer face (100 mm out); inside: plaster.
            var outside = WallOperation.GetSurfaceInfo(wall, null);
            Assert.Equal(new[] { "抹灰", "保温" }, outside.Select(s => s.Name));
            // 0.0656 ft is about 20 mm of plaster and 0.164 ft about 50 mm of insulation.
            Assert.Equal(new[] { 0.0656, 0.164 }, outside.Select(s => System.Math.Round(s.Thickness, 4)));
            // Both outer finishes start at the core's outer face: the core centre at -0.082 plus
            // half the 200 mm core.
            Assert.All(outside, s => Assert.Equal(-0.082 + 100 / 304.8, s.Location.GetEndPoint(0).Y, 4));
            var inside = WallOperation.GetSurfaceInfo(wall, null, true).Single();
            Assert.Equal("抹灰", inside.Name);
            // The inner plaster starts at the opposite face, half the core's width on the other
            // side of its centre.
            Assert.Equal(-0.082 - 100 / 304.8, inside.Location.GetEndPoint(0).Y, 4);
            // The plaster wall lies on wall 100 over its whole height; wall 102 carries nothing.
            Assert.Equal(new[] { 100 }, WallOperation.GetHostWall(data.Get(101), data.Document).Select(w => w.Id.IntegerValue));
            // The overload that takes the current model's data collection finds the same host as
            // the one that searches the document.
            Assert.Equal(new[] { 100 }, WallOperation.GetHostWall(data.Get(101), RevitModel.Current().RevitDataCollection).Select(w => w.Id.IntegerValue));
            Assert.Empty(WallOperation.GetHostWall(data.Get(102), data.Document));
            // Wall 101 overlaps wall 100 vertically for the full 10 ft.
            Assert.Equal(10, WallOperation.GetWallVerOverlayLenght(wall, (Wall)data.Get(101)), 6);
        }

        [Fact]
        public void BeNomalTellsPlainWallsFromOthers()
        {
            RevitData data = OperationModel.Open("ops-walls.xml");
            IList<WallExtend> Extends(int id, bool normal)
            {
                IList<WallExtend> extends = new List<WallExtend>();
                // BeNomal returns whether the element reads as a plain wall and fills extends with
                // its pieces. Extends is created fresh for each id, so no results carry over.
                Assert.Equal(normal, WallExtendUtils.BeNomal(data.Get(id), ref extends));
                return extends;
            }

            WallExtend plain = Extends(100, true).Single();
            // The plain wall's single piece is 10 ft high from its bottom start point to its top
            // start point.
            Assert.Equal(10, plain.PtStTop.Z - plain.PtStBottom.Z, 6);
            Extends(102, false);
            // Family instances: a plain slab (section type 2) and a leaning one (type 3) are walls, an L is not.
            WallExtend slab = Extends(120, true).Single();
            Assert.Equal(2, slab.SectionType);
            Assert.Equal(20, slab.ActualCurve.Length, 6);
            Assert.Equal(100.3281, slab.ActualCurve.GetEndPoint(0).Y, 4);
            WallExtend leaning = Extends(121, true).Single();
            Assert.Equal(3, leaning.SectionType);
            Assert.Equal(System.Math.Atan(0.2), leaning.Tilt, 6);
            // The thickness measured across the leaning slab is the 0.6562 ft core times cos(atan
            // 0.2), which equals 1/√1.04, the same as 10/√104.
            Assert.Equal(0.6562 * 10 / System.Math.Sqrt(104), leaning.Thickness, 6);
            Extends(122, false);
        }

        [Fact]
        public void SplitWallUtilsKeepsOnlyHolesNoInsertMade()
        {
            RevitData data = OperationModel.Open("ops-walls.xml");
            SplitParaWallExtend Split(int id)
            {
                var split = new SplitWallUtils();
                // CanSplit is asserted before GenerateSplitWall is called on the same
                // SplitWallUtils instance, and exactly one SplitParaWallExtend is expected from
                // each wall.
                Assert.True(split.CanSplit((Wall)data.Get(id)));
                return split.GenerateSplitWall((Wall)data.Get(id)).OfType<SplitParaWallExtend>().Single();
            }

            // Wall 102 keeps no openings. In wall 103 the single opening kept is placed at X 14, Z
            // 2.
            Assert.Empty(Split(102).Openings);
            SplitOpening hole = Split(103).Openings.Single();
            Assert.Equal(14, hole.InsertPt.X, 6);
            Assert.Equal(2, hole.InsertPt.Z, 6);
        }

        [Fact]
        public void PolygonUtilsCountsBothCrossingsOfAnArcEdge()
        {
            // A 10 ft square whose right side bulges out in a half circle; the first ray from (11, 11)
            // crosses the arc twice, the one from (12, 5) once.
            var edges = new List<Curve>
            {
                Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)),
                Arc.Create(new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(15, 5, 0)),
                Line.CreateBound(new XYZ(10, 10, 0), new XYZ(0, 10, 0)),
                Line.CreateBound(new XYZ(0, 10, 0), new XYZ(0, 0, 0)),
            };
            // The arc has its centre at (10, 5) and a radius of 5. The point (12, 5) is 2 ft from
            // that centre and so lies inside the bulge, while (11, 11) is about 6.08 ft away and
            // lies outside it.
            Assert.False(PolygonUtils.IsInside(new XYZ(11, 11, 0), edges));
            Assert.True(PolygonUtils.IsInside(new XYZ(12, 5, 0), edges));
        }
    }
}
