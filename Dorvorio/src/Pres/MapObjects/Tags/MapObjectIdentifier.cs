using System;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using UnityEngine;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using Sirenix.Utilities;

namespace Dorvorio.Pres.MapObjects.Tags
{
    /// <summary>
    ///     An identifier for a <see cref="MapObject"/>. 
    ///     Can be used to identify a reference without requiring to have the reference 
    ///     directly available in advance.
    /// </summary>
    public class MapObjectIdentifier : IMapObjectIdentifier
    {
        /// <summary>
        /// Name added to notify listeners when a reference to a MapObject is found.
        /// For example used by the <see cref="TagsManager">Tags Manager</see> to 
        /// update a Tag object so that it dynamically updates when a new Tagged 
        /// object becomes available - typically when an entire new dataset is loaded.
        /// </summary>
        public Action<MapObject> OnReferenceAdded;

        /// <summary>
        /// Name added to notify listeners when a reference to a MapObject is removed.
        /// For example used by the <see cref="TagsManager">Tags Manager</see> to 
        /// update a Tag object in case a Tagged object is removed from the map.
        /// </summary>
        public Action OnReferenceRemoved;

        /// <inheritdoc />
        public string NameRef { get; }

        /// <inheritdoc />
        public Sprite Sprite => Reference?.Sprite ?? DataType.Sprite();

        /// <inheritdoc />
        public Guid ContentId { get; }
        /// <inheritdoc />
        public string ContentType { get; }
        /// <inheritdoc />
        public DataType DataType { get; }
        /// <inheritdoc />
        public string ReferenceContentType => ContentType;
        /// <inheritdoc />
        public Guid ReferenceContentId => ContentId;
        /// <inheritdoc />
        public string ReferenceDataType => DataType.ToString();
        /// <inheritdoc />
        public string ReferenceContentName => NameRef;


        /// <inheritdoc />
        public MapObject Reference { get; private set; }
        /// <inheritdoc />
        public bool HasReference => Reference != null;

        /// <summary>Creates a new <see cref="MapObjectIdentifier"/> based on a <see cref="MapObject"/>.</summary>
        /// <param name="mapObject">An instance of <see cref="MapObject"/> to base the <see cref="MapObjectIdentifier"/> on.</param>
        public MapObjectIdentifier(MapObject mapObject)
        {
            NameRef = mapObject.NameRef;
            ContentId = mapObject.ContentId;
            ContentType = mapObject.ContentType;
            DataType = mapObject.DataType;
            Reference = mapObject;
        }

        /// <summary>Creates a new <see cref="MapObjectIdentifier"/> based on a string array.</summary>
        /// <param name="parameters">An array containing the object name as its first element, followed by either the data type or the content id, content type and data type.</param>
        public MapObjectIdentifier(string[] parameters)
        {
            // With null parameters every property keeps its default and no reference lookup is
            // ever scheduled.
            if (parameters == null) return;

            // parameters come as a string array. the first element is the object name
            if (parameters.Length == 2)
            {
                // Two elements carry only name and data type. ContentId stays Guid.Empty, so
                // lookup can only match by name. Zero or one element leaves all properties at
                // their defaults.
                NameRef = parameters[0];
                DataType = parameters[1].GetDataType();
            }
            else if (parameters.Length > 2)
            {
                // Four elements: name, content id, content type, data type. Guid.Parse throws a
                // FormatException on a malformed id.
                NameRef = parameters[0];
                ContentId = Guid.Parse(parameters[1]);
                ContentType = parameters[2];
                DataType = parameters[3].GetDataType();
            }

            // Lookup waits until the scene has initialised. If nothing matches yet, it is retried
            // every time the set of loaded map objects changes, until Dispose detaches it.
            SceneInitBase.CallOnInitialized(() =>
            {
                TryRefreshReference();
                if (!HasReference)
                {
                    Singleton<ContentManager>.Instance.AllLoadedMapObjects.OnValueChanged += RefreshReference;
                }
            });
        }

