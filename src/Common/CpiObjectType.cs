namespace CPIXML.Model.Common
{
    /// <summary>
    /// The kind of an exported object or container. Container names and external ids are built
    /// from the member names, and CPIPOINT, SPHERE, CUBE and Tree are matched by name against
    /// ExportablePointType, so the spelling matters.
    /// </summary>
    public enum CpiObjectType
    {
        // First, so an object whose type was never set writes no geometry.
        Points,
        Lines,
        Parcels,
        Hatches,
        Alignments,
        Surfaces,
        Corridors,
        PipeNetworks,
        Structures,
        Pipes,
        PressurePipeNetwork,
        Appurtenance,
        PressureFitting,
        PressurePipe,
        Solids,
        Blocks,
        BlockCPIPoint,
        GIS,
        GISLine,
        GISCPIPoint,
        CPIPOINT,
        SPHERE,
        CUBE,
        Tree,
    }
}
