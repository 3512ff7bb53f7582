namespace Revit2GFCModel
{
    /// <summary>
    /// Sub-keyword groups for the same cost-model type are one group (SubKeywordConfig.Equals).
    /// </summary>
    public class SubKeywordConfigComparer : EqualsComparer<SubKeywordConfig>
    {
        public static SubKeywordConfigComparer Comparer = new SubKeywordConfigComparer();
    }
}
