/*
 * Pairs a 3D vertex with the number exported geometry references.
 */
using Autodesk.AutoCAD.Geometry;

namespace CPIXML.Model.Common
{
    public class CpiPoint
    {
        public Point3d Point { get; set; }

        public int PointNumber { get; set; }
    }
}
