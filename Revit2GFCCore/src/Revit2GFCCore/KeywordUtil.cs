using System;
using System.Collections.Generic;
using System.Linq;
using Revit2GFCModel;

namespace Revit2GFCCore
{
    /// <summary>
    /// Matches a family type against the keyword rules (RevitModel.KeywordTableGTJ). A keyword
    /// of two or more characters matches the type, family and additional names (an MEP system)
    /// it occurs in; any keyword matches the category whose name it equals. Case is ignored.
    /// Name matches win over the category match, which is the fallback; among them the longest
    /// keyword wins, then the type name before the family name before the additional names,
    /// then the rule listed first. So a one-character keyword such as "墙" names a category and
    /// is not found in a door family called "单扇-与墙齐".
    /// </summary>
    public static class KeywordUtil
    {
        public static string GetNORMERIXType(string categoryName, string familyName, string typeName, string[] additionalClasses)
        {
            string best = "";
            int bestScore = 0;
            int bestRank = int.MaxValue;
            foreach (var match in Matches(categoryName, familyName, typeName, additionalClasses))
            {
                if (match.Item2 > bestScore || (match.Item2 == bestScore && match.Item3 < bestRank))
                {
                    best = match.Item1;
                    bestScore = match.Item2;
                    bestRank = match.Item3;
                }
            }
            return best;
        }

        /// <summary>
        /// Every cost-model type with a keyword matching the names.
        /// </summary>
        internal static HashSet<string> GetMatchedTypes(string categoryName, string familyName, string typeName, string[] additionalClasses)
        {
            return new HashSet<string>(Matches(categoryName, familyName, typeName, additionalClasses).Select(match => match.Item1));
        }

        /// <summary>
        /// (type, score, rank) for each matching keyword: a name match scores the keyword's
        /// length, the category match 1; rank 0 is the category, 1 the type name, 2 the family
        /// name, 3 and on the additional names.
        /// </summary>
        private static IEnumerable<Tuple<string, int, int>> Matches(string categoryName, string familyName, string typeName, string[] additionalClasses)
        {
            string[] names = new[] { typeName, familyName }.Concat(additionalClasses ?? new string[0]).ToArray();
            foreach (HashSet<KeywordConfig> configs in RevitModel.Current().KeywordTableGTJ.Values)
            {
                foreach (KeywordConfig config in configs)
                {
                    foreach (string word in config.Keywords)
                    {
                        string keyword = (word ?? "").Trim();
                        if (keyword.Length == 0)
                        {
                            continue;
                        }
                        if (string.Equals(keyword, (categoryName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            yield return Tuple.Create(config.NORMERIXType, 1, 0);
                        }
                        for (int i = 0; i < names.Length && keyword.Length > 1; i++)
                        {
                            if (!string.IsNullOrEmpty(names[i]) && names[i].IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                yield return Tuple.Create(config.NORMERIXType, keyword.Length, i + 1);
                            }
                        }
                    }
                }
            }
        }
    }
}
