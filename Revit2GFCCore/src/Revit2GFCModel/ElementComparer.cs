using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit2GFCModel
{
    /// <summary>
    /// Two element objects are the same element when they have the same id in the same
    /// document. Being an IEqualityComparer of Element it also serves sets of its subclasses
    /// (MEPCurve, FamilyInstance).
    /// </summary>
    public class ElementComparer : IEqualityComparer<Element>
    {
        public static ElementComparer Comparer = new ElementComparer();

        public bool Equals(Element x, Element y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.Id.IntegerValue == y.Id.IntegerValue && x.Document.Equals(y.Document);
        }

        public int GetHashCode(Element obj)
        {
            return obj.Id.IntegerValue;
        }

        /// <summary>
        /// Removes the matching elements from a set. The set is refilled with the elements it
        /// keeps, so an element that is no longer valid (deleted) is never hashed.
        /// </summary>
        internal static void RemoveWhere<T>(HashSet<T> set, Func<T, bool> match) where T : Element
        {
            if (!set.Any(match))
            {
                return;
            }
            List<T> kept = set.Where(e => !match(e)).ToList();
            set.Clear();
            set.UnionWith(kept);
        }
    }
}
