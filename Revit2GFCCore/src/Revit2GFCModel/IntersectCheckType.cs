namespace Revit2GFCModel
{
    /// <summary>
    /// Which partly overlapping elements of one cost-model type the overlap check reports.
    /// </summary>
    public enum IntersectCheckType
    {
        /// <summary>every overlap</summary>
        IntersectCheck,
        /// <summary>overlaps of parallel elements</summary>
        ParallelCheck,
        /// <summary>overlaps of perpendicular elements</summary>
        PerpendicularCheck,
        /// <summary>overlaps of parallel elements, and of elements without a location line</summary>
        ParallelAndPerpendicularCheck
    }
}
