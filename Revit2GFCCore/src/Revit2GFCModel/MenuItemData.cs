using Autodesk.Revit.UI;

namespace Revit2GFCModel
{
    /// <summary>
    /// A ribbon item the add-in created (Item, set when the ribbon is built) and whether the
    /// item has been set up for the open document.
    /// </summary>
    public class MenuItemData
    {
        public RibbonItem Item { get; set; }

        public bool IsSetted { get; set; }
    }
}
