// Stand-in for Autodesk.Revit.DB.Level (Revit API): a named elevation (attribute "elevation", feet).
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        private double elevation;

        public double Elevation
        {
            get => elevation;
            set
            {
                double old = elevation;
                Document?.Change(this, () => elevation = old, "LEVEL_ELEV");
                elevation = value;
            }
        }

        internal override void ReadData(XElement node) => elevation = ModelFile.Attr(node, "elevation", 0);

        internal override void WriteData(XElement node) => node.Add(new XAttribute("elevation", ModelFile.F(elevation)));
    }
}
