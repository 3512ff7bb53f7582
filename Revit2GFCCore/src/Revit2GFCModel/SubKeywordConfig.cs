using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// The keywords of one cost-model type by sub-name: sub-name → comma-separated Revit
    /// keywords. EditWords are the sub-names a user added. Groups for the same type are equal.
    /// </summary>
    public class SubKeywordConfig
    {
        public string NORMERIXType { get; set; } = "";

        public Dictionary<string, string> Keywords { get; } = new Dictionary<string, string>();

        public HashSet<string> EditWords { get; } = new HashSet<string>();

        public override bool Equals(object obj)
        {
            SubKeywordConfig other = obj as SubKeywordConfig;
            return other != null && string.Equals(NORMERIXType, other.NORMERIXType);
        }

        public override int GetHashCode()
        {
            return (NORMERIXType ?? "").GetHashCode();
        }
    }
}
