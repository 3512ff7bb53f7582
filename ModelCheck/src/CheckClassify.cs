/*
 * Named group of check results, stored in a set using CheckResultComparer so equal results are
 * kept once; ToString shows the name with its count.
 */
using System.Collections.Generic;

namespace ModelCheck
{
    public class CheckClassify
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return "" + Name + "(Total " + Results.Count.ToString() + ")";
        }

        public HashSet<CheckResult> Results => results;

        private HashSet<CheckResult> results = new HashSet<CheckResult>(CheckResultComparer.Comparer);
    }
}
