namespace Revit2GFCControls
{
    /// <summary>
    /// One row of the export report's statistics: a cost-model type with its category, how many
    /// of its elements were exported, how many failed and how many were of abnormal shape.
    /// </summary>
    public class ExportCountInfo
    {
        public string Category { get; set; } = "";

        public string Name { get; set; } = "";

        public int Count { get; set; }

        public int FailedCount { get; set; }

        public int AbnormalityCount { get; set; }
    }
}
