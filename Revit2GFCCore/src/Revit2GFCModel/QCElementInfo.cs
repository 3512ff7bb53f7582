using System;
using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// One cost-model category of the export tree with its types (Detail). Two infos are equal
    /// when their categories are, ignoring case.
    /// </summary>
    public class QCElementInfo
    {
        public string Category { get; set; } = "";

        public List<QCElementDetail> Detail { get; } = new List<QCElementDetail>();

        public override bool Equals(object obj)
        {
            QCElementInfo other = obj as QCElementInfo;
            return other != null && string.Equals(Category, other.Category, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Category ?? "");
        }
    }
}
