using System;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationOpeningTests
    {
        [Fact]
        public void OpeningOperationReadsTheSectionsOfDoorsWindowsAndOpenings()
        {
            RevitData data = OperationModel.Open("ops-openings.xml");
            FamilyInstance Instance(int id) => (FamilyInstance)data.Get(id);

            // The door family's opening is a rectangle.
            RectSection door = (RectSection)OpeningOperation.GetSectionInfo(Instance(110));
            Assert.Equal(3, door.Width, 6);
            Assert.Equal(7, door.Height, 6);
            // The arched window's void: its outline from the middle of the sill, up to the crown.
            PolySection arch = OpeningOperation.GetSectionInfo(Instance(111));
            Assert.IsNotType<RectSection>(arch);
            Assert.Equal(4, arch.Edges.Size);
            Assert.Equal(4, arch.Profile.Count);
            var points = arch.BoundaryUV.SelectMany(p => p).ToList();
            Assert.Equal(-2, points.Min(p => p.U), 6);
            Assert.Equal(2, points.Max(p => p.U), 6);
            Assert.Equal(0, points.Min(p => p.V), 6);
            Assert.Equal(5, points.Max(p => p.V), 2);
            // A window without a family document falls back on its width and height.
            RectSection plain = (RectSection)OpeningOperation.GetPossibleSectionInfo(Instance(112));
            Assert.Equal(4.9213, plain.Width, 6);
            Assert.Equal(4.9213, plain.Height, 6);
            // So does a window whose family's opening has no host wall.
            RectSection unhosted = (RectSection)OpeningOperation.GetPossibleSectionInfo(Instance(115));
            Assert.Equal(3, unhosted.Width, 6);
            Assert.Equal(4, unhosted.Height, 6);

            Assert.False(OpeningOperation.GetWindowPlaceDir(Instance(111)));
            Assert.True(OpeningOperation.GetWindowPlaceDir(Instance(112)));

            RectSection hole = OpeningOperation.GetSectionInfo((Opening)data.Get(113));
            Assert.Equal(3, hole.Width, 6);
            Assert.Equal(4, hole.Height, 6);
            Assert.Throws<InvalidOperationException>(() => OpeningOperation.GetSectionInfo((Opening)data.Get(114)));
        }
    }
}
