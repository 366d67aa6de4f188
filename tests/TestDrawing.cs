using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

// The host's state (active document, working database) and the CpiId counter are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CPIXML.Tests
{
    /// <summary>
    /// A new drawing in the host stand-in, made the active document as Civil 3D would have it,
    /// with calls to put entities and layers into it.
    /// </summary>
    public sealed class TestDrawing
    {
        public TestDrawing(string name = "Test Site.dwg")
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllText(Path, "");
            Document = Application.DocumentManager.Add(Path);
            Application.DocumentManager.MdiActiveDocument = Document;
        }

        public string Path { get; }
        public Document Document { get; }
        public Database Database => Document.Database;

        /// <summary>Appends the entities to model space and returns the id of the first.</summary>
        public ObjectId Add(params Entity[] entities)
        {
            var first = ObjectId.Null;
            using (var tr = Database.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(Database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                foreach (var entity in entities)
                {
                    var id = modelSpace.AppendEntity(entity);
                    tr.AddNewlyCreatedDBObject(entity, true);
                    first = first.IsNull ? id : first;
                }
                tr.Commit();
            }
            return first;
        }

        public ObjectId AddLayer(string name, Color color)
        {
            using (var tr = Database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(Database.LayerTableId, OpenMode.ForWrite);
                var id = layers.Add(new LayerTableRecord { Name = name, Color = color });
                tr.Commit();
                return id;
            }
        }

        /// <summary>Runs the action in a transaction on this drawing, as the handlers' TransactionHelper.Wrap does.</summary>
        public T Read<T>(Func<Transaction, T> action)
        {
            using (var tr = Database.TransactionManager.StartTransaction())
            {
                var result = action(tr);
                tr.Commit();
                return result;
            }
        }
    }
}
