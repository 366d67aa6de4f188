/*
 * Carries one named property value as text, double or long. The defaults (empty strings, NaN,
 * zero) mark which form is unset, and the export uses that to choose a datatype.
 */
using System;

namespace CPIXML.Model.Common
{
    public class C3DSolidProperties
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public Double ValueDouble { get; set; }
        public string Unit { get; set; }
        public long ValueLong { get; set; }
        public C3DSolidProperties()
        {
            Name = "";
            Value = "";
            ValueDouble = Double.NaN;
            Unit = null;
            ValueLong = 0;
           
        }
    }
}
