/*
 * Declares enumerations for section shape, surface category and wall section kind, each with
 * explicit integer values counting up from zero.
 */
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public enum SectionType
    {
        eRect = 0,
        eCircle = 1,
        ePoly = 2,
        eOther = 3,
    }

    public enum SurfaceType
    {
        Finish = 0,
        Insulation = 1,
        FloorFinish = 2,
        Ceiling = 3,
        Roof = 4,
    }

    public enum WallSectionType
    {
        NormalWall = 0,   //!< NormalWall 
        ArchWall = 1,   //!< 弧形墙
        AbnormitySectionWall = 2, //!<异形墙
        TiltWall = 3,   //!<斜墙
    }
}
