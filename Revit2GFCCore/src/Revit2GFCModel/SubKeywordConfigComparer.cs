using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// Sub-keyword groups for the same cost-model type are one group (SubKeywordConfig.Equals).
    /// </summary>
    public static class SubKeywordConfigComparer
    {
        public static readonly IEqualityComparer<SubKeywordConfig> Comparer = EqualityComparer<SubKeywordConfig>.Default;
    }
}
