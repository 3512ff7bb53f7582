namespace Revit2GFCCore.ElementTransformation
{
    /// <summary>
    /// The mapping of one family type to the cost model: category, type, concrete grade and the
    /// Revit material it was read from. IsTrans is set when the user confirmed it in the export
    /// settings. GldCategory and GldType are other names of NormerixCategory and NormerixType.
    /// </summary>
    public class ElementTransInfo
    {
        public string NormerixCategory { get; set; } = "";

        public string NormerixType { get; set; } = "";

        public string GldCategory
        {
            get { return NormerixCategory; }
            set { NormerixCategory = value; }
        }

        public string GldType
        {
            get { return NormerixType; }
            set { NormerixType = value; }
        }

        public string ConcGrade { get; set; } = "";

        public string OriginalMaterial { get; set; } = "";

        public bool IsTrans { get; set; }
    }
}
