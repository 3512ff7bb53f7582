/*
 * Holds a wall together with the solids and faces matched to one of its outline loops;
 * SplitParaWallExtend adds split pieces and openings.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Revit2GFCOperation
{
    public class SplitWallExtend
    {
        public List<Solid> Bodys
        {
            get;set;
        }

        public List<Face> Faces
        {
            get;set;
        }

        public Wall Wall
        {
            get;set;
        }
    }
}
