using System;
using System.Xml.Serialization;

namespace CPIXML.Schema
{
    // The .cpixml file model (CPI-Objects.xsd, cpiversion 1.6), in the form xsd.exe generates:
    // one public class per element, attributes for values, elements for nested content.

    /// <summary>
    /// Root element. SchemaLocation is written as xsi:noNamespaceSchemaLocation.
    /// </summary>
    [XmlRoot("objects", Namespace = "", IsNullable = false)]
    public class objects
    {
        [XmlElement("content")]
        public content content { get; set; }

        [XmlElement("IDMapping")]
        public IDMapping IDMapping { get; set; }

        [XmlElement("objectSection")]
        public objectSection objectSection { get; set; }

        [XmlElement("objectDataSection")]
        public objectDataSection objectDataSection { get; set; }

        [XmlAttribute]
        public string projectID { get; set; }

        [XmlAttribute]
        public string createdBy { get; set; }

        [XmlAttribute]
        public string sourceApp { get; set; }

        [XmlAttribute]
        public string sourceAppKey { get; set; }

        [XmlAttribute]
        public string sourceFormat { get; set; }

        [XmlAttribute]
        public DateTime created { get; set; }

        [XmlAttribute]
        public string cpiversion { get; set; }

        [XmlAttribute("noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string SchemaLocation { get; set; }
    }

    /// <summary>
    /// Lists the sections the file holds.
    /// </summary>
    public class content
    {
        [XmlElement("section")]
        public section[] section { get; set; }
    }

    public class section
    {
        [XmlAttribute]
        public sectionType name { get; set; }
    }

    public enum sectionType
    {
        object3D,
        property,
    }

    /// <summary>
    /// Maps each internal id (k) to the external id of the drawing object it stands for (v).
    /// </summary>
    public class IDMapping
    {
        [XmlElement("ID")]
        public IDMappingID[] ID { get; set; }
    }

    public class IDMappingID
    {
        [XmlAttribute]
        public ulong k { get; set; }

        [XmlAttribute]
        public string v { get; set; }
    }

    public class objectSection
    {
        [XmlElement("materialSection")]
        public materialSection materialSection { get; set; }

        [XmlElement("rootContainer")]
        public rootContainer[] rootContainer { get; set; }

        [XmlElement("propertySection")]
        public propertySection propertySection { get; set; }

        [XmlAttribute]
        public string unit { get; set; }
    }

    public class materialSection
    {
        [XmlElement("material")]
        public material[] material { get; set; }
    }

    public class material
    {
        [XmlElement("diff")]
        public color diff { get; set; }

        [XmlElement("spec")]
        public color spec { get; set; }

        [XmlElement("amb")]
        public color amb { get; set; }

        [XmlElement("trans")]
        public materialTrans trans { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string name { get; set; }
    }

    /// <summary>
    /// r, g and b run from 0 to 255; a is the opacity from 0 to 1.
    /// </summary>
    public class color
    {
        [XmlAttribute]
        public short r { get; set; }

        [XmlAttribute]
        public short g { get; set; }

        [XmlAttribute]
        public short b { get; set; }

        [XmlAttribute]
        public double a { get; set; }
    }

    public class materialTrans
    {
        [XmlAttribute]
        public double v { get; set; }
    }

    /// <summary>
    /// vTrans is the root's translation as "x y z".
    /// </summary>
    public class rootContainer
    {
        [XmlElement("container")]
        public container[] container { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string vTrans { get; set; }
    }

    /// <summary>
    /// Nested containers are written as "container" elements; the member is named container1
    /// because a member cannot share its class's name.
    /// </summary>
    public class container
    {
        [XmlElement("object3D")]
        public object3D[] object3D { get; set; }

        [XmlElement("container")]
        public container[] container1 { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public bool composite { get; set; }
    }

    public class object3D
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string matID { get; set; }
    }

    public class propertySection
    {
        [XmlElement("property")]
        public property[] property { get; set; }
    }

    /// <summary>
    /// A value (the element's text) of the object or container refID.
    /// </summary>
    public class property
    {
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public xsType datatype { get; set; }

        [XmlAttribute]
        public string refID { get; set; }

        [XmlAttribute]
        public string unit { get; set; }

        [XmlText]
        public string[] Text { get; set; }
    }

    /// <summary>
    /// A property's XML Schema data type.
    /// </summary>
    public enum xsType
    {
        [XmlEnum("xs:string")]
        String,

        [XmlEnum("xs:decimal")]
        Decimal,

        [XmlEnum("xs:integer")]
        Integer,
    }

    public class objectDataSection
    {
        [XmlElement("data3D")]
        public objectDataSectionData3D[] data3D { get; set; }
    }

    /// <summary>
    /// The geometry of the object refID: its points, then its solids, faces or polylines, which
    /// refer to the points by number.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class objectDataSectionData3D
    {
        [XmlElement("p")]
        public p[] p { get; set; }

        [XmlElement("solid", typeof(solid))]
        [XmlElement("face", typeof(face))]
        [XmlElement("pl", typeof(pl))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string refID { get; set; }
    }

    public class p
    {
        [XmlAttribute]
        public int nr { get; set; }

        [XmlAttribute]
        public double x { get; set; }

        [XmlAttribute]
        public double y { get; set; }

        [XmlAttribute]
        public double z { get; set; }
    }

    public class solid
    {
        [XmlElement("face")]
        public face[] face { get; set; }
    }

    /// <summary>
    /// A face given by its outline polylines, its triangles, or both.
    /// </summary>
    public class face
    {
        [XmlElement("pl")]
        public pl[] pl { get; set; }

        [XmlElement("t")]
        public t[] t { get; set; }

        private faceShape shapeField;

        /// <summary>
        /// Written only once set (shapeSpecified), so a face of triangles carries no shape.
        /// </summary>
        [XmlAttribute]
        public faceShape shape
        {
            get => shapeField;
            set { shapeField = value; shapeSpecified = true; }
        }

        [XmlIgnore]
        public bool shapeSpecified { get; set; }
    }

    public enum faceShape
    {
        convex,
    }

    /// <summary>
    /// A polyline through the numbered points, written as a space-separated list; a closed one
    /// repeats its first point at the end. tess holds its triangulation.
    /// </summary>
    public class pl
    {
        [XmlElement("t")]
        public t[] tess { get; set; }

        [XmlAttribute]
        public int length { get; set; }

        private plType typeField;

        /// <summary>
        /// Written only once set (typeSpecified), so an open polyline carries no type.
        /// </summary>
        [XmlAttribute]
        public plType type
        {
            get => typeField;
            set { typeField = value; typeSpecified = true; }
        }

        [XmlIgnore]
        public bool typeSpecified { get; set; }

        [XmlAttribute]
        public int[] points { get; set; }
    }

    public enum plType
    {
        closed,
    }

    /// <summary>
    /// A triangle through three numbered points.
    /// </summary>
    public class t
    {
        [XmlAttribute]
        public int p1 { get; set; }

        [XmlAttribute]
        public int p2 { get; set; }

        [XmlAttribute]
        public int p3 { get; set; }
    }
}
