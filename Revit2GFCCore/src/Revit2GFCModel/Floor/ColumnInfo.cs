namespace Revit2GFCModel.Floor
{
    /// <summary>
    /// One column of the floor-setting grid. Alignment, AutoSizeMode and SortMode hold the
    /// values of the Windows Forms enums DataGridViewContentAlignment,
    /// DataGridViewAutoSizeColumnMode and DataGridViewColumnSortMode.
    /// </summary>
    public class ColumnInfo
    {
        public string Name { get; internal set; } = "";

        public string HeaderText { get; internal set; } = "";

        public string ColumnType { get; internal set; } = "";

        public int Alignment { get; internal set; }

        public int AutoSizeMode { get; internal set; }

        public int SortMode { get; internal set; }

        public bool Visible { get; internal set; } = true;

        public int MinimumWidth { get; internal set; } = 5;

        public int Width { get; internal set; } = 100;

        public bool ReadOnly { get; internal set; }
    }
}
