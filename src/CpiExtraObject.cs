/*
 * Gives objects with no export data an exporter whose two overrides each return a new empty
 * collection, so callers get zero vertices and zero properties for them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System.Collections.Generic;

namespace CPIXML.Model
{
    class CpiExtraObject : CpiBaseLineObject
    {
        public CpiExtraObject(DBObject lineToExport) : base(lineToExport) { }

        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            return new List<C3DSolidProperties>();
        }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            return new Point3dCollection();
        }

    }
}
