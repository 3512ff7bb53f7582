namespace Revit2GFCCore
{
    /// <summary>
    /// Constants of the conversion. Only the two enums are named by the add-in's code (imported
    /// with "using static"); no member of them is used, so they have none.
    /// </summary>
    public static class GlobalConst
    {
        public enum ProxyType
        {
        }

        public enum MaterialLayerType
        {
        }
    }
}
