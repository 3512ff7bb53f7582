using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// The system keywords of one trade (profession).
    /// </summary>
    public class ProfessionKeywordConfig
    {
        public string Profession { get; set; } = "";

        public HashSet<string> Keywords { get; } = new HashSet<string>();
    }
}
