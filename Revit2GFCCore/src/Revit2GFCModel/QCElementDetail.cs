using System;
using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// One cost-model type of the export tree: the family types mapped to it, each with its
    /// check state. Two details are equal when their names are, ignoring case.
    /// </summary>
    public class QCElementDetail
    {
        public string Name { get; set; } = "";

        public Dictionary<FamilyTag, bool> Tag { get; } = new Dictionary<FamilyTag, bool>(FamilyTagComparer.Comparer);

        public override bool Equals(object obj)
        {
            QCElementDetail other = obj as QCElementDetail;
            return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? "");
        }
    }
}
