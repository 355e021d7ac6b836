/*
 * Renders a tube along Points through a TubeRenderer and adds child sub-tubes built from
 * SubTubeModel entries. The sub-tubes come from a static pool shared by every TubeObject. SetDirty
 * schedules Refresh for the next frame. Refresh rebuilds the main tube, returns the active
 * children to the pool, and configures a pooled sub-tube for each model with at least two points.
 * Each sub-tube is refreshed at once but only activated one frame later. Hover state is published
 * through IsHovered for observers.
 */
using System;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
    [RequireComponent(typeof(TubeRenderer), typeof(MeshRenderer), typeof(MeshCollider))]
    public class TubeObject : MonoBehaviour, IClickable
    {
        private TubeRenderer _tubeRenderer;
        private MeshRenderer _meshRenderer;

        public readonly BoolWatchable IsHovered = new BoolWatchable();
        public bool ResetLocalPositionSubTubes { get; set; } = true;
        public bool ResetWorldPositionSubTubes { get; set; } = true;
        
        public bool AddPositionToSubTubes = false;

        /// <summary>
        /// Both renderer properties fetch the component on first use, so they work even if Awake
        /// has not run yet.
        /// </summary>
        private TubeRenderer TubeRenderer => _tubeRenderer ?? (_tubeRenderer = gameObject.EnsureComponent<TubeRenderer>());
        internal MeshRenderer MeshRenderer => _meshRenderer ?? (_meshRenderer = gameObject.EnsureComponent<MeshRenderer>());
        public Vector3[] Points { get; set; }

        public float Radius
        {
            get => TubeRenderer.radius;
            set
            {
                TubeRenderer.radius = value;
                TubeRenderer.ForceUpdate();
            }
        }

        public SubTubeModel[] SubTubes { get; set; }

        private static Pool<TubeObject> _subTubePool; 
        
        /// <summary>
        /// Created on first use. New pooled tubes are flagged IsSubTube and have their colliders
        /// disabled, so only the parent tube takes clicks. Returned tubes are deactivated and
        /// renamed "pooled".
        /// </summary>
        private static Pool<TubeObject> SubTubePool => _subTubePool ?? 
            (_subTubePool = new Pool<TubeObject>(
                () =>
                {
                    var t = new GameObject("sub").AddComponent<TubeObject>();
                    t.IsSubTube = true;
                    t.GetComponent<MeshCollider>().enabled = false;
                    return t;
                },
                _ => { },
                t =>
                {
                    t.gameObject.SetActive(false);
                    t.gameObject.name = "pooled";
                }));

        public bool IsSubTube { get; internal set; }

        private bool _isInited = false;
        public Action OnDestroying { get; set; }
        
        public void Awake()
        {
            if (!_isInited)
                Init();
        }

        private void Init()
        {
            if (_isInited)
                return;

            TubeRenderer.edgeCount = 6;
            // A radius set before initialisation is kept; zero falls back to 0.025.
            TubeRenderer.radius = Radius == 0 ? 0.025f : Radius;
            TubeRenderer.caps = TubeRenderer.CapMode.Both;
            TubeRenderer.ForceUpdate();

            _isInited = true;
        }

        public void ClearSubTubes(bool resetParent = false)
        {
            foreach (Transform child in transform)
            {
                // Only active children are returned, so children already in the pool, which are
                // inactive, are not returned a second time.
                if (child.gameObject.activeInHierarchy)
                {
                    // With resetParent the child is detached before being pooled, so it no longer
                    // moves or is destroyed with this tube.
                    if (resetParent)
                        child.SetParent(null);
                    SubTubePool.Return(child.GetComponent<TubeObject>());
                }
            }
        }

        public void SetDirty()
        {
            // Init runs here too, so a tube marked dirty before its Awake still gets its renderer
            // settings.
            if (!_isInited) Init();
            // The call is keyed by this instance's ID, so the refresh is tied to this tube.
            InputHandler.Instance.CallNextFrameId($"{GetInstanceID()}_TubeObject-refresh", Refresh);
        }

        private Action GetRefresh(TubeObject subTube) => () =>
        {
            // Unity's null check catches a sub-tube destroyed before the deferred action runs.
            if (!subTube) return;
            if(ResetLocalPositionSubTubes) subTube.transform.localPosition = Vector3.zero;
            if(ResetWorldPositionSubTubes) subTube.transform.position = Vector3.zero;
            // Activation waits one frame, so the sub-tube appears only after its position has been
            // reset.
            InputHandler.Instance.CallNextFrame(() =>
            {
                subTube.gameObject.SetActive(true);
            });
        };

        private void Refresh()
        {
            // Invalid points give the renderer an empty array, so nothing is drawn instead of a
            // degenerate tube.
            TubeRenderer.points = ValidateTube() ? Points : new Vector3[0];
            TubeRenderer.ForceUpdate();
            
            ClearSubTubes();
            
            if(SubTubes == null) return;
            
            // Models whose Points are null or hold fewer than two points are skipped.
            foreach (var sub in SubTubes.Where(t => t.Points?.Length > 1))
            {
                var subTube = SubTubePool.Get();
                // Kept inactive until the deferred activation from GetRefresh runs.
                subTube.gameObject.SetActive(false);
                subTube.transform.SetParent(transform);
                subTube.gameObject.name = sub.Name;
                // With AddPositionToSubTubes set, this tube's world position is added to each
                // point; otherwise the points stay unchanged.
                subTube.Points = sub.Points.Select(p => p + (AddPositionToSubTubes ? transform.position : Vector3.zero)).ToArray();
                subTube.transform.localEulerAngles = Vector3.zero;
                subTube.Radius = sub.Radius;
                subTube.MeshRenderer.material = MaterialFactory.UnlitHighlightable(sub.Color);
                // Called directly, not through SetDirty, so the geometry is built this frame; the
                // sub-tube's own SubTubes is not set here, so it adds no further children.
                subTube.Refresh(); 
                GetRefresh(subTube)();
            }
        }

        private bool ValidateTube()
        {
            var isValid = Points != null;
            // Exactly two equal points give a zero-length tube and count as invalid; an empty
            // array or a single point still passes.
            if(isValid && Points.Length == 2 && Points[0] == Points[1])
            {
                isValid = false;
            }
            return isValid;
        }

        public void HoverEnter()
        {
            IsHovered.Value = true;
        }

        public void HoverExit()
        {
            IsHovered.Value = false;
        }

        /// <summary>
        /// These IClickable members are empty; this class reacts only to hover.
        /// </summary>
        public void Hover() { }
        public void LongPress() { }
        public void Click() { }
        public void DoubleClick() { }
        public void ZoomToCommand() { }
    }
}
