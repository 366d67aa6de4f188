// Stand-in for the host: Civil 3D COGO points, their user-defined properties and point styles
// (Autodesk.Civil.DatabaseServices[.Styles], CivilDocument.CogoPoints/PointUDPs/Styles), written
// from the calls in src/.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        private readonly UDPCollection pointUDPs = new UDPCollection();

        /// <summary>The drawing's COGO points.</summary>
        public CogoPointCollection CogoPoints => new CogoPointCollection(Database);

        /// <summary>The user-defined properties the drawing's points can carry.</summary>
        public UDPCollection PointUDPs => pointUDPs;

        /// <summary>The drawing's styles.</summary>
        public StylesRoot Styles => new StylesRoot(Database);
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>The ids of the drawing's COGO points, in the order they were added.</summary>
    public class CogoPointCollection : IEnumerable<ObjectId>
    {
        private readonly Database database;

        internal CogoPointCollection(Database database) { this.database = database; }

        /// <summary>
        /// Adds a point with that location and raw description to model space. It takes the next
        /// free point number (one more than the highest in the drawing) either way.
        /// </summary>
        public ObjectId Add(Point3d location, string description, bool useNextPointNumber)
        {
            var number = Points().Select(p => p.PointNumber).DefaultIfEmpty(0u).Max() + 1;
            var point = new CogoPoint
            {
                Easting = location.X,
                Northing = location.Y,
                Elevation = location.Z,
                RawDescription = description,
                PointNumber = number,
            };
            return Entity.AddToModelSpace(database, point);
        }

        public IEnumerator<ObjectId> GetEnumerator() => Points().Select(p => p.ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IEnumerable<CogoPoint> Points() => database.Objects.OfType<CogoPoint>();
    }

    public class CogoPoint : Entity
    {
        private readonly Dictionary<UDP, object> udpValues = new Dictionary<UDP, object>();

        internal CogoPoint() { }

        public string PointName { get; set; } = "";
        public uint PointNumber { get; set; }
        public double Easting { get; set; }
        public double Northing { get; set; }

        /// <summary>NaN for a point without elevation.</summary>
        public double Elevation { get; set; }

        public Point3d Location => new Point3d(Easting, Northing, Elevation);
        public string RawDescription { get; set; } = "";

        /// <summary>The raw description as expanded by description keys; the stand-in has none, so the two are the same.</summary>
        public string FullDescription => RawDescription;

        public int GetUDPValue(UDPInteger udp) => (int)Value(udp);
        public string GetUDPValue(UDPString udp) => (string)Value(udp);
        public double GetUDPValue(UDPDouble udp) => (double)Value(udp);
        public bool GetUDPValue(UDPBoolean udp) => (bool)Value(udp);

        public void SetUDPValue(UDPInteger udp, int value) { udpValues[udp] = value; }
        public void SetUDPValue(UDPString udp, string value) { udpValues[udp] = value; }
        public void SetUDPValue(UDPDouble udp, double value) { udpValues[udp] = value; }
        public void SetUDPValue(UDPBoolean udp, bool value) { udpValues[udp] = value; }

        internal override IEnumerable<Point3d> ExtentPoints() =>
            new[] { new Point3d(Easting, Northing, double.IsNaN(Elevation) ? 0 : Elevation) };

        /// <summary>The value set on this point; a property it has no value for throws.</summary>
        private object Value(UDP udp)
        {
            if (!udpValues.TryGetValue(udp, out var value))
            {
                throw new Exception(ErrorStatus.KeyNotFound);
            }
            return value;
        }
    }

    /// <summary>A user-defined property of points; its class says the type of its values.</summary>
    public abstract class UDP
    {
        protected UDP(string name, string description) { Name = name; Description = description; }
        public string Name { get; }
        public string Description { get; }
    }

    public sealed class UDPInteger : UDP
    {
        public UDPInteger(string name, string description) : base(name, description) { }
    }

    public sealed class UDPString : UDP
    {
        public UDPString(string name, string description) : base(name, description) { }
    }

    public sealed class UDPDouble : UDP
    {
        public UDPDouble(string name, string description) : base(name, description) { }
    }

    public sealed class UDPBoolean : UDP
    {
        public UDPBoolean(string name, string description) : base(name, description) { }
    }

    /// <summary>The user-defined properties of a drawing's points, in the order they were added.</summary>
    public class UDPCollection : IEnumerable<UDP>
    {
        private readonly List<UDP> items = new List<UDP>();

        internal UDPCollection() { }

        public void Add(UDP udp) { items.Add(udp); }

        public IEnumerator<UDP> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public abstract class StyleBase : DBObject
    {
        public string Name { get; set; } = "";
    }

    public class PointStyle : StyleBase
    {
        internal PointStyle() { }
    }

    /// <summary>The drawing's styles, by kind.</summary>
    public class StylesRoot
    {
        private readonly Database database;

        internal StylesRoot(Database database) { this.database = database; }

        public PointStyleCollection PointStyles => new PointStyleCollection(database);
    }

    /// <summary>The drawing's point styles.</summary>
    public class PointStyleCollection : IEnumerable<ObjectId>
    {
        private readonly Database database;

        internal PointStyleCollection(Database database) { this.database = database; }

        /// <summary>Adds a point style of that name to the drawing; returns its id.</summary>
        public ObjectId Add(string name) => database.AddObject(new PointStyle { Name = name });

        public IEnumerator<ObjectId> GetEnumerator() => database.Objects.OfType<PointStyle>().Select(s => s.ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
