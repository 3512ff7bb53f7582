using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// Compares tags by name, id and system type (FamilyTag.Equals).
    /// </summary>
    public static class FamilyTagComparer
    {
        public static readonly IEqualityComparer<FamilyTag> Comparer = EqualityComparer<FamilyTag>.Default;
    }
}
