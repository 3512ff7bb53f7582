/*
 * Tests the beam and section-line operations on beams from one sample model, checking the location
 * curves, sections, heights and offsets they read. Each test reopens the model through
 * OperationModel.Open and looks elements up by id. The ref outputs of IsAbnormality are reused
 * from call to call, so each assertion reads what the latest call left there.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationBeamTests
    {
        [Fact]
        public void GCLBeamOperationTellsRectangularAndVaryingBeamsFromOthers()
        {
            RevitData data = OperationModel.Open("ops-beams.xml");
            Curve location = GCLBeamOperation.GetActualLocationCurve(null, data.Get(100));
            Assert.Equal(23, location.Length, 6);
            Assert.Equal(-1, location.GetEndPoint(0).X, 6);

            PlanarFace section = null;
            int height = 0;
            // Height comes back in whole millimetres: 600 here agrees with the 1.9685 ft section
            // height asserted below (1.9685 × 304.8 ≈ 600), and the face origin shares the curve's
            // start X of -1.
            Assert.False(GCLBeamOperation.IsAbnormality(data.Get(100), location, ref section, ref height, false));
            Assert.Equal(600, height);
            Assert.Equal(-1, section.Origin.X, 6);
            RectSection rect = (RectSection)GCLBeamOperation.GetSectionByFace(section, location);
            // 0.9843 ft is 300 mm (0.9843 × 304.8 ≈ 300), so the section is a 300 by 600 mm
            // rectangle.
            Assert.Equal(0.9843, rect.Width, 4);
            Assert.Equal(1.9685, rect.Height, 4);
            // Reversed, the section's outline runs back through the same corners.
            CurveLoop outline = section.GetEdgesAsCurveLoops().Single();
            CurveLoop reversed = GCLBeamOperation.ReverseCurves(section.GetEdgesAsCurveLoops().ToList()).Single();
            Assert.All(reversed.Zip(outline.Reverse(), (back, forth) => back.GetEndPoint(1).IsAlmostEqualTo(forth.GetEndPoint(0))), Assert.True);
            Assert.False(GCLBeamOperation.IsAbnormality(data.Get(102), ((LocationCurve)data.Get(102).Location).Curve, ref section, ref height, false));
            Assert.Equal(900, height);
            // Beam 101, given its own raw location curve, is the one reported abnormal, while 100
            // and 102 are read as normal.
            Assert.True(GCLBeamOperation.IsAbnormality(data.Get(101), ((LocationCurve)data.Get(101).Location).Curve, ref section, ref height, false));

            int length = 0, depth = 0;
            Assert.False(GCLBeamOperation.IsBeamHaunching(data.Get(100), ref length, ref depth));
            // Haunch length and depth come back in whole millimetres, and beam 100 is reported as
            // not haunched.
            Assert.True(GCLBeamOperation.IsBeamHaunching(data.Get(103), ref length, ref depth));
            Assert.Equal(457, length);
            Assert.Equal(150, depth);

            // The lintel host is looked up in the RevitData passed in, and a plain beam gets null.
            Assert.Equal(110, GCLBeamOperation.GetLintelBeamHost(data.Get(104), data).Id.IntegerValue);
            Assert.Null(GCLBeamOperation.GetLintelBeamHost(data.Get(100), data));
        }

        [Fact]
        public void SectionLineOperationFindsTheSectionAndTheAxisOffset()
        {
            RevitData data = OperationModel.Open("ops-beams.xml");
            LineEdoProperty Edo(int id)
            {
                var edo = new LineEdoProperty();
                Assert.False(SectionLineOperation.IsSectionLineAbnormity(data.Get(id), edo));
                return edo;
            }

            LineEdoProperty rect = Edo(100);
            double width = 0;
            // For the rectangular beam the axis offset is half the width it reports: 150 of 300
            // mm.
            Assert.Equal(150, SectionLineOperation.GetAxisOffset(data.Get(100), rect.SectionFace, rect.ActualCurves.Single(), ref width));
            Assert.Equal(300, width);

            LineEdoProperty tee = Edo(101);
            Curve axis = tee.ActualCurves.Single();
            Assert.Equal(10, axis.GetEndPoint(0).Z, 6);
            Assert.Equal(20, axis.Length, 6);
            // The tee section gives 250 of 500, again half its width, to within 0.1 mm.
            Assert.Equal(250, SectionLineOperation.GetAxisOffset(data.Get(101), tee.SectionFace, axis, ref width), 1);
            Assert.Equal(500, width, 1);
            PolySection section = GCLBeamOperation.GetSectionByFace(tee.SectionFace, axis);
            Assert.IsNotType<RectSection>(section);
            // Its outline has eight edges, so GetSectionByFace returns a general PolySection
            // rather than a RectSection.
            Assert.Equal(8, section.Edges.Size);
        }
    }
}
