/*
 * Describes one wall surface layer: its material name, layer kind, total thickness and placement
 * curve.
 */
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;

namespace Revit2GFCOperation
{
    //对应gfc中的图形表面，可以表示窗，门，开洞等信息
    public class SurfaceInfo
    {
        public string Name {get;set;}

        public SurfaceType Style { get; set; }

        public double Thickness { get; set; }
        
        public Curve Location;

        /// <summary>
        /// True means a usable layer, with Thickness at least 0.001.
        /// </summary>
        public bool Invalid()
        {
            if (Thickness < 0.001)
                return false;
            
            return true;
        }
    }
}
