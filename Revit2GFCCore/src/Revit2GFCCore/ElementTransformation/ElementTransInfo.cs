namespace Revit2GFCCore.ElementTransformation
{
    /// <summary>
    /// The mapping of one family type to the cost model: category, type, concrete grade and the
    /// Revit material it was read from. IsTrans is set when the user confirmed it in the export
    /// settings.
    /// </summary>
    public class ElementTransInfo
    {
        public string NormerixCategory { get; set; } = "";

        public string NormerixType { get; set; } = "";

        public string ConcGrade { get; set; } = "";

        public string OriginalMaterial { get; set; } = "";

        public bool IsTrans { get; set; }
    }
}
