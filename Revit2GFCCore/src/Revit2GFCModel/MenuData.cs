namespace Revit2GFCModel
{
    /// <summary>
    /// The ribbon items whose state the add-in changes: the export button and the export report
    /// menu with its three stored reports.
    /// </summary>
    public static class MenuData
    {
        public static MenuItemData ExportBtn { get; } = new MenuItemData();

        public static MenuItemData ExportReport { get; } = new MenuItemData();

        public static MenuItemData ExportReport1 { get; } = new MenuItemData();

        public static MenuItemData ExportReport2 { get; } = new MenuItemData();

        public static MenuItemData ExportReport3 { get; } = new MenuItemData();
    }
}
