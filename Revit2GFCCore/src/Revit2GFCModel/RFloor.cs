using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit2GFCModel
{
    /// <summary>
    /// A Revit level as the floor pages and the model check show it. Elevation is in feet, in
    /// the host's coordinates (a linked model's transform already applied).
    /// </summary>
    public class RFloor
    {
        internal RFloor(Level level, double elevation)
        {
            Name = level.Name;
            Id = level.Id.IntegerValue;
            Elevation = elevation;
            // A level without the flag counts as a building story, as Revit creates levels.
            Parameter building = level.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
            IsBuildLevel = building == null || building.AsInteger() != 0;
            Parameter structural = level.get_Parameter(BuiltInParameter.LEVEL_IS_STRUCTURAL);
            IsStructureLevel = structural != null && structural.AsInteger() != 0;
        }

        public string Name { get; private set; }

        public int Id { get; private set; }

        public double Elevation { get; private set; }

        public bool IsBuildLevel { get; private set; }

        public bool IsStructureLevel { get; private set; }

        public bool Selected { get; set; } = true;

        /// <summary>
        /// The levels of a document, lowest first, with their elevations taken through the
        /// document's transform into the host's coordinates.
        /// </summary>
        internal static List<RFloor> Collect(Document document, Transform transform)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>()
                .Select(level => new RFloor(level, transform.OfPoint(new XYZ(0, 0, level.Elevation)).Z))
                .OrderBy(floor => floor.Elevation)
                .ToList();
        }
    }
}
