// Stand-in for the host: AEC property data (Autodesk.Aec.DatabaseServices, Autodesk.Aec.PropertyData,
// Autodesk.Aec.PropertyData.DatabaseServices), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Aec.ApplicationServices
{
    /// <summary>Only here so that `using Autodesk.Aec.ApplicationServices;` compiles; src/ uses no type of it.</summary>
    public sealed class Placeholder
    {
        private Placeholder() { }
    }
}

namespace Autodesk.Aec.PropertyData.Services
{
    /// <summary>Only here so that `using Autodesk.Aec.PropertyData.Services;` compiles; src/ uses no type of it.</summary>
    public sealed class Placeholder
    {
        private Placeholder() { }
    }
}

namespace Autodesk.Aec.DatabaseServices
{
    /// <summary>A named record of an AEC dictionary.</summary>
    public class DictionaryRecord : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
    }

    /// <summary>
    /// Only the type argument of the project's ExportableBlock, whose Exportable&lt;T&gt; needs a
    /// DBObject; it derives from the AutoCAD Entity so that it is one.
    /// </summary>
    public class BlockReference : Autodesk.AutoCAD.DatabaseServices.Entity
    {
    }
}

namespace Autodesk.Aec.PropertyData
{
    public enum DataType
    {
        Real = 1,
        Text = 2
    }
}

namespace Autodesk.Aec.PropertyData.DatabaseServices
{
    using Autodesk.Aec.DatabaseServices;
    using Autodesk.Aec.PropertyData;

    public class PropertyDefinition
    {
        public string Name { get; set; } = "";
        public DataType DataType { get; set; } = DataType.Text;

        /// <summary>The value a new property set starts with for this property.</summary>
        public object DefaultData { get; set; }

        public void SetToStandard(Database database) { }
        public void SubSetDatabaseDefaults(Database database) { }
    }

    public class PropertyDefinitionCollection : IEnumerable<PropertyDefinition>
    {
        private readonly List<PropertyDefinition> items = new List<PropertyDefinition>();
        public PropertyDefinition this[int index] => items[index];
        public int Add(PropertyDefinition value) { items.Add(value); return items.Count - 1; }
        internal int IndexOf(string name) => items.FindIndex(d => d.Name == name);
        public IEnumerator<PropertyDefinition> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The named list of properties that property sets of this kind hold.</summary>
    public class PropertySetDefinition : DictionaryRecord
    {
        public PropertyDefinitionCollection Definitions { get; } = new PropertyDefinitionCollection();

        public void SetToStandard(Database database) { }
        public void SubSetDatabaseDefaults(Database database) { }
    }

    /// <summary>The property set definitions of one drawing.</summary>
    public class DictionaryPropertySetDefinitions
    {
        private static readonly ConditionalWeakTable<Database, List<PropertySetDefinition>> Dictionaries =
            new ConditionalWeakTable<Database, List<PropertySetDefinition>>();

        private readonly Database database;
        private readonly List<PropertySetDefinition> records;

        public DictionaryPropertySetDefinitions(Database database)
        {
            this.database = database;
            records = Dictionaries.GetOrCreateValue(database);
        }

        private IEnumerable<PropertySetDefinition> Live => records.Where(r => !r.IsErased);

        public bool Has(string name, Transaction transaction) => Live.Any(r => r.Name == name);

        /// <summary>Names the definition and adds it to the drawing and to this dictionary.</summary>
        public void AddNewRecord(string name, DictionaryRecord record)
        {
            record.Name = name;
            database.AddObject(record);
            records.Add((PropertySetDefinition)record);
        }

        public ObjectIdCollection Records => new ObjectIdCollection(Live.Select(r => r.ObjectId));

        public ObjectId GetAt(string name)
        {
            var record = Live.FirstOrDefault(r => r.Name == name);
            if (record == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            }
            return record.ObjectId;
        }
    }

    /// <summary>
    /// The values of one property set definition, attached to one object. It holds the properties
    /// that the definition listed when it was attached, not ones added to the definition later.
    /// </summary>
    public class PropertySet : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        private readonly PropertySetDefinition definition;
        private readonly int held;
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal PropertySet(PropertySetDefinition definition) { this.definition = definition; held = definition.Definitions.Count(); }

        public ObjectId PropertySetDefinition => definition.ObjectId;
        public string PropertySetDefinitionName => definition.Name;

        /// <summary>The id of a property is its index in the definition; names the set does not hold throw.</summary>
        public int PropertyNameToId(string name)
        {
            var index = definition.Definitions.IndexOf(name);
            if (index < 0 || index >= held)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            }
            return index;
        }

        /// <summary>The value set with SetAt, else the definition's DefaultData.</summary>
        public object GetAt(int id)
        {
            var property = definition.Definitions[id];
            return values.TryGetValue(id, out var value) ? value : property.DefaultData;
        }

        /// <summary>Stores the value as given, keeping its runtime type; the set must be open ForWrite.</summary>
        public void SetAt(int id, object value)
        {
            if (!IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            _ = definition.Definitions[id]; // throws for an unknown id
            values[id] = value;
        }
    }

    public static class PropertyDataServices
    {
        private static readonly ConditionalWeakTable<Autodesk.AutoCAD.DatabaseServices.DBObject, List<PropertySet>> Attached =
            new ConditionalWeakTable<Autodesk.AutoCAD.DatabaseServices.DBObject, List<PropertySet>>();

        /// <summary>The property sets attached to the object (an empty collection when none).</summary>
        public static ObjectIdCollection GetPropertySets(Autodesk.AutoCAD.DatabaseServices.DBObject dbObject)
        {
            var sets = Attached.TryGetValue(dbObject, out var list) ? list.Where(s => !s.IsErased) : Enumerable.Empty<PropertySet>();
            return new ObjectIdCollection(sets.Select(s => s.ObjectId));
        }

        /// <summary>
        /// Attaches a new property set of the definition to the object and adds it to the drawing
        /// (the object's, or the definition's when the object is not in one yet).
        /// </summary>
        public static void AddPropertySet(Autodesk.AutoCAD.DatabaseServices.DBObject dbObject, ObjectId propertySetDefinitionId)
        {
            if (propertySetDefinitionId.IsNull)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            }
            if (!(propertySetDefinitionId.Target is PropertySetDefinition definition))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            }
            var set = new PropertySet(definition);
            (dbObject.Database ?? propertySetDefinitionId.Database).AddObject(set);
            Attached.GetOrCreateValue(dbObject).Add(set);
        }
    }
}
