/*
 * Wrappers that pair a typed drawing object ID with the attributes collected for export and an
 * Export flag that says whether the object is included. Exportable<T> holds the ID, fixed at
 * construction, and the flag, which starts false like any bool. Each subclass adds plain settable
 * fields for one kind of object, and callers fill these after construction. ExportableGISData
 * stands apart: it holds only a layer name and a GisType and has no object ID. EnumExtensions
 * turns enum values into display text taken from their Description attributes.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCAD.Extensions.DatabaseServices;
using System;
using System.ComponentModel;
using System.Reflection;

namespace CPIXML.Model.Export
{
	/// <summary>
	/// Base for every export wrapper here except ExportableGISData; the constraint limits T to
	/// database object types.
	/// </summary>
	public class Exportable<T> where T : DBObject
	{
		/// <summary>
		/// The constructor does not set this, so a new wrapper stays excluded (false) until a
		/// caller sets it. ExportSurfaces tests the matching family entry's Export instead of this
		/// flag.
		/// </summary>
		public bool Export
		{
			get;
			set;
		}
		/// <summary>
		/// Get-only and assigned once in the constructor, so the wrapper can never be pointed at
		/// another object.
		/// </summary>
		public ObjectId<T> ObjectId { get; }
		public Exportable(ObjectId<T> objectId)
		{
			this.ObjectId = objectId;
		}
	}
	public class ExportableAlignment : Exportable<Autodesk.AutoCAD.DatabaseServices.Entity>
	{

		public string Name { get; set; }
		public string Type { get; set; }
		public string Layer { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId LayerId { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId BlockId { get; set; }
		public Autodesk.AutoCAD.Colors.Color Color { get; set; }
		public string Description { get; set; }
		public ExportableAlignment(ObjectId<Entity> objectId) : base(objectId)
		{
		}

	}
	public class ExportableBlock : Exportable<Autodesk.Aec.DatabaseServices.BlockReference>
	{

		public string LayerName { get; set; }
		public string BlockName { get; set; }
		public ExportableBlockType Type { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId LayerID { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId BlockID { get; set; }
		public Autodesk.AutoCAD.Colors.Color Color
		{
			get;
			set;
		}
		public ExportableBlock(ObjectId<Autodesk.Aec.DatabaseServices.BlockReference> block) : base(block)
		{
		}
	}
	/// <summary>
	/// Wraps a 3D solid, not a corridor object; the corridor, region and station values are kept
	/// beside it, with stations stored as text.
	/// </summary>
	public class ExportableCorridor : Exportable<Autodesk.AutoCAD.DatabaseServices.Solid3d>
	{

		public string CorridorName { get; set; }
		public string RegionName { get; set; }
		public string Description { get; set; }
		public string CodeName { get; set; }
		public string Side { get; set; }
		public string SegmentStartStation { get; set; }
		public string SegmentEndStation { get; set; }
		public double Area { get; set; }
		public ExportableCorridor(AutoCAD.Extensions.DatabaseServices.ObjectId<Solid3d> objectId) : base(objectId)
		{
		}

	}
	public class ExportableGISData
	{
		public string LayerName { get; set; }
		/// <summary>
		/// The name is kept as it stands; the constructor does not set it.
		/// </summary>
		public GisType type { get; set; }
		public ExportableGISData(string layerName)
		{
			LayerName = layerName;

		}
		/// <summary>
		/// Returns the layer name, so string formatting and concatenation show this object by its
		/// layer.
		/// </summary>
		public override string ToString()
		{
			return LayerName;
		}
	}

	public class ExportableHatch : Exportable<Autodesk.AutoCAD.DatabaseServices.Hatch>
	{
		public string Layer { get; set; }
		public double Elevation { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId LayerId { get; set; }
		public string PatternName { get; set; }
		public double Area { get; set; }
		public ExportableHatch(AutoCAD.Extensions.DatabaseServices.ObjectId<Hatch> objectId) : base(objectId)
		{
		}

	}

	public class ExportableLine : Exportable<Autodesk.AutoCAD.DatabaseServices.Entity>
	{
		public string LayerName { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId LayerId { get; set; }
		public Autodesk.AutoCAD.DatabaseServices.ObjectId BlockId { get; set; }
		public LineType Type { get; set; }
		public string Name { get; set; }
		public Autodesk.AutoCAD.Colors.Color Color { get; set; }
		public ExportableLine(ObjectId<Entity> objectId) : base(objectId)
		{
		}

	}
	public class ExportableNetwork : Exportable<Autodesk.Civil.DatabaseServices.Network>
	{
		public string NetworkName { get; set; }
		public string NetworkDescription { get; set; }

		public ExportableNetwork(ObjectId<Autodesk.Civil.DatabaseServices.Network> objectId) : base(objectId)
		{
		}

	}

	public class ExportableParcel : Exportable<Autodesk.Civil.DatabaseServices.Parcel>
	{
		public string Name { get; set; }
		public string LayerName { get; set; }
		public string SiteName { get; set; }
		public string Style { get; set; }
		public double Perimeter { get; set; }
		public string Description { get; set; }
		public double Area { get; set; }
		public string SiteDescription { get; set; }
		public double Length { get; set; }

		public ExportableParcel(ObjectId<Autodesk.Civil.DatabaseServices.Parcel> objectId) : base(objectId)
		{
		}

	}

	public class ExportablePoint : Exportable<Autodesk.Civil.DatabaseServices.CogoPoint>
	{

		public string Name { get; set; }
		public double Size { get; set; }
		public ExportablePointType Type
		{
			get;
			set;
		}
		public string CodeName { get; set; }
		public string FullDescription { get; set; }
		public ExportablePoint(ObjectId<Autodesk.Civil.DatabaseServices.CogoPoint> objectId) : base(objectId)
		{
			// Every new point starts with Size 5 until a caller overwrites it.
			this.Size = 5;
		}
	}

	public static class EnumExtensions
	{

		/// <summary>
		/// The struct constraint still allows non-enum value types such as int, so the IsEnum test
		/// rejects them at run time with ArgumentException.
		/// </summary>
		public static string GetDescription<T>(this T enumerationValue)
		where T : struct
		{
			Type type = enumerationValue.GetType();
			if (!type.IsEnum)
			{
				throw new ArgumentException("enumerationValue must be of Enum type", "enumerationValue");
			}

			//Tries to find a DescriptionAttribute for a potential friendly name
			//for the enum
			MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
			// GetMember finds a field only when ToString yields a single member name. A combined
			// flags value prints as "A, B" and an undefined value prints as its number, so both
			// find nothing and fall through to ToString.
			if (memberInfo != null && memberInfo.Length > 0)
			{
				// Only attributes declared directly on the member are read (inherit false), and
				// only the first one is used. For example, a member marked [Description("Pipe
				// Network")] yields "Pipe Network", while an unmarked one yields its own name.
				object[] attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

				if (attrs != null && attrs.Length > 0)
				{
					//Pull out the description value
					return ((DescriptionAttribute)attrs[0]).Description;
				}
			}
			//If we have no description attribute, just return the ToString of the enum
			return enumerationValue.ToString();

		}

	}

	public class ExportablePressureNetwork : Exportable<Autodesk.Civil.DatabaseServices.PressurePipeNetwork>
	{
		public string NetworkName { get; set; }
		public string NetworkDescription { get; set; }

		public ExportablePressureNetwork(ObjectId<Autodesk.Civil.DatabaseServices.PressurePipeNetwork> objectId) : base(objectId)
		{
		}



	}
	public class ExportableSolid : Exportable<Autodesk.AutoCAD.DatabaseServices.Solid3d>
	{
		public string LayerName { get; set; }
		public double Area { get; set; }
		public double Volume { get; set; }
		public ExportableSolid(ObjectId<Solid3d> objectId) : base(objectId)
		{
		}

	}

	/// <summary>
	/// SurfacesHandling.GetSurfaceIds fills these fields and drops any surface whose name is empty.
	/// ExportSurfaces then uses SurfaceName to find the surface's family entry.
	/// </summary>
	public class ExportableSurface : Exportable<Autodesk.Civil.DatabaseServices.TinSurface>
	{

		public string SurfaceName { get; set; }
		public string SurfaceDescription { get; set; }
		public ExportableSurface(ObjectId<Autodesk.Civil.DatabaseServices.TinSurface> objectId) : base(objectId)
		{
		}

	}
}
