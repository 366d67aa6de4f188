// Stand-in for the host: AutoCAD boundary representation and its surface meshing
// (Autodesk.AutoCAD.BoundaryRepresentation), written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public enum Element2dShape { AllTriangles = 3 }

    /// <summary>The boundary representation of an entity.</summary>
    public class Brep : IDisposable
    {
        public Brep(Entity entity) { Entity = entity; }
        internal Entity Entity { get; }
        public void Dispose() { }
    }

    /// <summary>
    /// Settings for meshing faces. The stand-in's solids are already triangle meshes, so the mesh
    /// is made of those triangles whatever the settings.
    /// </summary>
    public class Mesh2dControl : IDisposable
    {
        public Element2dShape ElementShape { get; set; }
        public void Dispose() { }
    }

    /// <summary>Which breps to mesh, each with its control.</summary>
    public class Mesh2dFilter : IDisposable
    {
        internal readonly List<Brep> Breps = new List<Brep>();

        public void Insert(object key, Mesh2dControl value)
        {
            if (key is Brep brep)
            {
                Breps.Add(brep);
            }
        }

        public void Dispose() { }
    }

    /// <summary>The mesh of the filter's breps: for a Solid3d, one element per triangle of its surface.</summary>
    public class Mesh2d : IDisposable
    {
        public Mesh2d(Mesh2dFilter filter)
        {
            Element2ds = filter.Breps
                .Select(b => b.Entity)
                .OfType<Solid3d>()
                .SelectMany(s => s.Triangles)
                .Select(t => new Element2d(t.Select(p => new Node(p)).ToList()))
                .ToList();
        }

        public IEnumerable<Element2d> Element2ds { get; }
        public void Dispose() { }
    }

    public class Element2d : IDisposable
    {
        internal Element2d(IEnumerable<Node> nodes) { Nodes = nodes; }
        public IEnumerable<Node> Nodes { get; }
        public void Dispose() { }
    }

    public class Node : IDisposable
    {
        internal Node(Point3d point) { Point = point; }
        public Point3d Point { get; }
        public void Dispose() { }
    }
}
