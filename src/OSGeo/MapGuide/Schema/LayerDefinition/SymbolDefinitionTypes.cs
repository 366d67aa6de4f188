namespace OSGeo.MapGuide.Schema.LayerDefinition
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    // XmlSerializer classes for the types SimpleSymbCollecDefinition.cs refers to, in the form
    // xsd.exe gives MapGuide's SymbolDefinition-1.1.0.xsd and LayerDefinition-1.0.0.xsd: elements
    // with a schema default start with that default; optional elements without one get a
    // ...Specified flag.

    /// <summary>Base of the symbol definitions (SymbolDefinitionBase).</summary>
    [System.SerializableAttribute()]
    [XmlInclude(typeof(SimpleSymbolDefinition))]
    public class SymbolDefinitionBase
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>Base of the graphic elements of a simple symbol (Path, Image, Text).</summary>
    [System.SerializableAttribute()]
    [XmlInclude(typeof(Image))]
    [XmlInclude(typeof(Path))]
    [XmlInclude(typeof(Text))]
    public class GraphicBase
    {
        [DefaultValue("'ResizeNone'")]
        public string ResizeControl { get; set; } = "'ResizeNone'";
    }

    /// <summary>A 2D path of a symbol; colours are ARGB.</summary>
    [System.SerializableAttribute()]
    public class Path : GraphicBase
    {
        public string Geometry { get; set; }

        public string FillColor { get; set; }

        public string LineColor { get; set; }

        [DefaultValue("0.0")]
        public string LineWeight { get; set; } = "0.0";

        [DefaultValue("true")]
        public string LineWeightScalable { get; set; } = "true";

        [DefaultValue("'Round'")]
        public string LineCap { get; set; } = "'Round'";

        [DefaultValue("'Round'")]
        public string LineJoin { get; set; } = "'Round'";

        [DefaultValue("5.0")]
        public string LineMiterLimit { get; set; } = "5.0";

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>A text string of a symbol.</summary>
    [System.SerializableAttribute()]
    public class Text : GraphicBase
    {
        public string Content { get; set; }

        [DefaultValue("'Arial'")]
        public string FontName { get; set; } = "'Arial'";

        [DefaultValue("false")]
        public string Bold { get; set; } = "false";

        [DefaultValue("false")]
        public string Italic { get; set; } = "false";

        [DefaultValue("false")]
        public string Underlined { get; set; } = "false";

        [DefaultValue("false")]
        public string Overlined { get; set; } = "false";

        [DefaultValue("0.0")]
        public string ObliqueAngle { get; set; } = "0.0";

        [DefaultValue("1.0")]
        public string TrackSpacing { get; set; } = "1.0";

        [DefaultValue("4.0")]
        public string Height { get; set; } = "4.0";

        [DefaultValue("true")]
        public string HeightScalable { get; set; } = "true";

        [DefaultValue("0.0")]
        public string Angle { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string PositionX { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string PositionY { get; set; } = "0.0";

        [DefaultValue("'Center'")]
        public string HorizontalAlignment { get; set; } = "'Center'";

        [DefaultValue("'Halfline'")]
        public string VerticalAlignment { get; set; } = "'Halfline'";

        [DefaultValue("'FromAlignment'")]
        public string Justification { get; set; } = "'FromAlignment'";

        [DefaultValue("1.05")]
        public string LineSpacing { get; set; } = "1.05";

        [DefaultValue("ff000000")]
        public string TextColor { get; set; } = "ff000000";

        public string GhostColor { get; set; }

        public TextFrame Frame { get; set; }

        [DefaultValue("'Plain'")]
        public string Markup { get; set; } = "'Plain'";

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>The frame drawn around a Text.</summary>
    [System.SerializableAttribute()]
    public class TextFrame
    {
        public string LineColor { get; set; }

        public string FillColor { get; set; }

        [DefaultValue("0.0")]
        public string OffsetX { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string OffsetY { get; set; } = "0.0";

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>The box used to resize and reposition the graphic elements of a simple symbol.</summary>
    [System.SerializableAttribute()]
    public class ResizeBox
    {
        [DefaultValue("1.0")]
        public string SizeX { get; set; } = "1.0";

        [DefaultValue("1.0")]
        public string SizeY { get; set; } = "1.0";

        [DefaultValue("0.0")]
        public string PositionX { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string PositionY { get; set; } = "0.0";

        [DefaultValue("'GrowInXYMaintainAspect'")]
        public string GrowControl { get; set; } = "'GrowInXYMaintainAspect'";

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>How a symbol is used for point features.</summary>
    [System.SerializableAttribute()]
    public class PointUsage
    {
        [DefaultValue("'FromAngle'")]
        public string AngleControl { get; set; } = "'FromAngle'";

        [DefaultValue("0.0")]
        public string Angle { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string OriginOffsetX { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string OriginOffsetY { get; set; } = "0.0";

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>How a symbol is used for linear features.</summary>
    [System.SerializableAttribute()]
    public class LineUsage
    {
        [DefaultValue("'FromGeometry'")]
        public string AngleControl { get; set; } = "'FromGeometry'";

        [DefaultValue("'Absolute'")]
        public string UnitsControl { get; set; } = "'Absolute'";

        [DefaultValue("'OverlapNone'")]
        public string VertexControl { get; set; } = "'OverlapNone'";

        [DefaultValue("0.0")]
        public string Angle { get; set; } = "0.0";

        public string StartOffset { get; set; }

        public string EndOffset { get; set; }

        [DefaultValue("0.0")]
        public string Repeat { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string VertexAngleLimit { get; set; } = "0.0";

        [DefaultValue("'Round'")]
        public string VertexJoin { get; set; } = "'Round'";

        [DefaultValue("5.0")]
        public string VertexMiterLimit { get; set; } = "5.0";

        public Path DefaultPath { get; set; }

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>How a symbol is used for area features.</summary>
    [System.SerializableAttribute()]
    public class AreaUsage
    {
        [DefaultValue("'FromAngle'")]
        public string AngleControl { get; set; } = "'FromAngle'";

        [DefaultValue("'Global'")]
        public string OriginControl { get; set; } = "'Global'";

        [DefaultValue("'Clip'")]
        public string ClippingControl { get; set; } = "'Clip'";

        [DefaultValue("0.0")]
        public string Angle { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string OriginX { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string OriginY { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string RepeatX { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string RepeatY { get; set; } = "0.0";

        [DefaultValue("0.0")]
        public string BufferWidth { get; set; } = "0.0";

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>The parameters of a simple symbol.</summary>
    [System.SerializableAttribute()]
    public class ParameterDefinition
    {
        [XmlElement("Parameter")]
        public Parameter[] Parameter { get; set; }

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>One symbol parameter.</summary>
    [System.SerializableAttribute()]
    public class Parameter
    {
        public string Identifier { get; set; }

        public string DefaultValue { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        [DefaultValue(DataType.String)]
        public DataType DataType { get; set; } = DataType.String;

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>Defines how to scale band values into a colour channel.</summary>
    [System.SerializableAttribute()]
    public class ChannelBandType
    {
        public string Band { get; set; }

        public double LowBand { get; set; }

        [XmlIgnore]
        public bool LowBandSpecified { get; set; }

        public double HighBand { get; set; }

        [XmlIgnore]
        public bool HighBandSpecified { get; set; }

        public byte LowChannel { get; set; }

        [XmlIgnore]
        public bool LowChannelSpecified { get; set; }

        public byte HighChannel { get; set; }

        [XmlIgnore]
        public bool HighChannelSpecified { get; set; }

        public ExtendedDataType ExtendedData1 { get; set; }
    }

    /// <summary>The data type (or usage) of a symbol parameter.</summary>
    [System.SerializableAttribute()]
    public enum DataType
    {
        String,
        Boolean,
        Integer,
        Real,
        Color,
        Angle,
        FillColor,
        LineColor,
        LineWeight,
        Content,
        Markup,
        FontName,
        Bold,
        Italic,
        Underlined,
        Overlined,
        ObliqueAngle,
        TrackSpacing,
        FontHeight,
        HorizontalAlignment,
        VerticalAlignment,
        Justification,
        LineSpacing,
        TextColor,
        GhostColor,
        FrameLineColor,
        FrameFillColor,
        StartOffset,
        EndOffset,
        RepeatX,
        RepeatY,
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
        Opaque,
        Ghosted,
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
