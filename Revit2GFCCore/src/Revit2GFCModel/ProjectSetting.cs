namespace Revit2GFCModel
{
    /// <summary>
    /// Defaults of the project page, and whether the project settings changed in this session.
    /// The three grades are indexes of the page's combo boxes (框架结构, 三级抗震, 7度); heights
    /// are in metres.
    /// </summary>
    public static class ProjectSetting
    {
        public static int ProjectType { get; set; } = 0;

        public static int StructureType { get; set; } = 0;

        public static int AseismicGrade { get; set; } = 3;

        public static int ProtectedIntensity { get; set; } = 1;

        public static double EavesHeight { get; set; } = 35;

        public static double GroundElev { get; set; } = -0.3;

        public static bool IsChanged { get; set; } = false;
    }
}
