/*
 * Shows a TextMeshPro text label on the map that tracks the active theme and shows or hides itself
 * by moving between two layers. InitLabel hooks theme changes, and undoes that hook in OnDestroy
 * through OnDestroying. When AutoHandleUpdates is true, InitLabel also routes the camera manager's
 * light change events to RefreshVisibility. SetLabel supplies the text, a visibility predicate and
 * an ILabelSettings whose OnChanged updates the pivot and font size. RefreshVisibility combines
 * the predicate with the settings' enabled flag and zoom range, then subscribes RefreshPosition to
 * camera changes only while the object is active in the hierarchy.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.WellboreBar;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    public class ObjectLabel : NonUiElement
    {
        private const int VisibleLabelLayer = 17;
        private const int InvisibleLabelLayer = 16;

        public Vector3 WorldPosition;
        public Func<bool> IsVisible;

        [SerializeField] private TMPro.TextMeshPro _text;

        public string Text
        {
            get => _text.text;
            set
            {
                _text.text = value;
                // The GameObject is renamed to the label text as well, so the hierarchy shows each
                // label by its content.
                name = value;
            }
        }

        public void SetText(string text)
        {
            Text = text;
        }

        [SerializeField] private UnityEngine.UI.Image _highlightBackground;
        private RectTransform _rectTr;
        private static CameraManager _camMgr;

        /// <summary>
        /// This is false when the object itself or any of its ancestors is inactive.
        /// </summary>
        private bool _isActive => gameObject?.activeInHierarchy ?? false;

        protected virtual bool AutoHandleUpdates => true;

        /// <summary>
        /// The component is looked up on first use and cached; Unity's bool conversion makes it
        /// look up again if the cached component was destroyed.
        /// </summary>
        protected RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();
        /// <summary>
        /// This static cache is shared by every label and is filled from CameraManager.Instance on
        /// first access.
        /// </summary>
        private static CameraManager CamMgr => _camMgr ??= CameraManager.Instance;

        [HideInInspector] protected UnityEngine.Color isHighlightedColor;
        [HideInInspector] protected UnityEngine.Color isFadedColor;
        [HideInInspector] protected UnityEngine.Color isDefaultColor;


        private bool _isHighlighted;

        protected bool IsHighlighted
        {
            get => _isHighlighted;
            // Setting the flag reapplies the font and the background visibility at once, using the
            // current theme's UI style.
            set
            {
                _isHighlighted = value;
                UpdateHighlight(ApplicationSettings.Theme.UiStyle);
            }
        }

        public WellboreBar.BarVisualizer _barVisualizer;

        public ObjectLabel InitLabel()
        {
            // The lambda is kept in a local so that the exact same delegate instance can be
            // removed on destroy; removing a new lambda would not match it.
            Action<ITheme> setThemeAction = theme => SetTheme(theme);
            ApplicationSettings.OnSetTheme += setThemeAction;
            OnDestroying += () => ApplicationSettings.OnSetTheme -= setThemeAction;
            SetTheme(ApplicationSettings.Theme);

            if (AutoHandleUpdates)
            {
                CamMgr.OnCameraChangedLight += RefreshVisibility;
            }
            
            // InitLabel resets the predicate to always visible; a later SetLabel replaces it.
            IsVisible = () => true;
            
            return this;
        }

        private static TMPro.TMP_FontAsset _font;
        
        private void SetTheme(ITheme style)
        {
            UpdateHighlight(style.UiStyle);
            if (_highlightBackground)
            {
                _highlightBackground.color = style.UiStyle.UiActivePrimary.Alpha(0.5f);
            }

            // The first label copies the font into a static field, and every label then shares
            // that copy. The copy replaces the font that UpdateHighlight set just above, until the
            // next UpdateHighlight call.
            if (!_font)
            {
                _font = Object.Instantiate(_text.font);
                
            }
            _text.font = _font;

            // The default colour is taken from whatever text colour is current at theme time, so a
            // colour set earlier through SetColor becomes the default.
            isDefaultColor = _text.color; 
            isHighlightedColor = style.UiStyle.UiOrange;
            isFadedColor = style.MapStyle.ThemeMapSetup.MapBackgroundColor;
        }


        public void SetLabel(
            string text, Vector3 position, 
            Func<bool> isVisible = null, ILabelSettings settings = null)
        {
            // A null predicate means the label is always visible as far as the caller is
            // concerned.
            IsVisible = isVisible ?? (() => true);

            // Remove from old settings if exists
            if (_settings != null)
            {
                // The handler is unhooked from the previous settings object so that it no longer
                // updates this label after being replaced.
                _settings.OnChanged -= UpdateSettings;
            }
            
            // With no settings given, the label uses medium size across the full zoom range.
            _settings = settings ?? new LabelSettings(Size.Medium, DefaultMapLayerSettings.FullZoomRange);
            _settings.OnChanged += UpdateSettings;
            Text = text;
            // The pivot and font size are applied immediately instead of waiting for the next
            // OnChanged.
            UpdateSettings();
        }

        public void SetColor(Color _color)
        {
            _text.color = _color;
        }

        protected void RefreshVisibility()
        {
            // Both the caller's predicate and the camera test must pass; otherwise the label goes
            // to the invisible layer.
            if (IsVisible() && IsVisibleByCamera())
            {
                // Only the root layer is checked before the whole subtree is re-layered, which
                // avoids walking the children when nothing changed.
                if (gameObject.layer != VisibleLabelLayer)
                    SetLayerRecursively(gameObject, VisibleLabelLayer);
            }
            else
            {
                if (gameObject.layer != InvisibleLabelLayer)
                    SetLayerRecursively(gameObject, InvisibleLabelLayer);
            }

            // These two conditions are opposite on _isActive, so at most one of the two calls acts
            // on each refresh.
            TrySubscribe();
            TryDesubscribe();

            void TrySubscribe()
            {
                if (!_isActive || _positionSubscribed)
                    return;

                CameraManager.OnCameraChanged += RefreshPosition;
                _positionSubscribed = true;
            }

            void TryDesubscribe()
            {
                if (_isActive || !_positionSubscribed)
                    return;

                CameraManager.OnCameraChanged -= RefreshPosition;
                _positionSubscribed = false;
            }
        }

        private void SetLayerRecursively(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
                SetLayerRecursively(child.gameObject, layer);
        }

        protected void RefreshPosition() {}

        public void RefreshPosition(Vector3 position)
        {
            WorldPosition = position;
            RefreshPosition();
        }

        private bool _positionSubscribed = false;


        private void UpdateSettings()
        {
            RectTr.pivot = LabelSettings.Pivots[_settings.PivotAlignment];
            _text.fontSize = LabelSettings.FontSizes[_settings.Size];
        }


        private ILabelSettings _settings;
        protected Action OnDestroying;

        private bool IsVisibleByCamera()
        {
            // Missing settings count as disabled, because null != true.
            if (_settings?.IsEnabled != true)
                return false;
            
            if (!CamMgr)
                return false;
            
            
            var zoom = CamMgr.ActiveCamera.CameraZoom;
            
            // For example, if the camera zoom is outside the settings' zoom range, the label is
            // hidden even when enabled.
            if(!_settings.ZoomRange.Includes(zoom))
                return false;

            return true;
        }

        private void UpdateHighlight(IUiStyle style)
        {
            _text.font = IsHighlighted ? style.BoldUiFontTmp : style.RegularMapFontTmp;
            
            if (_highlightBackground)
            {
                _highlightBackground.gameObject.SetActive(IsHighlighted);
            }
        }

        public void Clear()
        {
            Text = "";
        }
        

        [UsedImplicitly]
        private void OnDestroy()
        {
            // This runs the theme unsubscription that InitLabel registered.
            OnDestroying?.Invoke();

            // The unsubscription only happens if RefreshVisibility subscribed earlier, which is
            // tracked by _positionSubscribed.
            if (CamMgr != null && _positionSubscribed)
            {
                CameraManager.OnCameraChanged -= RefreshPosition;
            }
            

            if (CamMgr)
            {
                CamMgr.OnCameraChangedLight -= RefreshVisibility;
            }
            
            SubLayer.OnAnyLayerSettingChanged -= RefreshVisibility;

            if (_settings != null)
            {
                _settings.OnChanged -= UpdateSettings;
            }
        }
    }
}
