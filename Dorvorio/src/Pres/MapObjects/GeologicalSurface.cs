/*
 * Wraps a surface GeoJSON feature as a polygon map object tied to the surface that the surface
 * manager holds under the same content id. The constructor links that surface back to this object,
 * copies the feature's properties, raises the manager's surface-updated event, and keeps the
 * manager's surfaces list in step with this object's active state and destruction. SetProperties
 * reads the feature's property dictionary; UtmPosition is the only key it requires. DeleteSurface
 * removes the surface through the manager and then raises the same update event.
 */
using System;
using System.Collections.Generic;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Generic;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Surfaces;
using Newtonsoft.Json;
namespace Dorvorio.Pres.MapObjects
{
    public class GeologicalSurface : AbstractPolygonMapObject
    {
        public override Action OnPropertiesUpdated { get; set; }
        public string ContentType => base.ContentType;
        public Guid surfaceContentId => ContentId;
        public string SurfaceName { get; set; }
        public UtmCoordinate UtmPosition { get; set; }
        public int UtmZone { get; set; }
        public Domain Domain { get; set; }
        public string GeodeticDatum { get; set; }
        public SurfaceCoordinateUtilities SurfaceCoordinateUtilities { get; set; }
        /// <summary>
        /// Not cached: each read asks the surface manager for the surface under ContentId, so it
        /// always reflects what the manager currently holds.
        /// </summary>
        public SurfaceObject2D SurfaceObject2D => DataManagerFactory.GetSurfaceManager().GetSurface(ContentId);
        public override Shared.Models.Internal.DataManagement.DataType DataType { get; } = Shared.Models.Internal.DataManagement.DataType.Surface;
        public GeologicalSurface(Feature surfaceFeature, SubLayer layer) : base(surfaceFeature, layer)
        {
            // Runs after the base constructor has set ContentId and before SetProperties, and
            // relies on the manager already holding a surface for that id.
            SurfaceObject2D.GeologicalSurface = this;
            SetProperties(surfaceFeature);
            DataManagerFactory.GetSurfaceManager().OnSurfaceUpdated?.Invoke(new[] {ContentId});
            // Each IsActive change passes its new value, so the manager's list adds or drops this
            // object as it is toggled; destruction below always reports false.
            IsActive.OnChanged += x => DataManagerFactory.GetSurfaceManager().UpdateSurfacesListWithMapobject(ContentId, x);
            OnDestroying += () => DataManagerFactory.GetSurfaceManager().UpdateSurfacesListWithMapobject(ContentId, false);
        }

        public override void SetProperties(Feature feature)
        {
            IDictionary<string, object> properties = feature.Properties;
            // UtmPosition is required: the dictionary indexer throws KeyNotFoundException if it is
            // absent, and its string form is parsed as JSON.
            UtmCoordinate position = JsonConvert.DeserializeObject<UtmCoordinate>(properties["UtmPosition"].ToString());

            // For Name and GeodeticDatum, a missing, null or empty value leaves the previous value
            // in place rather than clearing it.
            properties.TryGetValue("Name", out object name);
            if (name != null && !String.IsNullOrEmpty(name.ToString()))
            {
                SurfaceName = name.ToString();
            }
            
            properties.TryGetValue("GeodeticDatum", out object geodeticDatum);
            if (geodeticDatum != null && !String.IsNullOrEmpty(geodeticDatum.ToString()))
            {
                GeodeticDatum = geodeticDatum.ToString();
            }

            UtmPosition = position;
            UtmZone = UtmPosition.UtmZone;


            properties.TryGetValue("Domain", out object domainValue);
            if (domainValue != null && !string.IsNullOrEmpty(domainValue.ToString()))
            {
                // The TryParse result is not checked, so text that names no Domain member sets
                // Domain to the enum's default value.
                Enum.TryParse(domainValue.ToString(), out Domain domain);
                Domain = domain;
            }

            properties.TryGetValue("SurfaceCoordinateUtilities", out object uValue );
            if (uValue != null)
            {
               // The value's string form is parsed as JSON; if the key is absent the previous
               // utilities object is kept.
               SurfaceCoordinateUtilities = JsonConvert.DeserializeObject<SurfaceCoordinateUtilities>(uValue.ToString());
            }
        }
        public Action OnSurfacesSettingsChange { get; set; }
        public Action<bool, UnityEngine.GameObject, GeologicalSurface> GenerateContours { get; set; }
        public Action<bool> EnableContours { get; set; }

        protected override void CheckDependencies()
        {
        }

        public void DeleteSurface()
        {
            // The manager removes the surface first, then listeners are told about this content
            // id.
            DataManagerFactory.GetSurfaceManager().DeleteSurface(this);
            DataManagerFactory.GetSurfaceManager().OnSurfaceUpdated?.Invoke(new[] {ContentId});
        }
    }
}
