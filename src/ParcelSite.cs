/*
 * Reads the name or description of the Civil site that a parcel belongs to. Both public lookups go
 * through GetSite, which opens the site read-only inside the caller's transaction, so that
 * transaction must still be open.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace CPIXML.Model
{
    public partial class ParcelHandling
    {
        /// <summary>
        /// The name of the site the parcel belongs to.
        /// </summary>
        public static string GetSiteName(Parcel parcel, Transaction ta)
        {
            return GetSite(parcel, ta).Name;
        }

        public static string GetSiteDescription(Parcel parcel, Transaction ta)
        {
            return GetSite(parcel, ta).Description;
        }

        private static Site GetSite(Parcel parcel, Transaction ta)
        {
            return (Site)ta.GetObject(parcel.SiteId, OpenMode.ForRead);
        }
    }
}
