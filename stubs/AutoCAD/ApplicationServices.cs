// Stand-in for the host: the AutoCAD application, its documents, command line and main window
// (Autodesk.AutoCAD.ApplicationServices[.Core], .EditorInput, .Windows), written from the calls in src/.
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
    }

    /// <summary>An open drawing: its file name, its database and its command line.</summary>
    public class Document
    {
        internal Document(string name, Database database)
        {
            Name = name;
            Database = database;
            Editor = new Editor();
        }

        /// <summary>The drawing's file name, as given when it was opened.</summary>
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
    }

    public class DocumentCollection
    {
        private Document active;

        internal DocumentCollection() { }

        /// <summary>The active document; setting it also makes its database the working database.</summary>
        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
            }
        }

        /// <summary>Opens a new document on an empty drawing whose file name is the given one.</summary>
        public Document Add(string templateFileName)
        {
            var database = new Database(true, true) { Filename = templateFileName };
            return new Document(templateFileName, database);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>The host's version (AutoCAD R24.3, under Civil 3D 2024).</summary>
        public static Version Version => new Version(24, 3);

        public static Windows.Window MainWindow { get; } = new Windows.Window();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>The command line of a document.</summary>
    public class Editor
    {
        internal Editor() { }

        /// <summary>Writes the message, formatted with the parameters when there are any, to the console.</summary>
        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        internal Window() { }

        /// <summary>The title bar text, naming the active document's file.</summary>
        public string Text
        {
            get
            {
                var document = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                return "Autodesk Civil 3D - [" + (document == null ? "" : Path.GetFileName(document.Name)) + "]";
            }
        }
    }
}
