using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// Rules for the same cost-model type are one rule (KeywordConfig.Equals).
    /// </summary>
    public static class KeywordConfigComparer
    {
        public static readonly IEqualityComparer<KeywordConfig> Comparer = EqualityComparer<KeywordConfig>.Default;
    }
}
