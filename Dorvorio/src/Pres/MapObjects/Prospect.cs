/*
 * Map polygon for a prospect, built from a GeoJSON feature. The constructor fills name, type and
 * play from the feature's properties. It then subscribes to the eight watchables it declares, so
 * any change schedules OnPropertiesUpdated through InputHandler.CallNextFrameId. SetProperties can
 * later refresh the same object from a newer feature, but only when that feature's id matches
 * ContentId. The nested Properties class holds the property keys and parses each value.
 */
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Layers;
using Dorvorio.Core.Managers;
using GeoJSON.Net.Feature;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using System;

namespace Dorvorio.Pres.MapObjects
{
    public class Prospect : AbstractPolygonMapObject
    {
        public override DataType DataType { get; } = DataType.Prospect;
        public readonly SWatchable<ProspectType> Type = new SWatchable<ProspectType>();
        public readonly DoubleWatchable DepthToTopOfProspect = new DoubleWatchable();
        public readonly Watchable<string> Play = new Watchable<string>("");
        public readonly FloatWatchable RecoverableVolume = new FloatWatchable();
        public readonly FloatWatchable Pg = new FloatWatchable();
        public readonly Watchable<string> Evaluation = new Watchable<string>("");
        public readonly SWatchable<Evaluation> EvaluationType = new SWatchable<Evaluation>();
        public readonly FloatWatchable WaterDepth = new FloatWatchable();
        public override System.Action OnPropertiesUpdated { get; set; }
        public Guid ProspectId => ContentId;

        public Prospect(Feature prospect, SubLayer layer) : base(prospect, layer)
        {
            SetProperties(prospect);

            // Handlers are attached only after SetProperties has run, so setting the initial
            // values raises no update.
            var watchables = new IWatchable[]
            {
                Type, DepthToTopOfProspect, Play,
                RecoverableVolume, Pg, Evaluation, EvaluationType, WaterDepth,
            };
            
            foreach (var w in watchables)
            {
                // Every watchable of this prospect shares one id, so several changes in the same frame should
                // collapse into a single OnPropertiesUpdated call on the next frame.
                w.OnValueChanged += () => InputHandler.Instance.CallNextFrameId("prospect-properties-" + ContentId, () => OnPropertiesUpdated?.Invoke());
            }
        }

        public override void SetProperties(Feature feature)
        {
            // Rejects a feature that belongs to another object: on a mismatched id the error is
            // logged and every value stays as it was.
            if (!PropertyKeys.GetId(feature).Equals(ContentId))
            {
                UnityEngine.Debug.LogError("You're trying to update a Prospects' properties, but the id doesn't match");
                return;
            }
            
            // Only Name, Type and Play are read from the feature here; the other watchables keep
            // their current values.
            Name.Value = PropertyKeys.GetName(feature);
            Type.Value = Properties.Type(feature);
            Play.Value = Properties.Play(feature);
        }

        public static class Properties
        {
            
            public static class Keys
            {
                public const string Type = "Type";
                public const string Play = "Play";
            }

            /// <summary>
            /// Enum.Parse is case-sensitive here and throws if the text names no ProspectType
            /// member. A missing "Type" key also throws from the dictionary indexer.
            /// </summary>
            public static ProspectType Type(Feature feature) => 
                (ProspectType) Enum.Parse(typeof(ProspectType), feature.Properties[Keys.Type].ToString());
            
            public static string Play(Feature feature) =>
                feature.Properties[Keys.Play].ToString();

        }
    }
}
