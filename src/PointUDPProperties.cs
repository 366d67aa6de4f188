/*
 * Converts a Civil 3D point user-defined property into one C3DSolidProperties entry. GetProperty
 * picks a handler from the runtime type name of the UDP (integer, string, double or boolean) and
 * falls back to a default handler for null or any other type. GetCpiProperty on that handler then
 * reads the point's value for the property. The chosen UDP lives in a static field that every
 * constructor overwrites, so a handler must be used before another is created, as the point
 * exporters do by chaining the two calls.
 */
using CPIXML.Model.Common;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.Civil.DatabaseServices.Styles;

using UDP = Autodesk.Civil.DatabaseServices.UDP;

using Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace CPIXML.Model
{
    internal abstract class PointUDPHandling
    {
        /// <summary>
        /// Static, so it holds only the most recently passed UDP, not one per handler instance.
        /// </summary>
        protected static UDP UserDefinedProperty { get; set; }

        /// <summary>
        /// gets the data
        /// static function as the objects are not instantiated
        /// </summary>
        /// <param name="userDefinedProperty"></param>
        /// <returns></returns>
        public static PointUDPHandling GetProperty(UDP userDefinedProperty)
        {
            // A null UDP gets the default handler, whose result is a property with no name and no
            // value.
            if (userDefinedProperty == null)
            {
                return new UDPDefaultHandling(userDefinedProperty);
            }

            UserDefinedProperty = userDefinedProperty;

            // Matching is on the simple class name, so a runtime type with any other name,
            // including a subclass, goes to the default handler.
            switch (userDefinedProperty.GetType().Name)
            {
                case nameof(UDPInteger):
                    return new UDPIntegerHandling(userDefinedProperty);
                case nameof(UDPString):
                    return new UDPStringHandling(userDefinedProperty);
                case nameof(UDPDouble):
                    return new UDPDoubleHandling(userDefinedProperty);
                case nameof(UDPBoolean):
                    return new UDPBoolHandling(userDefinedProperty);
                default:
                    return new UDPDefaultHandling(userDefinedProperty);
            }
        }

        public abstract C3DSolidProperties GetCpiProperty(CogoPoint PointToExport);

        public PointUDPHandling(UDP userDefinedProperty)
        {
            UserDefinedProperty = userDefinedProperty;
        }

    }
    internal class UDPIntegerHandling : PointUDPHandling
    {
        public UDPIntegerHandling(UDP userDefinedProperty) : base(userDefinedProperty)
        {
        }

        public override C3DSolidProperties GetCpiProperty(CogoPoint PointToExport)
        {
            var result = new C3DSolidProperties();
            // The cast reads the shared static field, so it depends on no other handler having
            // been constructed since this one.
            UDPInteger integerProperty = (UDPInteger)UserDefinedProperty;

            result.Name = integerProperty.Name;

            try
            {
                // On failure only Value is set to an empty string, and ValueLong keeps whatever
                // default a new C3DSolidProperties has.
                result.ValueLong = PointToExport.GetUDPValue(integerProperty);
            }
            catch 
            {
                result.Value = "";
            }
            
            return result;

        }
    }
    internal class UDPStringHandling : PointUDPHandling
    {
        public UDPStringHandling(UDP userDefinedProperty) : base(userDefinedProperty)
        {
        }

        public override C3DSolidProperties GetCpiProperty(CogoPoint PointToExport)
        {
            var result = new C3DSolidProperties();
            UDPString stringProperty = (UDPString)UserDefinedProperty;

            result.Name = stringProperty.Name;

            try
            {
                // The string value goes into Value, and a read failure leaves it empty.
                result.Value = PointToExport.GetUDPValue(stringProperty);
            }
            catch
            {
                result.Value = "";
            }

            return result;
        }
    }
    internal class UDPDoubleHandling : PointUDPHandling
    {
        public UDPDoubleHandling(UDP userDefinedProperty) : base(userDefinedProperty)
        {
        }

        public override C3DSolidProperties GetCpiProperty(CogoPoint PointToExport)
        {
            var result = new C3DSolidProperties();
            UDPDouble doubleProperty = (UDPDouble)UserDefinedProperty;

            result.Name = doubleProperty.Name;

            try
            {
                // A failed read sets Value to an empty string and leaves ValueDouble at its
                // default.
                result.ValueDouble = PointToExport.GetUDPValue(doubleProperty);
            }
            catch
            {
                result.Value = "";
            }

            return result;

        }
    }
    internal class UDPBoolHandling : PointUDPHandling
    {
        public UDPBoolHandling(UDP userDefinedProperty) : base(userDefinedProperty)
        {
        }

        public override C3DSolidProperties GetCpiProperty(CogoPoint PointToExport)
        {
            var result = new C3DSolidProperties();
            UDPBoolean booleanProperty = (UDPBoolean)UserDefinedProperty;

            result.Name = booleanProperty.Name;

            try
            {
                // The boolean is stored as text through ToString, giving "True" or "False" rather
                // than a numeric field.
                result.Value = PointToExport.GetUDPValue(booleanProperty).ToString();
            }
            catch
            {
                result.Value = "";
            }

            return result;
        }
    }
    internal class UDPDefaultHandling : PointUDPHandling
    {
        public UDPDefaultHandling(UDP userDefinedProperty) : base(userDefinedProperty)
        {
        }

        public override C3DSolidProperties GetCpiProperty(CogoPoint PointToExport)
        {
            // The returned property has no name or value set.
            return new C3DSolidProperties();
        }
    }
}
