using System.Collections.Generic;
using Revit2GFCModel.Floor;

namespace RevitExport.GMP
{
    /// <summary>
    /// The floors the elements are assigned to in the current export (set by init).
    /// </summary>
    public class GFloorManager
    {
        private static GFloorManager instance = null;

        public static GFloorManager Instance()
        {
            if (instance == null)
            {
                instance = new GFloorManager();
            }
            return instance;
        }

        public List<GFloor> GFloors { get; } = new List<GFloor>();

        public void init(List<GFloor> floors)
        {
            GFloors.Clear();
            GFloors.AddRange(floors);
        }
    }
}
