// Stand-in for the host: Map 3D maps, layers, selection and services (Autodesk.Gis.Map.Platform,
// with the MapGuide layer and map bases in OSGeo.MapGuide), written from the calls in src/.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using OSGeo.MapGuide;

namespace OSGeo.MapGuide
{
    /// <summary>A map layer: the features of one class of one feature source, drawn with a layer definition.</summary>
    public abstract class MgLayerBase
    {
        private readonly string name, featureSourceId, featureClassName, featureGeometryName;
        private readonly MgClassDefinition classDefinition;
        private readonly MgResourceIdentifier layerDefinition;
        private bool visible = true;

        protected MgLayerBase(string name, string featureSourceId, string featureClassName, string featureGeometryName,
            MgClassDefinition classDefinition, MgResourceIdentifier layerDefinition)
        {
            this.name = name;
            this.featureSourceId = featureSourceId;
            this.featureClassName = featureClassName;
            this.featureGeometryName = featureGeometryName;
            this.classDefinition = classDefinition;
            this.layerDefinition = layerDefinition;
        }

        public string Name => name;
        public string GetName() => name;
        public bool IsVisible() => visible;
        public void SetVisible(bool value) { visible = value; }
        public string GetFeatureSourceId() => featureSourceId;
        public string GetFeatureClassName() => featureClassName;
        public string GetFeatureGeometryName() => featureGeometryName;
        public MgClassDefinition GetClassDefinition() => classDefinition;
        public MgResourceIdentifier GetLayerDefinition() => layerDefinition;
    }

    public abstract class MgLayer : MgLayerBase
    {
        protected MgLayer(string name, string featureSourceId, string featureClassName, string featureGeometryName,
            MgClassDefinition classDefinition, MgResourceIdentifier layerDefinition)
            : base(name, featureSourceId, featureClassName, featureGeometryName, classDefinition, layerDefinition) { }
    }

    public class MgLayerCollection : MgCollection<MgLayerBase>
    {
        /// <summary>The layer of that name; throws when there is none.</summary>
        public MgLayerBase GetItem(string name)
        {
            var layer = Items.FirstOrDefault(l => l.GetName() == name);
            if (layer == null)
            {
                throw new MgException("Layer not found: " + name);
            }
            return layer;
        }
    }

    public abstract class MgMapBase
    {
        private readonly MgLayerCollection layers = new MgLayerCollection();
        public MgLayerCollection GetLayers() => layers;
    }
}

namespace Autodesk.Gis.Map.Platform
{
    /// <summary>The map of a drawing: its layers and its feature selection.</summary>
    public class AcMapMap : MgMapBase
    {
        private static readonly ConditionalWeakTable<Database, AcMapMap> Maps = new ConditionalWeakTable<Database, AcMapMap>();

        /// <summary>Selected identity values by layer name and feature class name.</summary>
        internal readonly Dictionary<string, SortedSet<int>> Selection = new Dictionary<string, SortedSet<int>>();

        /// <summary>The map of the working drawing.</summary>
        public static AcMapMap GetCurrentMap() => Maps.GetValue(HostApplicationServices.WorkingDatabase, db => new AcMapMap());
    }

    /// <summary>
    /// A Map 3D layer. Its class definition also becomes the one the feature service keeps for
    /// that feature class (the class belongs to the feature source).
    /// </summary>
    public class AcMapLayer : MgLayer
    {
        public AcMapLayer(string name, string featureSourceId, string featureClassName, string featureGeometryName,
            MgClassDefinition classDefinition, MgResourceIdentifier layerDefinition)
            : base(name, featureSourceId, featureClassName, featureGeometryName, classDefinition, layerDefinition)
        {
            AcMapServiceFactory.FeatureService.SetClassDefinition(featureSourceId, featureClassName, classDefinition);
        }
    }

    /// <summary>The feature selection of a map (it lives in the map, so every AcMapSelection of it sees it).</summary>
    public class AcMapSelection
    {
        private readonly AcMapMap map;
        public AcMapSelection(AcMapMap map) { this.map = map; }

        private SortedSet<int> Selected(MgLayerBase layer, string className)
        {
            var key = layer.GetName() + "\n" + className;
            if (!map.Selection.TryGetValue(key, out var ids))
            {
                ids = new SortedSet<int>();
                map.Selection[key] = ids;
            }
            return ids;
        }

        public void AddFeatureIdInt32(MgLayerBase layer, string className, int identifier)
        {
            Selected(layer, className).Add(identifier);
        }

        /// <summary>
        /// A filter over the class's identity property for the selected features of the layer, e.g.
        /// "FeatId IN (1,3)"; with nothing selected, "FeatId IN ()", which passes no feature.
        /// </summary>
        public string GenerateFilter(MgLayerBase layer, string className)
        {
            var identity = AcMapServiceFactory.FeatureService.IdentityName(layer.GetFeatureSourceId(), className);
            return identity + " IN (" + string.Join(",", Selected(layer, className)) + ")";
        }
    }

    public static class AcMapServiceFactory
    {
        internal static readonly MgResourceService ResourceService = new MgResourceService();
        internal static readonly MgFeatureService FeatureService = new MgFeatureService();

        /// <summary>The process-wide resource or feature service (MgServiceType code).</summary>
        public static MgService GetService(int serviceType)
        {
            switch (serviceType)
            {
                case MgServiceType.ResourceService:
                    return ResourceService;
                case MgServiceType.FeatureService:
                    return FeatureService;
                default:
                    throw new MgException("Service type " + serviceType + " is not available.");
            }
        }
    }
}
