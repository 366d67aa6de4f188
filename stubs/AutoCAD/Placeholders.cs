// Stand-in for the host: namespaces that src/ imports but uses nothing from
// (Autodesk.AutoCAD.LayerManager, .GraphicsInterface, .DatabaseServices.Filters). Each holds one
// placeholder type, so that the using directives compile.

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>Placeholder: nothing in src/ uses it.</summary>
    public class LayerFilter { }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Placeholder: nothing in src/ uses it.</summary>
    public abstract class Drawable { }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Placeholder: nothing in src/ uses it.</summary>
    public class SpatialFilter { }
}
