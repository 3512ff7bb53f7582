namespace Revit2GFCModel
{
    /// <summary>
    /// Compares tags by name, id and system type (FamilyTag.Equals).
    /// </summary>
    public class FamilyTagComparer : EqualsComparer<FamilyTag>
    {
        public static FamilyTagComparer Comparer = new FamilyTagComparer();
    }
}
