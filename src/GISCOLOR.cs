using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Serialization;
using Autodesk.Gis.Map.Platform;
using OSGeo.MapGuide;
using OSGeo.MapGuide.Schema.LayerDefinition;

/// <summary>
/// Holds separate WPF colours for fill, line and point display; all start as default (transparent
/// black).
/// </summary>
public class GISCOLOR
{
    private static readonly XmlSerializer FillSerializer = new XmlSerializer(typeof(FillType), new XmlRootAttribute("Fill"));
    private static readonly XmlSerializer StrokeSerializer = new XmlSerializer(typeof(StrokeType), new XmlRootAttribute("LineSymbolization2D"));
    private static readonly XmlSerializer MarkSerializer = new XmlSerializer(typeof(MarkSymbolType), new XmlRootAttribute("Mark"));

    /// <summary>
    /// Reads the colours from the layer's definition: Fill from the first area style's fill
    /// (AreaSymbolization2D/Fill ForegroundColor), Line from the first line style
    /// (LineSymbolization2D Color), Point from the first point style's mark fill
    /// (PointSymbolization2D/Mark/Fill ForegroundColor), which is also the Fill of a layer without
    /// an area fill. A part the definition lacks, or cannot be read, keeps the default colour.
    /// </summary>
    public GISCOLOR(MgLayerBase layer)
    {
        var resourceService = AcMapServiceFactory.GetService(MgServiceType.ResourceService) as MgResourceService;
        XDocument definition = XDocument.Parse(resourceService.GetResourceContent(layer.GetLayerDefinition()).ToString());

        var fill = Read<FillType>(FillSerializer, definition.Descendants("AreaSymbolization2D").Elements("Fill").FirstOrDefault());
        if (fill != null)
        {
            Fill = ToColor(fill.ForegroundColor, Fill);
        }

        var stroke = Read<StrokeType>(StrokeSerializer, definition.Descendants("LineSymbolization2D").FirstOrDefault());
        if (stroke != null)
        {
            Line = ToColor(stroke.Color, Line);
        }

        var mark = Read<MarkSymbolType>(MarkSerializer, definition.Descendants("PointSymbolization2D").Elements("Mark").FirstOrDefault());
        if (mark?.Fill != null)
        {
            Point = ToColor(mark.Fill.ForegroundColor, Point);
            // Points take their material from Fill, so a layer without an area fill gives them
            // the mark's fill colour there too.
            if (fill == null)
            {
                Fill = Point;
            }
        }
    }

    public Color Fill
    {
        get;
        set;
    }

    public Color Line
    {
        get;
        set;
    }

    public Color Point
    {
        get;
        set;
    }

    /// <summary>
    /// The element read into its schema class; null when there is no element or it does not
    /// match the schema.
    /// </summary>
    private static T Read<T>(XmlSerializer serializer, XElement element) where T : class
    {
        if (element == null)
        {
            return null;
        }
        try
        {
            using (var reader = element.CreateReader())
            {
                return (T)serializer.Deserialize(reader);
            }
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// A MapGuide colour, hex ARGB ("FF00FF00" is opaque green), as a WPF colour; anything else
    /// gives the fallback.
    /// </summary>
    private static Color ToColor(string argb, Color fallback)
    {
        if (!uint.TryParse(argb, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint value))
        {
            return fallback;
        }
        return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }
}
