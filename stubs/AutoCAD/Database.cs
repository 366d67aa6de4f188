// Stand-in for the host: the AutoCAD drawing database, its objects, ids and transactions
// (Autodesk.AutoCAD.DatabaseServices), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public enum FindFileHint { Default = 0 }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    /// <summary>Identifies one object of a drawing; the default value is the null id.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(DBObject target) { Target = target; }
        internal DBObject Target { get; }
        public static ObjectId Null => new ObjectId();
        public bool IsNull => Target == null;
        public bool IsErased => Target != null && Target.IsErased;
        public Database Database => Target?.OwnerDatabase;
        public Handle Handle => Target == null ? new Handle(0) : Target.OwnHandle;
        public IntPtr OldIdPtr => new IntPtr(Handle.Value);

        /// <summary>Opens the object through the top transaction of its database.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            var top = Database?.TransactionManager.TopTransaction;
            if (top == null)
            {
                throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            return top.GetObject(this, mode);
        }

        public bool Equals(ObjectId other) => ReferenceEquals(Target, other.Target);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => Target == null ? 0 : Target.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + Handle.Value + ")";
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(IEnumerable<ObjectId> values) { ids.AddRange(values); }
        public int Count => ids.Count;
        public int Add(ObjectId value) { ids.Add(value); return ids.Count - 1; }
        public List<ObjectId>.Enumerator GetEnumerator() => ids.GetEnumerator();
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    public class DBObjectCollection : IEnumerable
    {
        private readonly List<DBObject> items = new List<DBObject>();
        public int Add(DBObject value) { items.Add(value); return items.Count - 1; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class DBObject : RXObject, IDisposable
    {
        internal Database OwnerDatabase { get; set; }
        internal Handle OwnHandle { get; set; }
        public ObjectId ObjectId => OwnerDatabase == null ? ObjectId.Null : new ObjectId(this);
        public Handle Handle => OwnHandle;
        public ObjectId OwnerId { get; internal set; }
        public Database Database => OwnerDatabase;
        public bool IsErased { get; private set; }
        /// <summary>Whether a transaction that has not ended yet opened the object ForWrite.</summary>
        internal bool IsWriteEnabled { get; set; }

        /// <summary>The COM (ActiveX) object of this object; the stand-in hands out the object itself.</summary>
        public virtual object AcadObject => this;

        public void Erase() { IsErased = true; }
        public void Dispose() { }

        /// <summary>
        /// Objects owned by this one that live in its drawing too (polyline vertices, attribute
        /// references); they join the drawing with their owner.
        /// </summary>
        internal virtual IEnumerable<DBObject> SubObjects() => Enumerable.Empty<DBObject>();

        /// <summary>A copy of the object that belongs to no drawing yet.</summary>
        public override object Clone()
        {
            var copy = (DBObject)base.Clone();
            copy.OwnerDatabase = null;
            copy.OwnHandle = default(Handle);
            copy.OwnerId = ObjectId.Null;
            copy.IsErased = false;
            return copy;
        }
    }

    public class Entity : DBObject
    {
        private string layer = "0";
        public string Layer { get => layer; set => layer = value; }

        /// <summary>The drawing whose layers a copy (an exploded piece) names: a copy keeps its original's layer.</summary>
        private Database layerDatabase;

        /// <summary>The layer of the drawing whose name is this entity's Layer.</summary>
        public ObjectId LayerId => (OwnerDatabase ?? layerDatabase)?.GetLayerId(Layer) ?? ObjectId.Null;

        public override object Clone()
        {
            var copy = (Entity)base.Clone();
            copy.layerDatabase = OwnerDatabase ?? layerDatabase;
            return copy;
        }

        /// <summary>The block table record (model space) that owns the entity.</summary>
        public ObjectId BlockId => OwnerId;
        public string BlockName => OwnerId.IsNull ? "" : ((BlockTableRecord)OwnerId.Target).Name;
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public string Linetype { get; set; } = "ByLayer";
        public string Material { get; set; } = "ByLayer";

        /// <summary>Points that bound the entity; Database.Extmin is computed from them.</summary>
        internal virtual IEnumerable<Point3d> ExtentPoints() => Enumerable.Empty<Point3d>();

        /// <summary>Breaks the entity into simpler entities; entities with no simpler form add nothing.</summary>
        public virtual void Explode(DBObjectCollection entitySet) { }

        /// <summary>Moves the entity's geometry by the offset (block references place copies of their block this way).</summary>
        internal virtual void MoveBy(Vector3d offset) { }
    }

    /// <summary>A curve: the classes below it compute these members from their own geometry.</summary>
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get => GetPointAtDist(0); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => GetPointAtDist(Length); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual bool Closed { get => StartPoint == EndPoint; set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public abstract double Length { get; }
        public virtual double Area => 0;

        /// <summary>The point at a distance along the curve; throws past either end.</summary>
        public abstract Point3d GetPointAtDist(double value);

        internal static void CheckDistance(double value, double length)
        {
            if (value < -1e-9 || value > length + 1e-9)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            }
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        private readonly List<ObjectId> entities = new List<ObjectId>();

        /// <summary>Adds the entity to the drawing and to this block; returns its new id.</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            var id = OwnerDatabase.AddObject(entity);
            entity.OwnerId = ObjectId;
            entities.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => entities.Where(id => !id.IsErased).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<SymbolTableRecord> Records = new List<SymbolTableRecord>();
        public bool Has(string key) => Records.Any(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));
        public ObjectId this[string key]
        {
            get
            {
                var record = Records.FirstOrDefault(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));
                if (record == null)
                {
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound);
                }
                return record.ObjectId;
            }
        }
        public ObjectId Add(SymbolTableRecord value)
        {
            Records.Add(value);
            return OwnerDatabase.AddObject(value);
        }
        public IEnumerator<ObjectId> GetEnumerator() => Records.Select(r => r.ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : SymbolTable { }

    public class BlockTable : SymbolTable { }

    /// <summary>A drawing: its objects by handle, its layer table and its model space.</summary>
    public class Database : IDisposable
    {
        private readonly List<DBObject> objects = new List<DBObject>();
        private long nextHandle = 0x20;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            var layers = new LayerTable();
            LayerTableId = AddObject(layers);
            layers.Add(new LayerTableRecord { Name = "0" });
            var blocks = new BlockTable();
            BlockTableId = AddObject(blocks);
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
        }

        public ObjectId LayerTableId { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId CurrentSpaceId => ((BlockTable)BlockTableId.Target)[BlockTableRecord.ModelSpace];
        public TransactionManager TransactionManager { get; }
        public string Filename { get; set; } = "";

        /// <summary>The lower left corner of the extents of what model space holds.</summary>
        public Point3d Extmin
        {
            get
            {
                var points = ModelSpaceEntities().SelectMany(e => e.ExtentPoints()).ToList();
                if (points.Count == 0)
                {
                    return new Point3d(1e20, 1e20, 1e20);
                }
                return new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
            }
        }

        /// <summary>Every live object of the drawing, in the order they were added.</summary>
        internal IEnumerable<DBObject> Objects => objects.Where(o => !o.IsErased);

        internal IEnumerable<Entity> ModelSpaceEntities() =>
            ((BlockTableRecord)CurrentSpaceId.Target).Select(id => (Entity)id.Target);

        internal ObjectId AddObject(DBObject value)
        {
            if (value.OwnerDatabase == null)
            {
                value.OwnerDatabase = this;
                value.OwnHandle = new Handle(nextHandle++);
                objects.Add(value);
                foreach (var sub in value.SubObjects())
                {
                    AddObject(sub);
                    sub.OwnerId = value.ObjectId;
                }
            }
            return value.ObjectId;
        }

        internal ObjectId GetLayerId(string name)
        {
            var layers = (LayerTable)LayerTableId.Target;
            return layers.Has(name) ? layers[name] : ObjectId.Null;
        }

        public void Dispose() { }
    }

    public class TransactionManager
    {
        private readonly Database database;
        private readonly Stack<Transaction> open = new Stack<Transaction>();
        internal TransactionManager(Database database) { this.database = database; }
        public Transaction TopTransaction => open.Count == 0 ? null : open.Peek();

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(database, this);
            open.Push(transaction);
            return transaction;
        }

        internal void End(Transaction transaction)
        {
            if (open.Count > 0 && open.Peek() == transaction)
            {
                open.Pop();
            }
        }
    }

    /// <summary>
    /// Opens objects of its database. Objects are changed in place, so Commit only ends the
    /// transaction.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Database database;
        private readonly TransactionManager manager;
        private readonly List<DBObject> openedForWrite = new List<DBObject>();
        internal Transaction(Database database, TransactionManager manager) { this.database = database; this.manager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            }
            if (id.IsErased && !openErased)
            {
                throw new Runtime.Exception(ErrorStatus.WasErased);
            }
            if (mode == OpenMode.ForWrite)
            {
                id.Target.IsWriteEnabled = true;
                openedForWrite.Add(id.Target);
            }
            return id.Target;
        }

        /// <summary>Adds an object created in this transaction to the drawing, if it is not there yet.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
            {
                database.AddObject(obj);
            }
        }

        public void Commit() { Dispose(); }

        /// <summary>Ends the transaction; the objects it opened ForWrite are closed for writing.</summary>
        public void Dispose()
        {
            openedForWrite.ForEach(o => o.IsWriteEnabled = false);
            manager.End(this);
        }
    }

    public class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The full path of a drawing file that exists; throws when there is none.</summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            foreach (var candidate in new[] { fileName, database?.Filename })
            {
                if (!string.IsNullOrEmpty(candidate) && File.Exists(candidate))
                {
                    return Path.GetFullPath(candidate);
                }
            }
            throw new Runtime.Exception(ErrorStatus.FileNotFound);
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus { InvalidInput = 1, NullObjectId, WasErased, KeyNotFound, FileNotFound, NoActiveTransactions, NotApplicable, NotOpenForWrite }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { }
    }

    public class RXObject
    {
        /// <summary>The runtime class of a managed type.</summary>
        public static RXClass GetClass(Type type) => new RXClass(type);

        public virtual object Clone() => MemberwiseClone();
    }

    public class RXClass
    {
        internal RXClass(Type type) { ManagedType = type; }
        public Type ManagedType { get; }
    }

    /// <summary>Marks a method that the host runs as a command of the given name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}