        /// <summary>Creates a new <see cref="MapObjectIdentifier"/> from explicit parameters.</summary>
        /// <param name="name">The name of the MapObject.</param>
        /// <param name="contentId">The content id of the MapObject.</param>
        /// <param name="contentType">The content type of the MapObject.</param>
        /// <param name="dataType">The data type of the MapObject.</param>
        public MapObjectIdentifier(string name, Guid contentId, string contentType, DataType dataType)
        {
            NameRef = name;
            ContentId = contentId;
            ContentType = contentType;
            DataType = dataType;

            SceneInitBase.CallOnInitialized(() =>
            {
                TryRefreshReference();
                if (!HasReference)
                {
                    Singleton<ContentManager>.Instance.AllLoadedMapObjects.OnValueChanged += RefreshReference;
                }
            });
        }

        /// <summary>
        /// Void wrapper so the bool-returning lookup can be attached to events that expect no
        /// return value.
        /// </summary>
        private void RefreshReference()
        {
            TryRefreshReference();
        }

        /// <inheritdoc />
        public bool TryRefreshReference()
        {
            // An already resolved reference is kept as is and never searched again.
            if (Reference != null) return true;
            if (Singleton<ContentManager>.Instance.TryGetDataTypeContent(DataType, out DataTypeContent asset))
            {
                // The content id is tried first. The name is only a fallback when the id is empty
                // or finds nothing.
                if (ContentId != Guid.Empty)
                {
                    Reference = asset.FindById(ContentId);
                }
                if (!HasReference && !NameRef.IsNullOrWhitespace())
                {
                    Reference = asset.FindByName(NameRef);
                }
                // A match already flagged as removed counts as not found.
                if(Reference != null && Reference.IsRemoved)
                {
                    Reference = null;
                }
            }

            // On success, queued OnReferenceAdded callbacks run once and are then dropped, so a
            // later re-resolve does not call them again. Subscribing to IsRemoved clears the
            // reference when the object goes away.
            if (HasReference)
            {
                Singleton<ContentManager>.Instance.OnDataSourcesUpdated -= RefreshReference;
                OnReferenceAdded?.Invoke(Reference);
                OnReferenceAdded = null;
                Reference.IsRemoved.OnTrue += ReferenceRemoved;
            }

            return HasReference;
        }

        /// <inheritdoc />
        public void CallOnReferenceAdded(Action<MapObject> callAction)
        {
            // Runs the callback now if resolved; otherwise queues it for the next successful
            // lookup only.
            if (HasReference)
            {
                callAction?.Invoke(Reference);
            }
            else
            {
                OnReferenceAdded += m => callAction?.Invoke(m);
            }
        }

        /// <summary>
        /// The handler is detached before the reference is cleared, because afterwards there is no
        /// object left to detach from. Once Reference is null, TryRefreshReference can resolve
        /// again.
        /// </summary>
        private void ReferenceRemoved()
        {
            Reference.IsRemoved.OnTrue -= ReferenceRemoved;
            Reference = null;
            OnReferenceRemoved?.Invoke();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // The null check lets Dispose run when no ContentManager instance exists.
            if (Singleton<ContentManager>.Instance != null)
            {
                Singleton<ContentManager>.Instance.AllLoadedMapObjects.OnValueChanged -= RefreshReference;
            }
        }

        /// <inheritdoc />
        public bool Equals(IMapObjectIdentifier other)
        {
            // Name is not part of equality. With a null other, the lifted Guid? comparison fails
            // and the remaining checks are short-circuited. Identifiers built from name and data
            // type alone all share Guid.Empty and a null content type, so they compare equal
            // whatever their names.
            return ContentId == other?.ContentId
                && ContentType == other.ContentType
                && DataType == other.DataType;
        }

        /// <inheritdoc />
        public int Compare(IMapObjectIdentifier x, IMapObjectIdentifier y)
        {
            // Ordering uses names only, with null sorting before any instance.
            if (ReferenceEquals(x, y)) return 0;
            if (ReferenceEquals(null, y)) return 1;
            if (ReferenceEquals(null, x)) return -1;
            return MapObject.CompareNames(x.NameRef, y.NameRef);
        }

        /// <inheritdoc />
        public int CompareTo(IMapObjectIdentifier other)
        {
            return Compare(this, other);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, which the interface overload does not.
            if (obj.GetType() != GetType()) return false;
            return Equals((IMapObjectIdentifier)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is (idHash * 397) ^ dataType. Overflow
            // wraps in the default unchecked context. Equal identifiers share both inputs, so
            // hashes stay consistent with Equals.
            return ContentId.GetHashCode() * 397 ^ (int)DataType;
        }
    }
}
