/*
 * Holds one triangle as three points read from nine doubles, x y z per vertex. For example,
 * 0,0,0,1,0,0,0,1,0 gives vertices at (0,0,0), (1,0,0) and (0,1,0); any other length throws.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace CPIXML.Model
{
    public struct Triangle
    {

        private Point3d[] _points;

        public Triangle(double[] values)
        {
            if (values.Length != 9)
            {
                throw new ArgumentException("Double array must have 9 values.");
            }

            _points = new Point3d[3];

            for (int i = 0; i < 3; i++)
            {
                _points[i] = new Point3d(values[i * 3], values[i * 3 + 1], values[i * 3 + 2]);
            }
        }

        public Point3d Vertex1 => _points[0];

        public Point3d Vertex2 => _points[1];

        public Point3d Vertex3 => _points[2];
    }
}
