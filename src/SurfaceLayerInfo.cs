using Autodesk.AutoCAD.DatabaseServices;
using CPIXML.Model.Common;

namespace CPIXML.Model
{
    partial class CpiTinSurface
    {
        /// <summary>
        /// The material follows the surface's layer, block and colour, as for every other object.
        /// </summary>
        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            cpiobject.SetLayerInfo(SurfaceToExport.LayerId, SurfaceToExport.BlockId, trans, SurfaceToExport.Color);
        }
    }

    partial class CpiTinVolume
    {
        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            cpiobject.SetLayerInfo(SurfaceToExport.LayerId, SurfaceToExport.BlockId, trans, SurfaceToExport.Color);
        }
    }
}
