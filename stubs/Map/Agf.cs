// Stand-in for the host: MapGuide byte readers and the AGF geometry reader/writer (OSGeo.MapGuide),
// written from the calls in src/ and the GIS exporters.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OSGeo.MapGuide
{
    /// <summary>Bytes to read once, from the start to the end.</summary>
    public class MgByteReader
    {
        private readonly byte[] bytes;
        private int position;

        internal MgByteReader(byte[] bytes) { this.bytes = bytes; }

        /// <summary>The bytes left, as UTF-8 text.</summary>
        public override string ToString() => Encoding.UTF8.GetString(bytes, position, bytes.Length - position);

        internal byte[] ReadToEnd()
        {
            var rest = bytes.Skip(position).ToArray();
            position = bytes.Length;
            return rest;
        }
    }

    /// <summary>
    /// Writes and reads geometries in AGF, FDO's binary geometry format: little-endian int32 and
    /// double values. A geometry is its type code, then for simple types the dimensionality
    /// (0 XY, 1 XYZ, 2 XYM, 3 XYZM) and its counts and ordinates: a point its position; a line
    /// string the point count and points; a polygon the ring count and per ring the point count and
    /// points; a curve string its start position, the segment count and per segment its type
    /// (130 arc: control and end position; 131 linear: point count and the points after the
    /// start); a curve polygon the ring count and per ring the same as a curve string. Multi
    /// geometries are the member count and each member as a whole geometry.
    /// </summary>
    public class MgAgfReaderWriter
    {
        private const int ArcSegment = 130;
        private const int LinearSegment = 131;

        public MgByteReader Write(MgGeometry geometry)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteGeometry(writer, geometry);
                writer.Flush();
                return new MgByteReader(stream.ToArray());
            }
        }

        public MgGeometry Read(MgByteReader agf)
        {
            using (var reader = new BinaryReader(new MemoryStream(agf.ReadToEnd())))
            {
                return ReadGeometry(reader);
            }
        }

        private static void WriteGeometry(BinaryWriter writer, MgGeometry geometry)
        {
            writer.Write(geometry.GeometryType);
            if (geometry is MgAggregateGeometry aggregate)
            {
                writer.Write(aggregate.Members.Count);
                aggregate.Members.ForEach(m => WriteGeometry(writer, m));
                return;
            }

            var hasZ = geometry.Coordinates().FirstOrDefault()?.HasZ ?? false;
            writer.Write(hasZ ? 1 : 0);
            void Position(MgCoordinate c)
            {
                writer.Write(c.X);
                writer.Write(c.Y);
                if (hasZ)
                {
                    writer.Write(c.HasZ ? c.Z : 0.0);
                }
            }
            void Positions(ICollection<MgCoordinate> points)
            {
                writer.Write(points.Count);
                foreach (var c in points)
                {
                    Position(c);
                }
            }
            void Segments(List<MgCurveSegment> segments)
            {
                Position(segments[0].Start);
                writer.Write(segments.Count);
                foreach (var segment in segments)
                {
                    if (segment is MgArcSegment arc)
                    {
                        writer.Write(ArcSegment);
                        Position(arc.ControlPoint);
                        Position(arc.EndPoint);
                    }
                    else
                    {
                        writer.Write(LinearSegment);
                        Positions(((MgLinearSegment)segment).Points.Skip(1).ToList());
                    }
                }
            }

            switch (geometry)
            {
                case MgPoint point:
                    Position(point.GetCoordinate());
                    break;
                case MgLineString line:
                    Positions(line.Points);
                    break;
                case MgPolygon polygon:
                    writer.Write(1 + polygon.GetInteriorRingCount());
                    Positions(polygon.GetExteriorRing().Points);
                    for (var i = 0; i < polygon.GetInteriorRingCount(); i++)
                    {
                        Positions(polygon.GetInteriorRing(i).Points);
                    }
                    break;
                case MgCurveString curve:
                    Segments(curve.Segments);
                    break;
                case MgCurvePolygon polygon:
                    writer.Write(1 + polygon.GetInteriorRingCount());
                    Segments(polygon.GetExteriorRing().Segments);
                    for (var i = 0; i < polygon.GetInteriorRingCount(); i++)
                    {
                        Segments(polygon.GetInteriorRing(i).Segments);
                    }
                    break;
                default:
                    throw new MgException("AGF: geometry type " + geometry.GeometryType + " is not supported.");
            }
        }

        private static MgGeometry ReadGeometry(BinaryReader reader)
        {
            var type = reader.ReadInt32();
            // Only MultiPolygon and MultiCurvePolygon are read as multi geometries in this stub;
            // any other type code outside the simple ones below throws MgException, unlike
            // MapGuide, whose reader also handles multi points, multi line strings, multi curve
            // strings and mixed multi geometries.
            switch (type)
            {
                case MgGeometryType.MultiPolygon:
                    return new MgMultiPolygon(Members(reader).Cast<MgPolygon>());
                case MgGeometryType.MultiCurvePolygon:
                    return new MgMultiCurvePolygon(Members(reader).Cast<MgCurvePolygon>());
            }

            var dimensionality = reader.ReadInt32();
            bool hasZ = (dimensionality & 1) != 0, hasM = (dimensionality & 2) != 0;
            MgCoordinate Position()
            {
                var x = reader.ReadDouble();
                var y = reader.ReadDouble();
                var z = hasZ ? reader.ReadDouble() : double.NaN;
                // This stub reads M ordinates and drops them, and the writer never writes them,
                // whereas MapGuide's coordinates keep the M value.
                if (hasM)
                {
                    reader.ReadDouble();
                }
                return new MgCoordinate(x, y, z, hasZ);
            }
            List<MgCoordinate> Positions() => Enumerable.Range(0, reader.ReadInt32()).Select(i => Position()).ToList();
            List<MgCurveSegment> Segments()
            {
                var start = Position();
                var segments = new List<MgCurveSegment>();
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var segmentType = reader.ReadInt32();
                    if (segmentType == ArcSegment)
                    {
                        var control = Position();
                        var end = Position();
                        segments.Add(new MgArcSegment(start, end, control));
                        start = end;
                    }
                    else if (segmentType == LinearSegment)
                    {
                        var points = new[] { start }.Concat(Positions()).ToList();
                        segments.Add(new MgLinearSegment(points));
                        start = points[points.Count - 1];
                    }
                    else
                    {
                        throw new MgException("AGF: segment type " + segmentType + " is not supported.");
                    }
                }
                return segments;
            }

            switch (type)
            {
                case MgGeometryType.Point:
                    return new MgPoint(Position());
                case MgGeometryType.LineString:
                    return new MgLineString(Positions());
                case MgGeometryType.Polygon:
                    var rings = Enumerable.Range(0, reader.ReadInt32()).Select(i => new MgLinearRing(Positions())).ToList();
                    return new MgPolygon(rings[0], rings.Skip(1));
                case MgGeometryType.CurveString:
                    return new MgCurveString(Segments());
                case MgGeometryType.CurvePolygon:
                    var curveRings = Enumerable.Range(0, reader.ReadInt32()).Select(i => new MgCurveRing(Segments())).ToList();
                    return new MgCurvePolygon(curveRings[0], curveRings.Skip(1));
                default:
                    throw new MgException("AGF: geometry type " + type + " is not supported.");
            }
        }

        private static List<MgGeometry> Members(BinaryReader reader) =>
            Enumerable.Range(0, reader.ReadInt32()).Select(i => ReadGeometry(reader)).ToList();
    }
}
