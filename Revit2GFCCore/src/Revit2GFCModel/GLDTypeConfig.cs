using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// The cost-model types that the family types of one Revit category are mapped to.
    /// </summary>
    public class GLDTypeConfig
    {
        public string CategoryName { get; set; } = "";

        public List<string> GLDTypes { get; } = new List<string>();
    }
}
