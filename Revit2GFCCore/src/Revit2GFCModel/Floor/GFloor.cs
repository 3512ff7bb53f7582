using System.Collections.Generic;

namespace Revit2GFCModel.Floor
{
    /// <summary>
    /// A storey of the cost model, built from a Revit level (RevitId) or, for the foundation
    /// storey below the lowest level, from none. Elevation and Height are in metres. Two floors
    /// are the same floor when their RevitId and Description agree.
    /// </summary>
    public class GFloor
    {
        /// <summary>
        /// Compares floors as Equals does.
        /// </summary>
        public static readonly IEqualityComparer<GFloor> FloorComparer = EqualityComparer<GFloor>.Default;

        internal GFloor(int revitId, string description, double elevation, double height)
        {
            RevitId = revitId;
            Description = description ?? "";
            Elevation = elevation;
            Height = height;
        }

        public int RevitId { get; private set; }

        public string Description { get; private set; }

        public double Elevation { get; private set; }

        public double Height { get; private set; }

        public bool FirstFloor { get; set; }

        public bool ExportElement { get; set; } = true;

        /// <summary>
        /// Sorts floors from the highest to the lowest.
        /// </summary>
        public static int OrderByBigger(GFloor left, GFloor right)
        {
            return right.Elevation.CompareTo(left.Elevation);
        }

        public string ToDescript()
        {
            return string.Format("{0}({1:0.###}m)", Description, Elevation);
        }

        public override bool Equals(object obj)
        {
            GFloor other = obj as GFloor;
            return other != null && RevitId == other.RevitId && string.Equals(Description, other.Description);
        }

        public override int GetHashCode()
        {
            return RevitId;
        }
    }
}
