/*
 * Splits a flat array of doubles into consecutive nine-value Triangles, in order. For example, 18
 * values make two triangles, 10 values throw ArgumentException, and an empty array gives an empty
 * collection.
 */
using System;
using System.Collections.Generic;

namespace CPIXML.Model
{
    public class TriangleCollection : List<Triangle>
    {
        public TriangleCollection(double[] arrayDoubles)
        {
            if (arrayDoubles.Length % 9 != 0)
            {
                throw new ArgumentException("Double array must have mulitple of 9 values.");
            }

            var count = arrayDoubles.Length / 3 / 3;

            for (int i = 0; i < count; i++)
            {
                double[] values = new double[9];
                for (int j = 0; j < 9; j++)
                {
                    values[j] = arrayDoubles[i * 9 + j];
                }

                Add(new Triangle(values));
            }
        }
    }

}
