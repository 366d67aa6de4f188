using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace CPIXML.Model.Common
{
    /// <summary>
    /// Builds the triangles of the sphere, cube and tree representations and reads the triangles
    /// of a 3D solid. Every face is a closed triangle: four points, the last repeating the first,
    /// which is the only form CpiObject.GetCpiSolidNew writes. Triangles run counter-clockwise
    /// seen from outside, and shared corners are the same Point3d values, so CpiObject merges them
    /// into one numbered point.
    /// </summary>
    public static class SolidHelper
    {
        // Latitude bands of a sphere, pole to pole, and segments around the vertical axis of
        // spheres and trunks.
        private const int SphereBands = 8;
        private const int Segments = 12;

        // Tree proportions as parts of the size, which is the tree's full height: a trunk of 0.4
        // tapering from 0.15 to 0.1 wide, and on it a crown sphere 0.6 across.
        public static double GetTreeTopDiameter(double size) => size * 0.6;
        public static double GetTreeBaseHeight(double size) => size * 0.4;
        public static double GetTreeBaseButtomDiameter(double size) => size * 0.15;
        public static double GetTreeBaseTopDiameter(double size) => size * 0.1;

        /// <summary>
        /// A sphere of diameter size centred on position, 8 bands by 12 segments (168 triangles).
        /// </summary>
        public static List<Point3dCollection> GetSphereFaces(double size, Point3d position)
        {
            double radius = size / 2;
            // One ring of points per latitude; the first and the last ring are the poles, one
            // point each.
            var rings = new Point3d[SphereBands + 1][];
            for (int i = 0; i <= SphereBands; i++)
            {
                double polar = Math.PI * i / SphereBands;
                double z = position.Z + radius * Math.Cos(polar);
                rings[i] = (i == 0 || i == SphereBands)
                    ? new[] { new Point3d(position.X, position.Y, z) }
                    : Ring(position.X, position.Y, z, radius * Math.Sin(polar));
            }

            var faces = new List<Point3dCollection>();
            for (int j = 0; j < Segments; j++)
            {
                int k = (j + 1) % Segments;
                faces.Add(Triangle(rings[0][0], rings[1][j], rings[1][k]));
                for (int i = 1; i < SphereBands - 1; i++)
                {
                    faces.Add(Triangle(rings[i][j], rings[i + 1][j], rings[i + 1][k]));
                    faces.Add(Triangle(rings[i][j], rings[i + 1][k], rings[i][k]));
                }
                faces.Add(Triangle(rings[SphereBands][0], rings[SphereBands - 1][k], rings[SphereBands - 1][j]));
            }
            return faces;
        }

        /// <summary>
        /// An axis-aligned cube of side size centred on position (12 triangles).
        /// </summary>
        public static List<Point3dCollection> GetCubeFaces(double size, Point3d position)
        {
            double h = size / 2;
            // Corner i lies on the + side in x, y, z where bit 0, 1, 2 of i is set.
            var c = new Point3d[8];
            for (int i = 0; i < 8; i++)
            {
                c[i] = new Point3d(position.X + ((i & 1) != 0 ? h : -h), position.Y + ((i & 2) != 0 ? h : -h), position.Z + ((i & 4) != 0 ? h : -h));
            }

            // Bottom, top, front (-y), back (+y), left (-x), right (+x).
            int[][] sides =
            {
                new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
                new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 },
            };
            var faces = new List<Point3dCollection>();
            foreach (int[] s in sides)
            {
                faces.Add(Triangle(c[s[0]], c[s[1]], c[s[2]]));
                faces.Add(Triangle(c[s[0]], c[s[2]], c[s[3]]));
            }
            return faces;
        }

        /// <summary>
        /// A tree of height size standing on position: the crown's faces first, then the trunk's.
        /// The trunk is a closed frustum GetTreeBaseHeight high, GetTreeBaseButtomDiameter wide at
        /// position and GetTreeBaseTopDiameter at its top; the crown is a sphere of
        /// GetTreeTopDiameter resting on the trunk.
        /// </summary>
        public static List<List<Point3dCollection>> GetTreeFaces(double size, Point3d position)
        {
            double baseHeight = GetTreeBaseHeight(size);
            double topDiameter = GetTreeTopDiameter(size);
            var crownCentre = new Point3d(position.X, position.Y, position.Z + baseHeight + topDiameter / 2);
            List<Point3dCollection> crown = GetSphereFaces(topDiameter, crownCentre);

            Point3d[] bottom = Ring(position.X, position.Y, position.Z, GetTreeBaseButtomDiameter(size) / 2);
            Point3d[] top = Ring(position.X, position.Y, position.Z + baseHeight, GetTreeBaseTopDiameter(size) / 2);
            var bottomCentre = position;
            var topCentre = new Point3d(position.X, position.Y, position.Z + baseHeight);
            var trunk = new List<Point3dCollection>();
            for (int j = 0; j < Segments; j++)
            {
                int k = (j + 1) % Segments;
                trunk.Add(Triangle(bottomCentre, bottom[k], bottom[j]));
                trunk.Add(Triangle(bottom[j], bottom[k], top[k]));
                trunk.Add(Triangle(bottom[j], top[k], top[j]));
                trunk.Add(Triangle(topCentre, top[j], top[k]));
            }

            return new List<List<Point3dCollection>> { crown, trunk };
        }

        /// <summary>
        /// The solid's surface as triangles, meshed through the boundary representation. An element
        /// with more than three nodes would be split into a fan of triangles. A solid that cannot
        /// be meshed gives no faces.
        /// </summary>
        public static List<Point3dCollection> GetFacesWithVertices(Solid3d solid)
        {
            var faces = new List<Point3dCollection>();
            try
            {
                using (var brep = new Brep(solid))
                using (var control = new Mesh2dControl())
                using (var filter = new Mesh2dFilter())
                {
                    control.ElementShape = Element2dShape.AllTriangles;
                    filter.Insert(brep, control);
                    using (var mesh = new Mesh2d(filter))
                    {
                        foreach (Element2d element in mesh.Element2ds)
                        {
                            var nodes = new List<Point3d>();
                            foreach (Node node in element.Nodes)
                            {
                                nodes.Add(node.Point);
                                node.Dispose();
                            }
                            element.Dispose();

                            for (int i = 1; i + 1 < nodes.Count; i++)
                            {
                                faces.Add(Triangle(nodes[0], nodes[i], nodes[i + 1]));
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                return new List<Point3dCollection>();
            }
            return faces;
        }

        private static Point3d[] Ring(double x, double y, double z, double radius)
        {
            var ring = new Point3d[Segments];
            for (int j = 0; j < Segments; j++)
            {
                double angle = 2 * Math.PI * j / Segments;
                ring[j] = new Point3d(x + radius * Math.Cos(angle), y + radius * Math.Sin(angle), z);
            }
            return ring;
        }

        private static Point3dCollection Triangle(Point3d a, Point3d b, Point3d c)
        {
            return new Point3dCollection(new[] { a, b, c, a });
        }
    }
}
