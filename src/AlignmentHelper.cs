/*
 * Turns an alignment into an ordered list of sample points. The constructor stores the id and at
 * once calls ReadVertices, which opens the alignment in a transaction and orders its curves by
 * start station through SortEntities. It then fills Vertices: lines add their start and end
 * points, and every other curve type adds points along the alignment at the given distance step.
 */
using Autodesk.Civil.DatabaseServices;
using AutoCAD.Extensions.DatabaseServices;
using AutoCAD.Extensions.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace CPIXML.Model
{
    public class AlignmentHelper
    {
        public Autodesk.AutoCAD.Geometry.Point3dCollection Vertices { get; set; }
        public Autodesk.AutoCAD.DatabaseServices.ObjectId AlignmentId{ get; set; }


        public AlignmentHelper(Autodesk.AutoCAD.DatabaseServices.ObjectId objectId, double segmentLength) {
            AlignmentId =
                objectId;
            ReadVertices(segmentLength);
        }

        private void ReadVertices(double segmentLength) {
            TransactionHelper.Wrap(ta =>
            {
                Vertices = new Autodesk.AutoCAD.Geometry.Point3dCollection();

                var alignment =
                    (Alignment)ta.GetObject(AlignmentId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);


                var sortedEntities =
                      SortEntities(alignment.Entities);

                foreach (AlignmentCurve item in sortedEntities)
                {
                    //is line
                    if (item.EntityType == AlignmentEntityType.Line)
                    {
                        var line =
                            (AlignmentLine)item;

                        Vertices.Add(line.StartPoint.To3d());
                        Vertices.Add(line.EndPoint.To3d());
                        continue;
                    }

                    var startdis =
                        alignment.GetDistAtPoint(item.StartPoint.To3d());

                    var enddis =
                        alignment.GetDistAtPoint(item.EndPoint.To3d());

                    double dis = startdis;

                    // Sampling starts at the curve's start distance and stops before its end
                    // distance. For example, start 100, end 125 and step 10 give points at 100,
                    // 110 and 120, and the point at 125 is not added.
                    while (dis < enddis)
                    {
                        Vertices.Add(alignment.GetPointAtDist(dis));

                        dis = dis + segmentLength;
                    }
                }


            }, false);
        }

        public List<AlignmentCurve> SortEntities(AlignmentEntityCollection collection)
        {
            List<AlignmentCurve> result = new List<AlignmentCurve>();


            foreach (AlignmentCurve item in collection)
            {
                result.Add(item);
            }

            // If ordering throws, the list is returned unsorted, in collection order.
            try
            {
                result =
                    result.OrderBy(curve => curve.StartStation).ToList();

            }
            catch 
            {

                return result;
            }
            return result;
        }
    }
}
