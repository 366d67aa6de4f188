// The example host: it stands in for Civil 3D starting the plug-in. It builds a small drawing in
// the host stand-in (COGO points under two codes, a polyline with an arc, a TIN surface), makes
// it the active document and runs the CPIXMLEXPORT command the way the host does: by finding the
// method that carries that command name in the plug-in's assembly.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        var path = Path.GetFullPath(args.Length > 0 ? args[0] : "Example Site.dwg");
        File.WriteAllText(path, "");
        var document = Application.DocumentManager.Add(path);
        Application.DocumentManager.MdiActiveDocument = document;
        BuildDrawing(document.Database);

        Type[] types;
        try
        {
            types = Assembly.Load("CPIXML").GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            // Without WPF the dialog's type cannot load; the host still finds the command class.
            types = e.Types.Where(t => t != null).ToArray();
        }
        var command = types.SelectMany(t => t.GetMethods())
            .First(m => IsCommand(m, "CPIXMLEXPORT"));
        try
        {
            command.Invoke(Activator.CreateInstance(command.DeclaringType), null);
            return 0;
        }
        catch (System.Exception e)
        {
            var cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            Console.Error.WriteLine("CPIXMLEXPORT stopped: " + cause.GetType().Name + ": " + cause.Message);
            Console.Error.WriteLine("The export dialog needs WPF (Windows with .NET Framework 4.8).");
            return 1;
        }
    }

    private static bool IsCommand(MethodInfo method, string name)
    {
        try
        {
            return method.GetCustomAttributes<CommandMethodAttribute>().Any(a => a.GlobalName == name);
        }
        catch (FileNotFoundException)
        {
            // A method whose signature names a WPF type cannot be inspected without WPF.
            return false;
        }
    }

    private static void BuildDrawing(Database db)
    {
        var civil = CivilApplication.ActiveDocument;
        civil.CogoPoints.Add(new Point3d(100, 200, 10), "TREE", true);
        civil.CogoPoints.Add(new Point3d(110, 205, 11), "TREE", true);
        civil.CogoPoints.Add(new Point3d(120, 190, 9.5), "MANHOLE", true);

        using (var tr = db.TransactionManager.StartTransaction())
        {
            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            var modelSpace = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            var polyline = new Polyline();
            polyline.AddVertexAt(0, new Point2d(100, 180), 0, 0, 0);
            polyline.AddVertexAt(1, new Point2d(130, 180), 1, 0, 0);
            polyline.AddVertexAt(2, new Point2d(130, 200), 0, 0, 0);
            polyline.Layer = "0";
            modelSpace.AppendEntity(polyline);
            tr.AddNewlyCreatedDBObject(polyline, true);
            tr.Commit();
        }

        var surfaceId = TinSurface.Create(db, "Ground");
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var surface = (TinSurface)tr.GetObject(surfaceId, OpenMode.ForWrite);
            surface.AddVertices(new Point3dCollection(new[]
            {
                new Point3d(90, 170, 8), new Point3d(140, 170, 9), new Point3d(140, 215, 12), new Point3d(90, 215, 10), new Point3d(115, 195, 11),
            }));
            tr.Commit();
        }
    }
}
