using System.Collections.Generic;

namespace Revit2GFCModel
{
    /// <summary>
    /// Compares export categories as QCElementInfo.Equals does.
    /// </summary>
    public static class QCElementInfoComparer
    {
        public static readonly IEqualityComparer<QCElementInfo> Comparer = EqualityComparer<QCElementInfo>.Default;
    }
}
