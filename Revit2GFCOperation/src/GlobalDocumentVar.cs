/*
 * Static tables keyed by integer hold wall extension lists, split-wall lists, curtain geometry and
 * sump extension data, and every caller in the process shares the same instances.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public class GlobalDocumentVar
    {
        public static Dictionary<int, IList<WallExtend>> curWallExtendTable = new Dictionary<int, IList<WallExtend>>();
        public static Dictionary<int, IList<SplitWallExtend>> curSplitWallTable = new Dictionary<int, IList<SplitWallExtend>>();
        public static Dictionary<int, GeometryElement> curCurtainSolidTable = new Dictionary<int, GeometryElement>();
        public static Dictionary<int, SumpExtend> curSumpHostExtendTable = new Dictionary<int, SumpExtend>();

        /// <summary>
        /// Empties all four tables in place, so entries stored earlier are not found by later
        /// lookups.
        /// </summary>
        public static void ClearDatas()
        {
            curWallExtendTable.Clear();
            curSplitWallTable.Clear();
            curSumpHostExtendTable.Clear();
            curCurtainSolidTable.Clear();
        }
    }
}
