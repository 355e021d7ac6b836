/*
 * A row for one sublayer of a data source that shows the layer's icon, name and object count, an
 * include toggle and an add button for loading the layer. It combines three inputs: the layer's
 * object count, the loading state of the whole source (set from outside through SetSourceState)
 * and the layer's own state (pushed into SetState by the layer's State watchable). Each change
 * replays the later steps: UpdateObjectCount calls SetSourceState, which calls SetState, so the
 * toggle and buttons agree. Owners listen through OnLoad, OnUnLoad and OnIncludeChanged, which
 * Init clears.
 */
using System;
using Dorvorio.IO.DataSources;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources
{
    public class DataSourceSubLayerUi : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;
        public bool Include => _toggle.isOn;

        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _dataTypeText;

        [Space]
        [SerializeField] private HoverActionController _hoverController;
        [SerializeField] private FadeableElement _fader;

        [Space]
        [SerializeField] private FadeableElement _menuFader;
        [SerializeField] private Button _menuButton;

        [Space]
        [SerializeField] private Button _addButton;
        [SerializeField] private Button _removeButton;

        public LayerUiModel Model { get; private set; }
        public Action OnLoad;
        public Action OnUnLoad;
        public Action OnIncludeChanged;

        /// <summary>
        /// These are cached so each input can re-evaluate the others: _hasObjects comes from the
        /// layer count, _sourceLoaded from the data source and _selfLoaded from the layer's own
        /// state.
        /// </summary>
        private bool _baseInited;
        private bool _hasObjects;
        private LoadingState _sourceLoaded;
        private LoadingState _selfLoaded;

        private void BaseInit()
        {
            if (_baseInited) return;
            _baseInited = true;
            // Sets alpha 0.5 for the faded state, which UpdateObjectCount uses for layers without
            // objects.
            _fader.HiddenAlpha = 0.5f;

            _toggle.onValueChanged.AddListener(OnIncludeLayerChanged);
            _addButton.onClick.AddListener(() => SetLoad(true));
            _removeButton.onClick.AddListener(() => SetLoad(false));
        }

        public DataSourceSubLayerUi Init(LayerUiModel model)
        {
            BaseInit();
            SubscribeLayer(model);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        private void SubscribeLayer(LayerUiModel model)
        {
            // The owner's callbacks are cleared first, so OnLoad, OnUnLoad and OnIncludeChanged
            // must be assigned after Init, not before.
            ClearEvents();
            if (Model != null)
            {
                // Unhooks the previous layer so a reused row stops reacting to it.
                Model.Layer.OnUpdated -= SyncUi;
                Model.Layer.State.OnChanged -= SetState;
            }

            Model = model;
            if (model == null) return;

            Model.Layer.OnUpdated += SyncUi;
            model.Layer.State.OnChanged += SetState;
            _toggle.isOn = model.IsToggleOn;
            // SetState here still sees _hasObjects from the previous layer; SyncUi then recomputes
            // it and replays both states.
            SetState(model.Layer.State.Value);
            SyncUi();
        }

        public void SetTheme(IUiStyle style)
        {
            ComponentStyling.SetSelectableColors(_toggle, SelectableStyle.Icon);
            ComponentStyling.StyleText(_label, TextType.Regular);
            _icon.color = style.IconColor.Alpha(0.75f);
            ComponentStyling.StyleText(_dataTypeText, TextType.Regular);
            _dataTypeText.SetAlpha(0.5f);

            ComponentStyling.StyleSelectable(_addButton, style, DropdownStyle.Regular);
            ComponentStyling.StyleSelectable(_removeButton, style, DropdownStyle.Regular);
        }

        private void SyncUi()
        {
            _icon.sprite = Model.Layer.DataTypeInfo.Type.Sprite();
            _label.text = Model.Layer.Name;

            UpdateObjectCount(Model.Layer.NumberOfObjects);
        }

        private void UpdateObjectCount(int objectCount)
        {
            _hasObjects = objectCount > 0;
            SetSourceState(_sourceLoaded);

            _fader.SetVisible(_hasObjects);
            // Forcing the toggle off fires OnIncludeLayerChanged when the value changes, so
            // Model.IsToggleOn is cleared and the owner is notified.
            if (!_hasObjects) _toggle.isOn = false;
            _dataTypeText.text = $"{objectCount} {Model.Layer.DataTypeInfo.Type.Name(false, objectCount)}";
        }

        public void SetSourceState(ContentLoadingState state) => SetSourceState(state.LoadingState());

        private void SetSourceState(LoadingState state)
        {
            _sourceLoaded = state;

            // The toggle can be changed only while the source is NotInitialized and the layer has
            // objects; for example, a 3-object layer in a Loaded source is locked.
            _toggle.interactable = _hasObjects && state == LoadingState.NotInitialized;
            _toggle.isOn = Model.IsToggleOn;

            SetState(_selfLoaded);
        }

        private void SetState(LoadingState state)
        {
            _selfLoaded = state;

            var sourceLoaded = _sourceLoaded == LoadingState.Loaded;
            // The add button appears only for a non-empty layer whose source is Loaded while the
            // layer itself is still NotInitialized.
            _addButton.gameObject.SetActive(_hasObjects && sourceLoaded && state == LoadingState.NotInitialized);
            _removeButton.gameObject.SetActive(false);
        }

        private void SetLoad(bool load)
        { 
            // Setting the toggle first fires OnIncludeChanged, if the value changes, before OnLoad
            // or OnUnLoad runs.
            _toggle.isOn = load;

            if (load) OnLoad?.Invoke();
            else OnUnLoad?.Invoke();
        }

        public void SetSelected(bool isSelected) => _toggle.isOn = isSelected;

        private void OnIncludeLayerChanged(bool include)
        {
            Model.IsToggleOn = include;
            OnIncludeChanged?.Invoke();
        }

        public void Clear() 
        {
            SubscribeLayer(null);
            ClearEvents();
        }

        private void ClearEvents()
        {
            OnIncludeChanged = null;
            OnLoad = null;
            OnUnLoad = null;
        }
    }
}
