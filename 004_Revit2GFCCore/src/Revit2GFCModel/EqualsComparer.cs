using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// Compares objects by their own Equals and GetHashCode; null equals only null.
    /// </summary>
    public class EqualsComparer<T> : IEqualityComparer<T> where T : class
    {
        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.Equals(y);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }
}
