// Stand-in for the host: MapGuide feature classes, feature values, the feature service and the
// resource service (OSGeo.MapGuide), written from the calls in src/ and the GIS exporters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace OSGeo.MapGuide
{
    public class MgException : Exception
    {
        public MgException(string message) : base(message) { }
    }

    /// <summary>The kinds of property a feature class has.</summary>
    public static class MgFeaturePropertyType
    {
        public const int DataProperty = 100;
        public const int GeometricProperty = 102;
    }

    /// <summary>The value types of feature properties.</summary>
    public static class MgPropertyType
    {
        public const int Null = 0;
        public const int Boolean = 1;
        public const int Byte = 2;
        public const int DateTime = 3;
        public const int Single = 4;
        public const int Double = 5;
        public const int Int16 = 6;
        public const int Int32 = 7;
        public const int Int64 = 8;
        public const int String = 9;
        public const int Blob = 10;
        public const int Clob = 11;
        public const int Feature = 12;
        public const int Geometry = 13;
    }

    public static class MgServiceType
    {
        public const int ResourceService = 0;
        public const int FeatureService = 2;
    }

    // ---- Feature class definitions ----

    public abstract class MgPropertyDefinition
    {
        private readonly string name;
        private readonly int propertyType;

        internal MgPropertyDefinition(string name, int propertyType)
        {
            this.name = name;
            this.propertyType = propertyType;
        }

        public string GetName() => name;

        /// <summary>An MgFeaturePropertyType code.</summary>
        public int GetPropertyType() => propertyType;
    }

    public class MgDataPropertyDefinition : MgPropertyDefinition
    {
        private int dataType = MgPropertyType.String;
        public MgDataPropertyDefinition(string name) : base(name, MgFeaturePropertyType.DataProperty) { }

        /// <summary>An MgPropertyType code.</summary>
        public int GetDataType() => dataType;
        public void SetDataType(int type) { dataType = type; }
    }

    public class MgGeometricPropertyDefinition : MgPropertyDefinition
    {
        public MgGeometricPropertyDefinition(string name) : base(name, MgFeaturePropertyType.GeometricProperty) { }
    }

    public class MgPropertyDefinitionCollection : MgCollection<MgPropertyDefinition> { }

    public class MgClassDefinition
    {
        private readonly MgPropertyDefinitionCollection properties = new MgPropertyDefinitionCollection();
        private readonly MgPropertyDefinitionCollection identityProperties = new MgPropertyDefinitionCollection();

        /// <summary>The stand-in does not keep the class name: nothing reads it.</summary>
        public void SetName(string value) { }
        public MgPropertyDefinitionCollection GetProperties() => properties;
        public MgPropertyDefinitionCollection GetIdentityProperties() => identityProperties;
    }

    // ---- Feature values ----

    /// <summary>Only the result type of MgFeatureReader.GetDateTime: no feature of the stand-in holds a date.</summary>
    public class MgDateTime
    {
        private MgDateTime() { }
    }

    /// <summary>A named value of a feature; its type is an MgPropertyType code.</summary>
    public abstract class MgProperty
    {
        private readonly string name;

        internal MgProperty(string name, int type, object value)
        {
            this.name = name;
            PropertyType = type;
            Value = value;
        }

        internal int PropertyType { get; }
        internal object Value { get; }
        public string GetName() => name;
        public int GetPropertyType() => PropertyType;
    }

    public class MgStringProperty : MgProperty
    {
        public MgStringProperty(string name, string value) : base(name, MgPropertyType.String, value) { }
    }

    public class MgBooleanProperty : MgProperty
    {
        public MgBooleanProperty(string name, bool value) : base(name, MgPropertyType.Boolean, value) { }
    }

    public class MgInt16Property : MgProperty
    {
        public MgInt16Property(string name, short value) : base(name, MgPropertyType.Int16, value) { }
    }

    public class MgInt32Property : MgProperty
    {
        public MgInt32Property(string name, int value) : base(name, MgPropertyType.Int32, value) { }
    }

    public class MgDoubleProperty : MgProperty
    {
        public MgDoubleProperty(string name, double value) : base(name, MgPropertyType.Double, value) { }
    }

    /// <summary>A geometry value: the AGF bytes the reader holds (read to the end).</summary>
    public class MgGeometryProperty : MgProperty
    {
        public MgGeometryProperty(string name, MgByteReader value) : base(name, MgPropertyType.Geometry, value?.ReadToEnd()) { }
    }

    public class MgPropertyCollection : MgCollection<MgProperty>
    {
        internal MgProperty Find(string name) => Items.FirstOrDefault(p => p.GetName() == name);
    }

    // ---- Commands and queries ----

    public abstract class MgFeatureCommand { }

    public class MgInsertFeatures : MgFeatureCommand
    {
        public MgInsertFeatures(string featureClassName, MgPropertyCollection propertyValues)
        {
            ClassName = featureClassName;
            Values = propertyValues;
        }

        internal string ClassName { get; }
        internal MgPropertyCollection Values { get; }
    }

    public class MgFeatureCommandCollection : MgCollection<MgFeatureCommand> { }

    public class MgFeatureQueryOptions
    {
        internal string Filter { get; private set; }
        public void SetFilter(string filter) { Filter = filter; }
    }

    // ---- Services ----

    public abstract class MgService { }

    /// <summary>Resource documents (XML such as layer definitions) by resource id.</summary>
    public class MgResourceService : MgService
    {
        private readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

        internal MgResourceService() { }

        public MgByteReader GetResourceContent(MgResourceIdentifier resource)
        {
            if (!contents.TryGetValue(resource.ToString(), out var bytes))
            {
                throw new MgException("Resource not found: " + resource);
            }
            return new MgByteReader(bytes);
        }
    }

    /// <summary>
    /// The features of each feature class of each feature source. A feature class knows its class
    /// definition once a map layer names it (AcMapLayer); its identity property is the first one
    /// that definition lists, or "FeatId" when it lists none or no layer was made yet. Inserted
    /// features get the next identity value 1, 2, ... unless they carry one.
    /// </summary>
    public class MgFeatureService : MgService
    {
        internal const string DefaultIdentity = "FeatId";

        private class FeatureClass
        {
            public MgClassDefinition Definition;
            public readonly List<MgPropertyCollection> Features = new List<MgPropertyCollection>();
            public int NextId = 1;

            public string Identity => Definition.GetIdentityProperties().Select(p => p.GetName()).FirstOrDefault() ?? DefaultIdentity;
        }

        private readonly Dictionary<string, FeatureClass> classes = new Dictionary<string, FeatureClass>();

        internal MgFeatureService() { }

        private static string Key(string featureSourceId, string className) => featureSourceId + "\n" + className;

        internal void SetClassDefinition(string featureSourceId, string className, MgClassDefinition definition)
        {
            if (definition != null)
            {
                Class(featureSourceId, className).Definition = definition;
            }
        }

        internal string IdentityName(string featureSourceId, string className) =>
            classes.TryGetValue(Key(featureSourceId, className), out var featureClass) ? featureClass.Identity : DefaultIdentity;

        private FeatureClass Class(string featureSourceId, string className)
        {
            var key = Key(featureSourceId, className);
            if (!classes.TryGetValue(key, out var featureClass))
            {
                // Until a layer gives the class definition: the class name and its identity.
                var definition = new MgClassDefinition();
                definition.SetName(className);
                var identity = new MgDataPropertyDefinition(DefaultIdentity);
                identity.SetDataType(MgPropertyType.Int32);
                definition.GetProperties().Add(identity);
                definition.GetIdentityProperties().Add(identity);
                featureClass = new FeatureClass { Definition = definition };
                classes[key] = featureClass;
            }
            return featureClass;
        }

        /// <summary>Runs the insert commands; returns the identity value of each inserted feature.</summary>
        public MgPropertyCollection UpdateFeatures(MgResourceIdentifier resource, MgFeatureCommandCollection commands, bool useTransaction)
        {
            var result = new MgPropertyCollection();
            foreach (MgInsertFeatures insert in commands)
            {
                var featureClass = Class(resource.ToString(), insert.ClassName);
                var feature = new MgPropertyCollection();
                var identity = insert.Values.Find(featureClass.Identity);
                if (identity == null)
                {
                    identity = new MgInt32Property(featureClass.Identity, featureClass.NextId++);
                    feature.Add(identity);
                }
                else if (identity.Value is int given)
                {
                    featureClass.NextId = Math.Max(featureClass.NextId, given + 1);
                }
                foreach (var property in insert.Values)
                {
                    feature.Add(property);
                }
                featureClass.Features.Add(feature);
                result.Add(identity);
            }
            return result;
        }

        /// <summary>
        /// The features of the class that pass the filter: none or an empty filter passes all, and
        /// "Name IN (1,3)" (what AcMapSelection.GenerateFilter writes) passes the features whose
        /// property Name holds one of the values. Other filters throw.
        /// </summary>
        public MgFeatureReader SelectFeatures(MgResourceIdentifier resource, string className, MgFeatureQueryOptions options)
        {
            if (!classes.TryGetValue(Key(resource.ToString(), className), out var featureClass))
            {
                throw new MgException("Feature class not found: " + className + " in " + resource);
            }
            IEnumerable<MgPropertyCollection> features = featureClass.Features;
            var filter = options?.Filter;
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var match = Regex.Match(filter, @"^\s*(\w+)\s+IN\s*\(([\d\s,]*)\)\s*$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    throw new MgException("Filter not understood: " + filter);
                }
                var name = match.Groups[1].Value;
                var values = new HashSet<long>(match.Groups[2].Value
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => long.Parse(v.Trim())));
                features = features.Where(f =>
                {
                    var value = f.Find(name)?.Value;
                    return (value is short || value is int || value is long) && values.Contains(Convert.ToInt64(value));
                });
            }
            return new MgFeatureReader(featureClass.Definition, features.ToList());
        }
    }

    /// <summary>Walks the selected features; the getters read a property of the current one.</summary>
    public class MgFeatureReader
    {
        private readonly MgClassDefinition definition;
        private readonly List<MgPropertyCollection> features;
        private int index = -1;

        internal MgFeatureReader(MgClassDefinition definition, List<MgPropertyCollection> features)
        {
            this.definition = definition;
            this.features = features;
        }

        public bool ReadNext() => ++index < features.Count;
        /// <summary>Ends the reader; the stand-in holds no connection to release.</summary>
        public void Close() { }
        public MgClassDefinition GetClassDefinition() => definition;

        private MgProperty Property(string name)
        {
            if (index < 0 || index >= features.Count)
            {
                throw new MgException("The reader has no current feature.");
            }
            var property = features[index].Find(name);
            if (property == null)
            {
                throw new MgException("Property not found: " + name);
            }
            return property;
        }

        /// <summary>The value of a property of the given type; other types and null values throw.</summary>
        private T Get<T>(string name, int type)
        {
            var property = Property(name);
            if (property.PropertyType != type)
            {
                throw new MgException("Property " + name + " is not of type " + type + ".");
            }
            if (property.Value == null)
            {
                throw new MgException("Property " + name + " is null.");
            }
            return (T)property.Value;
        }

        public bool IsNull(string propertyName) => Property(propertyName).Value == null;

        /// <summary>An MgPropertyType code.</summary>
        public int GetPropertyType(string propertyName) => Property(propertyName).PropertyType;

        public string GetString(string propertyName) => Get<string>(propertyName, MgPropertyType.String);
        public bool GetBoolean(string propertyName) => Get<bool>(propertyName, MgPropertyType.Boolean);
        public byte GetByte(string propertyName) => Get<byte>(propertyName, MgPropertyType.Byte);
        public short GetInt16(string propertyName) => Get<short>(propertyName, MgPropertyType.Int16);
        public int GetInt32(string propertyName) => Get<int>(propertyName, MgPropertyType.Int32);
        public long GetInt64(string propertyName) => Get<long>(propertyName, MgPropertyType.Int64);
        public float GetSingle(string propertyName) => Get<float>(propertyName, MgPropertyType.Single);
        public double GetDouble(string propertyName) => Get<double>(propertyName, MgPropertyType.Double);
        public MgDateTime GetDateTime(string propertyName) => Get<MgDateTime>(propertyName, MgPropertyType.DateTime);

        /// <summary>A new reader over the AGF bytes of the geometry property.</summary>
        public MgByteReader GetGeometry(string propertyName) => new MgByteReader(Get<byte[]>(propertyName, MgPropertyType.Geometry));
    }

    public class MgResourceIdentifier
    {
        private readonly string resource;
        public MgResourceIdentifier(string resource) { this.resource = resource; }
        public override string ToString() => resource;
    }
}
