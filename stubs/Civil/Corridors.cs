// Stand-in for the host: Civil 3D corridors (Corridor, CorridorCollection in
// Autodesk.Civil.DatabaseServices; CivilDocument.CorridorCollection), written from the calls in src/.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        /// <summary>The drawing's corridors.</summary>
        public CorridorCollection CorridorCollection => new CorridorCollection(Database);
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A corridor; the stand-in keeps only its name and description.</summary>
    public class Corridor : Entity
    {
        internal Corridor() { }
    }

    /// <summary>The ids of the drawing's corridors.</summary>
    public class CorridorCollection : IEnumerable<ObjectId>
    {
        private readonly Database database;

        internal CorridorCollection(Database database) { this.database = database; }

        /// <summary>Adds an empty corridor of that name to model space.</summary>
        public ObjectId Add(string corridorName)
        {
            var corridor = new Corridor { Name = corridorName };
            return ((BlockTableRecord)database.CurrentSpaceId.Target).AppendEntity(corridor);
        }

        public IEnumerator<ObjectId> GetEnumerator() => Ids().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IEnumerable<ObjectId> Ids() => database.Objects.OfType<Corridor>().Select(c => c.ObjectId);
    }
}
