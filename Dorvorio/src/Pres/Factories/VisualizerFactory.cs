/*
 * Keeps pools of reusable Unity components and map-object visualizers. Callers take objects with a
 * Get method and hand them back with the matching Return method, instead of instantiating and
 * destroying them. All state is static and lazy. The prefab container is read from UiManager on
 * first use, each pool is created on first access with a factory that instantiates its prefab, and
 * the inactive pool GameObject is created on first return. OnGet and OnReturned hold the shared
 * placement, naming and reset steps. An object must be returned to the pool of the type it was
 * taken from.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using UnityEngine;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.Factories
{
    public static class VisualizerFactory
    {
        private static Transform _poolContainer;
        private static VisualizerPrefabContainer _prefabs;
        /// <summary>
        /// Resolved once, on first access; UiManager.Instance and its PrefabContainer must be
        /// available before the first Get.
        /// </summary>
        private static VisualizerPrefabContainer Prefabs => _prefabs ?? (_prefabs = UiManager.Instance.PrefabContainer.VisualizerContainer);
        private static Transform PoolContainer => _poolContainer ?? (_poolContainer = CreatePoolContainer());

        private static Transform CreatePoolContainer()
        {
            var gameObj = new GameObject("VisualizerPool");
            // Kept inactive, so anything parented under it is hidden and not updated while it
            // waits in the pool.
            gameObj.SetActive(false);
            return gameObj.transform;
        }

        #region Prefabs

        /// <summary>
        /// These read through Prefabs, so they reflect the container cached on first access.
        /// </summary>
        private static MeshObject MeshObjectPrefab => Prefabs.MeshObject;
        private static LineObject LineObjectPrefab => Prefabs.LineObject;
        private static TubeObject TubeObjectPrefab => Prefabs.TubeObject;

        private static LineRenderer LineRendererPrefab => Prefabs.LineRenderer;
        private static SpriteRenderer SpriteRendererPrefab => Prefabs.SpriteRenderer;

        private static PolygonVisualizer PolygonVisualizerPrefab => Prefabs.PolygonMapObjectVisualizer;
        private static SurfaceVisualizer SurfaceVisualizerPrefab => Prefabs.SurfaceMapObjectVisualizer;
        private static LineVisualizer LineVisualizerPrefab => Prefabs.LineMapObjectVisualizer;
        private static PointVisualizer PointVisualizerPrefab => Prefabs.PointMapObjectVisualizer;

        #endregion

        #region Pools

        private static Pool<MeshObject> _meshObjectPool;
        /// <summary>
        /// The lambda is the pool's way of making a new instance; it clones MeshObjectPrefab with
        /// Object.Instantiate.
        /// </summary>
        private static Pool<MeshObject> MeshObjectPool => _meshObjectPool ?? (_meshObjectPool = new Pool<MeshObject>(() => UnityEngine.Object.Instantiate(MeshObjectPrefab)));

        private static Pool<LineObject> _lineObjectPool;
        private static Pool<LineObject> LineObjectPool => _lineObjectPool ?? (_lineObjectPool = new Pool<LineObject>(() => UnityEngine.Object.Instantiate(LineObjectPrefab)));

        private static Pool<TubeObject> _tubeObjectPool;
        private static Pool<TubeObject> TubeObjectPool => _tubeObjectPool ?? (_tubeObjectPool = new Pool<TubeObject>(() => UnityEngine.Object.Instantiate(TubeObjectPrefab)));

        private static Pool<LineRenderer> _lineRendererPool;
        private static Pool<LineRenderer> LineRendererPool => _lineRendererPool ?? (_lineRendererPool = new Pool<LineRenderer>(() => UnityEngine.Object.Instantiate(LineRendererPrefab)));

        private static Pool<SpriteRenderer> _spriteRendererPool;
        private static Pool<SpriteRenderer> SpriteRendererPool => _spriteRendererPool ?? (_spriteRendererPool = new Pool<SpriteRenderer>(() => UnityEngine.Object.Instantiate(SpriteRendererPrefab)));

        private static Pool<PolygonVisualizer> _polygonVisualizerPool;

        /// <summary>
        /// For visualizer pools the stored instance is what InitBase returns after instantiation,
        /// cast with as to the concrete visualizer type.
        /// </summary>
        private static Pool<PolygonVisualizer> PolygonVisualizerPool =>
            _polygonVisualizerPool ?? (_polygonVisualizerPool = new Pool<PolygonVisualizer>(() => UnityEngine.Object.Instantiate(PolygonVisualizerPrefab).InitBase() as PolygonVisualizer));

        private static Pool<SurfaceVisualizer> _surfaceVisualizerPool;
        private static Pool<SurfaceVisualizer> SurfaceVisualizerPool => _surfaceVisualizerPool ?? (_surfaceVisualizerPool = new Pool<SurfaceVisualizer>(() => UnityEngine.Object.Instantiate(SurfaceVisualizerPrefab).InitBase() as SurfaceVisualizer));

        private static Pool<LineVisualizer> _lineVisualizerPool;

        private static Pool<LineVisualizer> LineVisualizerPool =>
            _lineVisualizerPool ?? (_lineVisualizerPool = new Pool<LineVisualizer>(() => UnityEngine.Object.Instantiate(LineVisualizerPrefab).InitBase() as LineVisualizer));

        private static Pool<PointVisualizer> _pointVisualizerPool;

        private static Pool<PointVisualizer> PointVisualizerPool =>
            _pointVisualizerPool ?? (_pointVisualizerPool = new Pool<PointVisualizer>(() => UnityEngine.Object.Instantiate(PointVisualizerPrefab).InitBase() as PointVisualizer));

        #endregion

        #region Get

        /// <summary>
        /// Each Get takes from its own pool and passes the object through OnGet, so it arrives
        /// active under parent at local origin.
        /// </summary>
        public static MeshObject GetMeshObject(Transform parent)
        {
            return OnGet(MeshObjectPool.Get(), parent);
        }

        public static LineObject GetLineObject(Transform parent)
        {
            return OnGet(LineObjectPool.Get(), parent);
        }

        public static TubeObject GetTubeObject(Transform parent)
        {
            return OnGet(TubeObjectPool.Get(), parent);
        }

        public static LineRenderer GetLineRenderer(Transform parent)
        {
            return OnGet(LineRendererPool.Get(), parent);
        }

        public static SpriteRenderer GetSpriteRenderer(Transform parent)
        {
            return OnGet(SpriteRendererPool.Get(), parent);
        }

        public static SurfaceVisualizer GetSurfaceVisualizer(Transform parent)
        {
            return OnGet(SurfaceVisualizerPool.Get(), parent);
        }

        public static PolygonVisualizer GetPolygonVisualizer(Transform parent)
        {
            return OnGet(PolygonVisualizerPool.Get(), parent);
        }

        public static LineVisualizer GetLineVisualizer(Transform parent)
        {
            return OnGet(LineVisualizerPool.Get(), parent);
        }

        public static PointVisualizer GetPointVisualizer(Transform parent)
        {
            return OnGet(PointVisualizerPool.Get(), parent);
        }
        #endregion

        #region Return

        /// <summary>
        /// Each Return routes to the pool matching its type through OnReturned, which ignores null.
        /// </summary>
        public static void ReturnMeshObject(MeshObject vis)
        {
            OnReturned(vis, MeshObjectPool);
        }

        public static void ReturnLineObject(LineObject vis)
        {
            OnReturned(vis, LineObjectPool);
        }

        public static void ReturnTubeObject(TubeObject vis)
        {
            OnReturned(vis, TubeObjectPool);
        }

        public static void ReturnLineRenderer(LineRenderer vis)
        {
            OnReturned(vis,LineRendererPool);
        }

        public static void ReturnSpriteRenderer(SpriteRenderer vis)
        {
            OnReturned(vis, SpriteRendererPool);
        }

        public static void ReturnPolygonVisualizer(PolygonVisualizer vis)
        {
            OnReturned(vis, PolygonVisualizerPool);
        }

        public static void ReturnSurfaceVisualizer(SurfaceVisualizer vis)
        {
            OnReturned(vis, SurfaceVisualizerPool);
        }

        public static void ReturnLineVisualizer(LineVisualizer vis)
        {
            OnReturned(vis, LineVisualizerPool);
        }

        public static void ReturnPointVisualizer(PointVisualizer vis)
        {
            OnReturned(vis, PointVisualizerPool);
        }
        

        /// <summary>
        /// The object is deactivated before it is moved under the pool container. It is then
        /// renamed, and a MapObjectVisualizer is marked uninitialized with its parts cleared, so a
        /// reused visualizer starts empty. Only then is it handed to the pool.
        /// </summary>
        private static void OnReturned<TVisualizer>(TVisualizer vis, Pool<TVisualizer> pool) where TVisualizer : Component
        {
            if (vis == null) return;
            vis.gameObject.SetActive(false);
            vis.transform.SetParent(PoolContainer);
            SetName(vis);


            if (vis is MapObjectVisualizer mov)
            {
                mov.IsInitialized = false;
                mov.ClearParts();
            }

            pool.Return(vis);
        }

        #endregion

        private static TVisualizer OnGet<TVisualizer>(TVisualizer vis, Transform parent) where TVisualizer : Component
        {
            // SetParent keeps world rotation and scale; only localPosition is reset afterwards,
            // placing the object at the parent's origin.
            vis.transform.SetParent(parent);
            SetName(vis);
            vis.transform.localPosition = Vector3.zero;
            // Activated last, so the object first appears already placed under its new parent.
            vis.gameObject.SetActive(true);
            return vis;
        }

        private static void SetName(Component vis)
        {
            // Uses the last dot-separated segment of the runtime type name. For example, a type
            // named "A.B.LineVisualizer" gives "LineVisualizer", which replaces the "(Clone)"
            // suffix Instantiate adds.
            var typeName = vis.GetType().ToString().Split('.');
            vis.gameObject.name = typeName.Last();
        }
    } 
}
