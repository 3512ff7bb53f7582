using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// A cost-model category (墙, 板, …) with its types; a type's value is true when the type
    /// carries a concrete grade (a material).
    /// </summary>
    public class NORMERIXElementCategory
    {
        public string Category { get; set; } = "";

        public Dictionary<string, bool> SubCategory { get; } = new Dictionary<string, bool>();
    }
}
