using System.ComponentModel;
using CPIXML.Model.Properties;

namespace CPIXML.Model.Export
{
    /// <summary>
    /// How a point (or a GIS point) is represented. padrão is the unset default. The names of
    /// CPIPOINT, SPHERE, CUBE and Tree equal the CpiObjectType names they are parsed into.
    /// </summary>
    public enum ExportablePointType
    {
        padrão,
        [LocalizedDescription("CPIPOINT")]
        CPIPOINT,
        [LocalizedDescription("SPHERE")]
        SPHERE,
        [LocalizedDescription("CUBE")]
        CUBE,
        [LocalizedDescription("Tree")]
        Tree,
        Dot,
    }

    /// <summary>
    /// How a block reference is represented. padrão is the unset default; None and padrão export
    /// the block as a CPI point, Explode as its exploded curves.
    /// </summary>
    public enum ExportableBlockType
    {
        padrão,
        None,
        [LocalizedDescription("Explode")]
        Explode,
        [LocalizedDescription("SPHERE")]
        SPHERE,
        [LocalizedDescription("Tree")]
        Tree,
    }

    /// <summary>
    /// The curve kinds LinesHandling collects.
    /// </summary>
    public enum LineType
    {
        Line,
        Polyline,
        Polyline2d,
        Polyline3d,
        Arc,
        Circle,
        Ellipse,
        FeatureLine,
    }

    /// <summary>
    /// The geometry of a GIS layer; the dialog compares a GIS family's Type with "Point".
    /// </summary>
    public enum GisType
    {
        Point,
        Line,
        Polygon,
    }

    /// <summary>
    /// A Description read from Properties/Resources under the given key, so that
    /// EnumExtensions.GetDescription returns the text the dialog shows.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey) : base(resourceKey)
        {
        }

        public override string Description => Resources.ResourceManager.GetString(DescriptionValue, Resources.Culture) ?? DescriptionValue;
    }
}
