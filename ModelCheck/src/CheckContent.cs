/*
 * Describes one check kind, taking its description and display text from CheckKindUtil;
 * CreateContents turns integer kind codes into such entries.
 */
using System.Collections.Generic;

namespace ModelCheck
{
    public class CheckContent
    {
        public CheckContent(CheckKind kind)
        {
            CheckKind = kind;
            Descript = CheckKindUtil.ToDescript(kind);
            Content = CheckKindUtil.ToString(kind);
        }

        public static List<CheckContent> CreateContents(IEnumerable<int> kinds)
        {
            List<CheckContent> contents = new List<CheckContent>();
            foreach (int kind in kinds)
            {
                // Codes outside 0 to 18 are skipped, so the input 3, 25, -1 yields a single entry
                // for kind 3.
                if (kind < 0 || kind > 18) { continue; }
                else
                    contents.Add(new CheckContent((CheckKind)kind));
            }
            return contents;
        }

        public CheckKind CheckKind { get; set; }
        public string Descript { get; set; }
        public string Content { get; set; }
    }
}
