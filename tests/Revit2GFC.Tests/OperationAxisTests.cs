using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;

namespace Revit2GFC.Tests
{
    public class OperationAxisTests
    {
        private static string[] Names(IEnumerable<AxisDataItem> items) => items.Select(i => i.axisName).ToArray();

        private static double[] Distances(IEnumerable<AxisDataItem> items) => items.Select(i => System.Math.Round(i.distance, 3)).ToArray();

        [Fact]
        public void AxisExporterFindsTheRectangularSystemAndAxisUtilsGivesItsData()
        {
            RevitData data = OperationModel.Open("ops-axis.xml");
            var exporter = new AxisExporter(data.Document);

            GfcAxis axis = exporter.LineAxisArray.Single();
            var verDatas = new List<AxisDataItem>();
            var horDatas = new List<AxisDataItem>();
            double offsetAngle = 1, axisAngle = 0;
            UV insertPt = null;
            AxisUtils.AnalysisLineAxisData(axis, ref verDatas, ref horDatas, ref offsetAngle, ref axisAngle, ref insertPt);

            // Lines across go to horDatas, lines up to verDatas, each with the spacing (mm) to the next,
            // whichever way A, the first line across, was drawn.
            Assert.Equal(new[] { "A", "B" }, Names(horDatas));
            // Letters that read like digits become those digits.
            Assert.Equal("210", AxisUtils.GetCorrectAxisName("ZIO"));
            Assert.Equal(new double[] { 9144, int.MinValue }, Distances(horDatas));
            Assert.Equal(new[] { "1", "2", "3" }, Names(verDatas));
            Assert.Equal(new double[] { 6096, 9144, int.MinValue }, Distances(verDatas));
            // The bubble is at each grid's end; grid 3 is drawn the other way.
            Assert.Equal(new[] { 1, 1, 2 }, verDatas.Select(d => d.axisNoPos));
            Assert.Equal(90, axisAngle, 6);
            Assert.Equal(0, offsetAngle, 6);
            Assert.Equal(0, insertPt.U, 6);
            Assert.Equal(0, insertPt.V, 6);

            // 1/A lies inside the system; 1/1 runs out of it across A, which is then an axis to label.
            var labelGrids = new List<Element>();
            var unLabelGrids = new List<Element>();
            exporter.GetAssistAxisList(ref labelGrids, ref unLabelGrids);
            Assert.Equal(new[] { "1/1", "1/A", "P1", "P2", "P3", "R1", "R2" }, labelGrids.Select(g => g.Name).OrderBy(n => n));
            Assert.Equal(new[] { "A" }, unLabelGrids.Select(g => g.Name));
        }

        [Fact]
        public void AnalysisPolarAxisDataGivesRadiiAndAngles()
        {
            RevitData data = OperationModel.Open("ops-axis.xml");
            List<Grid> Grids(params string[] names) =>
                names.Select(n => new FilteredElementCollector(data.Document).OfClass(typeof(Grid)).Cast<Grid>().Single(g => g.Name == n)).ToList();
            var axis = new GfcAxis(Grids("R2", "R1"), Grids("P3", "P1", "P2"), AxisType.ePolarAxis);

            var verDatas = new List<AxisDataItem>();
            var horDatas = new List<AxisDataItem>();
            double startAngle = 1;
            UV insertPt = null;
            AxisUtils.AnalysisPolarAxisData(axis, ref verDatas, ref horDatas, ref startAngle, ref insertPt);

            // Arcs inside out, each with its step in radius (mm); radial lines by angle, each with the angle to the next.
            Assert.Equal(new[] { "", "R1", "R2" }, Names(horDatas));
            Assert.Equal(new double[] { int.MinValue, 3048, 4572 }, Distances(horDatas));
            Assert.Equal(new[] { "P1", "P2", "P3" }, Names(verDatas));
            Assert.Equal(new double[] { 60, 30, int.MinValue }, Distances(verDatas));
            Assert.Equal(0, startAngle, 6);
            Assert.Equal(200 * 304.8, insertPt.U, 3);
            Assert.Equal(0, insertPt.V, 3);
        }
    }
}
