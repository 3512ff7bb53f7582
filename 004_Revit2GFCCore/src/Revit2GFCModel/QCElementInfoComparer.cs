namespace Revit2GFCModel
{
    /// <summary>
    /// Compares export categories as QCElementInfo.Equals does.
    /// </summary>
    public class QCElementInfoComparer : EqualsComparer<QCElementInfo>
    {
        public static QCElementInfoComparer Comparer = new QCElementInfoComparer();
    }
}
