using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// One keyword rule: a family type whose names match one of the Keywords (KeywordUtil)
    /// becomes NORMERIXType. EditWords are the keywords a user added. Rules for the same type
    /// are equal.
    /// </summary>
    public class KeywordConfig
    {
        public string NORMERIXType { get; set; } = "";

        public HashSet<string> Keywords { get; } = new HashSet<string>();

        public HashSet<string> EditWords { get; } = new HashSet<string>();

        public override bool Equals(object obj)
        {
            KeywordConfig other = obj as KeywordConfig;
            return other != null && string.Equals(NORMERIXType, other.NORMERIXType);
        }

        public override int GetHashCode()
        {
            return (NORMERIXType ?? "").GetHashCode();
        }
    }
}
