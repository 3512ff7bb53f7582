/*
 * Tests the slab operations and the solid and face utilities against the floors and finishes of
 * one sample model. They check the finish layers, thicknesses in feet and in millimetres, top and
 * bottom elevations, hosting and projection between a finish and a slab, and which solids count as
 * abnormal. Slab 120 is the reference that most of the other checks measure against.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationSlabTests
    {
        [Fact]
        public void GCLSlabOperationReadsLayersHostAndShape()
        {
            RevitData data = OperationModel.Open("ops-slabs.xml");

            SurfaceInfo top = GCLSlabOperation.GetFloorSurfaceInfo(data.Get(120)).Single();
            Assert.Equal(SurfaceType.FloorFinish, top.Style);
            Assert.Equal("地砖", top.Name);
            // 0.0984 ft is about 30 mm of floor tile; passing true reads the ceiling layer from
            // the underside instead.
            Assert.Equal(0.0984, top.Thickness, 6);
            SurfaceInfo bottom = GCLSlabOperation.GetFloorSurfaceInfo(data.Get(120), true).Single();
            Assert.Equal(SurfaceType.Ceiling, bottom.Style);
            Assert.Equal("抹灰", bottom.Name);
            Assert.Equal(0.5577, GCLSlabOperation.GetSlabTickness(data.Get(120)), 6);
            // The full slab is 0.5577 ft (170 mm), and with true it is 0.3937 ft (120 mm).
            // FaceUtils.GetThickness gives these same two figures in millimetres below.
            Assert.Equal(0.3937, GCLSlabOperation.GetSlabTickness(data.Get(120), true), 6);
            // The top face's highest vertex is at 10 ft, the slab's top.
            Assert.Equal(10, GCLSlabOperation.GetTopFaces(data.Get(120)).Single().Triangulate().Vertices.Max(p => p.Z), 6);

            Assert.Equal(120, GCLSlabOperation.GetHostFloor(data.Get(121), data).Id.IntegerValue);
            // Finish 121 finds slab 120 as its host floor, and 122 finds none.
            Assert.Null(GCLSlabOperation.GetHostFloor(data.Get(122), data));
            // The model holds no raft or pile cap to host a pit.
            Assert.Null(GCLOtherOperation.GetSumpHost(data.Get(122), data));

            Assert.False(GCLSlabOperation.IsSlabAbnormitySolid(data.Get(120)));
            Assert.True(GCLSlabOperation.IsSlabAbnormitySolid(data.Get(123)));
        }

        [Fact]
        public void SolidAndFaceUtilsMeasureSlabs()
        {
            RevitData data = OperationModel.Open("ops-slabs.xml");

            Assert.False(NORMERIXSolidUtils.IsSlabAbnormitySolid(data.Get(120)));
            Assert.True(NORMERIXSolidUtils.IsSlabAbnormitySolid(data.Get(124)));
            // The lowest point of slab 120 is its 10 ft top less its 0.5577 ft thickness.
            Assert.Equal(10 - 0.5577, NORMERIXSolidUtils.GetSolidMinElev(data.Get(120)), 6);
            Assert.Equal(9.2, NORMERIXSolidUtils.GetSolidMinElev(data.Get(124)), 6);

            Assert.Equal(170, FaceUtils.GetThickness(data.Get(120)));
            Assert.Equal(120, FaceUtils.GetThickness(data.Get(120), null, true));
            // 3.048 is the 10 ft top expressed in metres (10 × 0.3048).
            Assert.Equal(3.048, FaceUtils.GetTopElev(data.Get(120)), 6);
            Assert.True(FaceUtils.JudgeSurfaceAndFloorIntersect(data.Get(121), new[] { data.Get(120) }));
            Assert.False(FaceUtils.JudgeSurfaceAndFloorIntersect(data.Get(122), new[] { data.Get(120) }));
            // Finish 121 over slab 120, each placed by its own transform: moved apart, and both turned half round.
            Assert.False(FaceUtils.JudgeSurfaceAndFloorProject(data.Get(121), Transform.Identity, data.Get(120), Transform.CreateTranslation(new XYZ(30, 0, 0))));
            Transform turned = Transform.CreateRotationAtPoint(XYZ.BasisZ, System.Math.PI, new XYZ(10, 10, 0));
            // Turning both by the same half turn keeps their relative place, so the overlap in
            // plan remains.
            Assert.True(FaceUtils.JudgeSurfaceAndFloorProject(data.Get(121), turned, data.Get(120), turned));
        }
    }
}
