// Stand-in for the AutoCAD.Extensions helper library (AutoCAD.Extensions.DatabaseServices and
// .Geometry), written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace AutoCAD.Extensions.DatabaseServices
{
    /// <summary>An ObjectId that knows the type of the object it names.</summary>
    public struct ObjectId<T> where T : DBObject
    {
        public ObjectId(Autodesk.AutoCAD.DatabaseServices.ObjectId id) { OId = id; }
        public Autodesk.AutoCAD.DatabaseServices.ObjectId OId { get; }

        /// <summary>Opens the object through the top transaction of its database.</summary>
        public T GetObject(OpenMode mode) => (T)OId.GetObject(mode);

        public static implicit operator ObjectId<T>(Autodesk.AutoCAD.DatabaseServices.ObjectId id) => new ObjectId<T>(id);
        public static implicit operator Autodesk.AutoCAD.DatabaseServices.ObjectId(ObjectId<T> id) => id.OId;
    }

    public static class TransactionHelper
    {
        public static void Wrap(Action<Transaction> action) => Wrap(action, false, false, false);
        public static void Wrap(Action<Transaction> action, bool lockDocument) => Wrap(action, lockDocument, false, false);

        /// <summary>
        /// Runs the action in a new transaction on the working database, which is the top
        /// transaction while the action runs, and commits it.
        /// </summary>
        public static void Wrap(Action<Transaction> action, bool lockDocument, bool flushGraphics, bool updateScreen)
        {
            var database = HostApplicationServices.WorkingDatabase;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                action(transaction);
                transaction.Commit();
            }
        }
    }

    public static class DatabaseExtensions
    {
        /// <summary>
        /// The ids of the drawing's objects of type T (subclasses included): entities of model
        /// space and objects that no block owns.
        /// </summary>
        public static List<ObjectId<T>> GetAllObjectIdsOfType<T>(this Database database) where T : DBObject =>
            TopLevelObjects(database).OfType<T>().Select(o => new ObjectId<T>(o.ObjectId)).ToList();

        /// <summary>The same, for the objects whose runtime class is, or derives from, the given one.</summary>
        public static ObjectIdCollection GetAllObjectIdsOfType(this Database database, RXClass rxClass) =>
            new ObjectIdCollection(TopLevelObjects(database).Where(o => rxClass.ManagedType.IsInstanceOfType(o)).Select(o => o.ObjectId));

        private static IEnumerable<DBObject> TopLevelObjects(Database database) =>
            database.Objects.Where(o => !(o is Entity) || o.OwnerId == database.CurrentSpaceId);
    }

    /// <summary>Named values kept in an object's extension dictionary.</summary>
    public class ExtensionDictionary
    {
        private static readonly Dictionary<(Autodesk.AutoCAD.DatabaseServices.ObjectId, string), ExtensionDictionary> Dictionaries =
            new Dictionary<(Autodesk.AutoCAD.DatabaseServices.ObjectId, string), ExtensionDictionary>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>The object's dictionary of that name; ForWrite creates it, ForRead throws when it is missing.</summary>
        public static ExtensionDictionary Get(Autodesk.AutoCAD.DatabaseServices.ObjectId id, string name, OpenMode mode)
        {
            if (!Dictionaries.TryGetValue((id, name), out var dictionary))
            {
                if (mode != OpenMode.ForWrite)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
                }
                dictionary = Dictionaries[(id, name)] = new ExtensionDictionary();
            }
            return dictionary;
        }

        public T Get<T>(string key) => (T)values[key];
        public void Set<T>(string key, T value) { values[key] = value; }
    }
}

namespace AutoCAD.Extensions.Geometry
{
    public static class Point2dExtensions
    {
        public static Point3d To3d(this Point2d point) => new Point3d(point.X, point.Y, 0);
    }
}
