/*
 * Tests how the foundation operations read independent footings, strip footings, sumps and pile
 * caps from one sample model, or refuse them as abnormal. IsAbnormality and IsSumpAbnormality
 * report their readings through ref arguments that are shared across calls, so each check reads
 * the latest element's values. GetSumpHost and GetHostFloor search the model's RevitData for a
 * hosting element and return null when they find none.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationFoundationTests
    {
        private static double[][] Rounded(List<List<double>> info) => info.Select(l => l.Select(v => System.Math.Round(v, 6)).ToArray()).ToArray();

        [Fact]
        public void IsAbnormalityReadsFrustumAndSteppedFootings()
        {
            RevitData data = OperationModel.Open("ops-foundations.xml");
            var info = new List<List<double>>();
            int type = -1;

            // A frustum over a plinth: widths and lengths at the bottom and top of the slope, plinth height, slope height, base.
            Assert.False(FoundationOperation.IsAbnormality(data.Get(100), ref info, ref type));
            Assert.Equal(1, type);
            // Worked through: the base is at -3, the 1.5 high plinth takes it to -1.5, and the 1.5
            // high slope tops out at 0. The slope narrows from 6 by 6 to 3 by 3.
            Assert.Equal(new[] { new double[] { 6, 6, 3, 3, 1.5, 1.5, -3 } }, Rounded(info));
            // Two steps, top down: length, width, height, base.
            Assert.False(FoundationOperation.IsAbnormality(data.Get(101), ref info, ref type));
            Assert.Equal(0, type);
            // The steps stack: the upper one, 1 high on a base at -1, reaches 0, and the lower
            // one, 1 high on a base at -2, reaches -1, the upper step's base. Info holds just
            // these two entries after the earlier frustum call, so the call replaces its list
            // rather than appending to it.
            Assert.Equal(new[] { new double[] { 3, 3, 1, -1 }, new double[] { 6, 6, 1, -2 } }, Rounded(info));
            Assert.True(FoundationOperation.IsAbnormality(data.Get(102), ref info, ref type));
            // Steps whose upper one cannot be read are not a standard footing.
            Assert.True(FoundationOperation.IsAbnormality(data.Get(103), ref info, ref type));
        }

        [Fact]
        public void StripFootingsAndSumpsAreReadOrRefused()
        {
            RevitData data = OperationModel.Open("ops-foundations.xml");
            var faces = new List<PlanarFace>();
            var heights = new List<double>();

            var strip = new LineEdoProperty();
            Assert.False(FoundationOperation.IsStripFDAbnormality(data.Get(110), strip, ref faces, ref heights));
            // One height per returned face (0 and 1), with the strip's actual curve 20 ft long at
            // the bottom elevation of -2.
            Assert.Equal(new[] { 0.0, 1.0 }, heights.Select(h => System.Math.Round(h, 6)));
            Assert.Equal(20, strip.ActualCurve.Length, 6);
            Assert.Equal(-2, strip.ActualCurve.GetEndPoint(0).Z, 6);
            // Strip 111 is refused. A fresh LineEdoProperty is passed, but faces and heights are
            // reused from the call above.
            Assert.True(FoundationOperation.IsStripFDAbnormality(data.Get(111), new LineEdoProperty(), ref faces, ref heights));

            SumpParam sump = null;
            Assert.False(FoundationOperation.IsSumpAbnormality(data.Get(120), ref sump));
            Assert.Equal(2, sump.BottomSlabThick, 6);
            Assert.Equal(-2, sump.SlabTopElev, 6);
            // 914 mm is 3 ft (3 × 304.8 = 914.4, truncated), on all four sides for both the
            // outside and the bottom widths.
            Assert.Equal(new double[] { 914, 914, 914, 914 }, sump.Outside);
            Assert.Equal(new double[] { 914, 914, 914, 914 }, sump.BottomWide);
            // The insertion point sits at the slab top elevation of -2, the same value as
            // SlabTopElev.
            Assert.True(sump.InsertPt.IsAlmostEqualTo(new XYZ(0, 50, -2)));
            Assert.False(FoundationOperation.IsEdgeSump(sump.Outside, sump.BottomWide));
            Assert.False(FoundationOperation.IsSumpAbnormality(data.Get(121), ref sump));
            // IsEdgeSump is judged from the Outside and BottomWide arrays alone: sump 120's equal
            // sides give false, while sump 121's give true.
            Assert.True(FoundationOperation.IsEdgeSump(sump.Outside, sump.BottomWide));
            Assert.True(FoundationOperation.IsSumpAbnormality(data.Get(122), ref sump));
        }

        [Fact]
        public void PileCapsAndPitHosts()
        {
            RevitData data = OperationModel.Open("ops-foundations.xml");
            PlanarFace face = null;
            Transform transform = Transform.Identity;
            double height = 0;

            Assert.False(GCLPileCapOperation.IsAbnormality(data.Get(200), ref face, ref transform, ref height));
            // Height 3 with the face at Z = -3, so the cap runs from -3 up to 0. The section reads
            // as a 6 by 4 rectangle.
            Assert.Equal(3, height, 6);
            Assert.Equal(-3, face.Origin.Z, 6);
            RectSection rect = (RectSection)GCLPileCapOperation.GetSectionByFace(face, Transform.Identity);
            Assert.Equal(6, rect.Width, 6);
            Assert.Equal(4, rect.Height, 6);
            // For cap 201, called with the extra true argument, the returned face lies at Z = 0.
            Assert.False(GCLPileCapOperation.IsAbnormality(data.Get(201), ref face, ref transform, ref height, true));
            Assert.Equal(0, face.Origin.Z, 6);
            PolySection pentagon = GCLPileCapOperation.GetSectionByFace(face, Transform.Identity);
            Assert.IsNotType<RectSection>(pentagon);
            // A five-edged outline, so the section is a general PolySection rather than a
            // RectSection.
            Assert.Equal(5, pentagon.Edges.Size);
            Assert.True(GCLPileCapOperation.IsAbnormality(data.Get(202), ref face, ref transform, ref height));

            // Pit 130 finds 131 as its host in the RevitData given, while pit 132 finds none.
            Assert.Equal(131, GCLOtherOperation.GetSumpHost(data.Get(130), data).Id.IntegerValue);
            Assert.Null(GCLOtherOperation.GetSumpHost(data.Get(132), data));
            // The model holds no cast-in-place slab.
            Assert.Null(GCLSlabOperation.GetHostFloor(data.Get(200), data));
        }
    }
}
