namespace OSGeo.MapGuide.Schema.LayerDefinition
{
    using System.Xml.Serialization;

    // XmlSerializer classes for the types LayerDefinitionTypes.cs refers to, named as in
    // MapGuide's SymbolDefinition-1.1.0.xsd and LayerDefinition-1.0.0.xsd and cut down to what
    // the plug-in uses: the symbol definition classes have no members, as nothing reads them; the
    // enums keep every schema value GISCOLOR's serializers may meet in a layer definition (a
    // stroke's or mark's Unit and SizeContext, a mark's Shape) and the element names GridColorType
    // chooses between. BackgroundStyleType, which those serializers reach through SymbolType's
    // XmlInclude of TextSymbolType but never read, keeps its first value, as XmlSerializer
    // rejects an enum without values.

    /// <summary>Base of the symbol definitions (SymbolDefinitionBase).</summary>
    [System.SerializableAttribute()]
    public class SymbolDefinitionBase
    {
    }

    /// <summary>Base of the graphic elements of a simple symbol (Path, Image, Text).</summary>
    [System.SerializableAttribute()]
    public class GraphicBase
    {
    }

    /// <summary>A 2D path of a symbol.</summary>
    [System.SerializableAttribute()]
    public class Path : GraphicBase
    {
    }

    /// <summary>A text string of a symbol.</summary>
    [System.SerializableAttribute()]
    public class Text : GraphicBase
    {
    }

    /// <summary>The box used to resize and reposition the graphic elements of a simple symbol.</summary>
    [System.SerializableAttribute()]
    public class ResizeBox
    {
    }

    /// <summary>How a symbol is used for point features.</summary>
    [System.SerializableAttribute()]
    public class PointUsage
    {
    }

    /// <summary>How a symbol is used for linear features.</summary>
    [System.SerializableAttribute()]
    public class LineUsage
    {
    }

    /// <summary>How a symbol is used for area features.</summary>
    [System.SerializableAttribute()]
    public class AreaUsage
    {
    }

    /// <summary>The parameters of a simple symbol.</summary>
    [System.SerializableAttribute()]
    public class ParameterDefinition
    {
    }

    /// <summary>Defines how to scale band values into a colour channel.</summary>
    [System.SerializableAttribute()]
    public class ChannelBandType
    {
    }

    /// <summary>The units that linear sizes are given in.</summary>
    [System.SerializableAttribute()]
    public enum LengthUnitType
    {
        Millimeters,
        Centimeters,
        Meters,
        Kilometers,
        Inches,
        Feet,
        Yards,
        Miles,
        Points,
    }

    /// <summary>Whether sizes are on the earth or on the display device.</summary>
    [System.SerializableAttribute()]
    public enum SizeContextType
    {
        MappingUnits,
        DeviceUnits,
    }

    /// <summary>The predefined shapes of a mark symbol.</summary>
    [System.SerializableAttribute()]
    public enum ShapeType
    {
        Square,
        Circle,
        Triangle,
        Star,
        Cross,
        X,
    }

    /// <summary>The background styles of a text symbol.</summary>
    [System.SerializableAttribute()]
    public enum BackgroundStyleType
    {
        Transparent,
    }

    /// <summary>Which element GridColorType.Item was read from.</summary>
    [System.SerializableAttribute()]
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Band,
        Bands,
        ExplicitColor,
    }
}
