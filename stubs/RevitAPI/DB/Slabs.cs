// Stand-in for Autodesk.Revit.DB.Floor, FloorType, Ceiling, CeilingType, CeilingAndFloor,
// SlabShapeEditor, RoofBase, FootPrintRoof, RoofType, SlabEdge and HostedSweep
// (Revit API). A floor is its profile at its level (plus offset) swept down by its type's
// thickness; a footprint roof and a ceiling are swept up; openings hosted on them are cut through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class FloorType : HostObjAttributes
    {
    }

    public class CeilingType : HostObjAttributes
    {
    }

    public class RoofType : HostObjAttributes
    {
    }

    /// <summary>Whether a floor's shape was edited point by point (attribute "shapeEdited").</summary>
    public class SlabShapeEditor
    {
        internal SlabShapeEditor(bool enabled) { IsEnabled = enabled; }

        public bool IsEnabled { get; }
    }

    public abstract class CeilingAndFloor : HostObject
    {
        internal override List<Solid> BuildSolids() => ExplicitSolids() ?? ProfileSolids();

        internal override IEnumerable<XYZ> ExtentPoints() => ProfilePoints();

        internal override void ReadData(XElement node) => ReadProfile(node);

        internal override void WriteData(XElement node) => WriteProfile(node);
    }

    public class Floor : CeilingAndFloor
    {
        private bool shapeEdited;

        public FloorType FloorType
        {
            get => Document?.GetElement(GetTypeId()) as FloorType;
            set => ChangeTypeId(value.Id);
        }

        public SlabShapeEditor SlabShapeEditor => new SlabShapeEditor(shapeEdited);

        /// <summary>The top: the level plus FLOOR_HEIGHTABOVELEVEL_PARAM.</summary>
        internal override double ProfileElevation => LevelElevation(levelId) + Size(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, 0);

        internal override double Sweep => -Thickness(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM);

        internal override void ReadData(XElement node)
        {
            base.ReadData(node);
            shapeEdited = (bool?)node.Attribute("shapeEdited") ?? false;
            // As in Revit, every floor has its type's thickness (read-only) and the structural flag.
            if (get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM) == null)
                AddParameter("厚度", BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, StorageType.Double, Thickness(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM), true);
            if (get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL) == null)
                AddParameter("结构", BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, StorageType.Integer, 0);
        }

        internal override void WriteData(XElement node)
        {
            if (shapeEdited) node.Add(new XAttribute("shapeEdited", "true"));
            base.WriteData(node);
        }
    }

    public class Ceiling : CeilingAndFloor
    {
        /// <summary>The underside: the level plus CEILING_HEIGHTABOVELEVEL_PARAM.</summary>
        internal override double ProfileElevation => LevelElevation(levelId) + Size(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM, 0);

        internal override double Sweep => Thickness(BuiltInParameter.CEILING_THICKNESS);
    }

    public abstract class RoofBase : HostObject
    {
        internal override List<Solid> BuildSolids() => ExplicitSolids() ?? ProfileSolids();

        internal override IEnumerable<XYZ> ExtentPoints() => ProfilePoints();

        internal override void ReadData(XElement node) => ReadProfile(node);

        internal override void WriteData(XElement node) => WriteProfile(node);

        public RoofType RoofType
        {
            get => Document?.GetElement(GetTypeId()) as RoofType;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                ChangeTypeId(value.Id);
            }
        }

        /// <summary>The base: the level plus ROOF_LEVEL_OFFSET_PARAM.</summary>
        internal override double ProfileElevation => LevelElevation(levelId) + Size(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM, 0);

        internal override double Sweep => Thickness(BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);
    }

    /// <summary>A roof on a footprint: the footprint at the base swept up by the thickness (a
    /// sloped roof gives its faces as explicit geometry).</summary>
    public class FootPrintRoof : RoofBase
    {
    }

    /// <summary>A profile swept along host edges; geometry from the model file.</summary>
    public class HostedSweep : HostObject
    {
    }

    public class SlabEdge : HostedSweep
    {
    }
}
