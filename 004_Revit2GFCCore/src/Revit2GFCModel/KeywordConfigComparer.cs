namespace Revit2GFCModel
{
    /// <summary>
    /// Rules for the same cost-model type are one rule (KeywordConfig.Equals).
    /// </summary>
    public class KeywordConfigComparer : EqualsComparer<KeywordConfig>
    {
        public static KeywordConfigComparer Comparer = new KeywordConfigComparer();
    }
}
