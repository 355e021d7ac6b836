using System.Collections;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layouts
{
    // Has to be runtime instantiated after scroll view. If prefab, place above scroll view in hierarchy
    public class ScrollBlockFixer : MonoBehaviour
    {
        /// <summary>
        /// Optional. When empty, the ScrollRect on this object is used.
        /// </summary>
        public ScrollRect ExternalScrollRect;
        
        private ScrollRect _scrollRect;
        private CanvasGroup _canvasGroup;

        private Coroutine _raycastDisableCoroutine;
        private bool _isScrolling;

        [UsedImplicitly]
        private void Start()
        {
            // Waits for scene init so InputHandler and the scroll view are ready before
            // subscribing.
            Startup.SceneInitBase.CallOnInitialized(() => {
            
                if (ExternalScrollRect != null)
                {
                    _scrollRect = ExternalScrollRect;
                }
                else
                {
                    _scrollRect = GetComponent<ScrollRect>();
                }
                // The CanvasGroup on the viewport turns raycasts off for every item inside the
                // list at once.
                _canvasGroup = _scrollRect.viewport.EnsureComponent<CanvasGroup>();
                
                InputHandler.IsScrolling.OnChanged += ScrollingChanged;
                // Applies the current scroll state right away rather than waiting for the next
                // change.
                ScrollingChanged(InputHandler.IsScrolling);
            });
        }

        private void ScrollingChanged(bool isScrolling)
        {
            // Coroutines cannot start on an inactive object, so changes are ignored until it is
            // active again.
            if (_canvasGroup == null || !gameObject.activeInHierarchy) return;
            
            _isScrolling = isScrolling;
            
            // Only the latest change counts; a pending delayed update is cancelled.
            if (_raycastDisableCoroutine != null)
            {
                StopCoroutine(_raycastDisableCoroutine);
            }
            
            _raycastDisableCoroutine = StartCoroutine(DisableRaycastsAfterDelay(_isScrolling));
        }

        private IEnumerator DisableRaycastsAfterDelay(bool isScrolling)
        {
            // https://stackoverflow.com/questions/71897089/unity-oncollisionenter2d-won-t-get-called-due-to-my-canvasgroup-setting-blocksr
            // CanvasGroup.blocksRaycasts are only updated once per frame, so wait for 1 frame
            if (isScrolling)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForSeconds(0.5f); // Increase delay to be a bit more sure
            }
            
            // Reads the field, not the argument, so the most recent scroll state wins. Taps come
            // back 0.5 s after scrolling stops but are blocked by the end of the frame once it
            // starts.
            _canvasGroup.blocksRaycasts = !_isScrolling;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // Before Start's init callback has run there is nothing to resubscribe.
            if (_canvasGroup == null) return;
            InputHandler.IsScrolling.OnChanged -= ScrollingChanged;
            InputHandler.IsScrolling.OnChanged += ScrollingChanged;
            ScrollingChanged(InputHandler.IsScrolling);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            // OnEnable subscribes again and reapplies the current scroll state.
            InputHandler.IsScrolling.OnChanged -= ScrollingChanged;
            StopAllCoroutines();
        }
    }
}
