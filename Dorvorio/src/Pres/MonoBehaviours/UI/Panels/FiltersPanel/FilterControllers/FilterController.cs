/*
 * Base for one filter widget bound to a filter model. Init stores the model, sets the fader
 * alphas, wires the reset button and runs the subclass's InitController. It then subscribes to the
 * model's events, which also pushes the current value in through SetControllerValue. Subclasses
 * raise OnChanged when the user edits, and OnChangedTrigger then writes Value() back to the model.
 * Theme changes restyle the widget until OnDestroying removes that handler. OnDestroy detaches
 * from the model through SubscribeModel(null).
 */
using System;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    public abstract class FilterController<TOptionsModel, TValue> : MonoBehaviour, IFilterController
    {
        [SerializeField] protected TextMeshProUGUI _header;
        [SerializeField] protected Button _resetButton;

        [SerializeField] protected FadeableElement _loadingFader;
        [SerializeField] protected UIManagerProgressBarLoop _filterLoadingBar;

        private FadeableElement _fader;

        protected FilterModel<TOptionsModel, TValue> FilterModel { get; private set; }
        public IFilterModel Model => FilterModel;
        public Guid Id => Model.Id;
        public DataType DataType => Model.DataType;

        /// <summary>
        /// Finds an existing FadeableElement on the first access, or adds one if none exists.
        /// </summary>
        private FadeableElement Fader => _fader ?? (_fader = GetComponent<FadeableElement>() ??
                                                             gameObject.AddComponent<FadeableElement>());

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        private FilterModel<TOptionsModel, TValue> _subscribedModel;
        /// <summary>
        /// When true, the widget stays visible and active whatever the model's active state; Init
        /// sets it for DateTime filters.
        /// </summary>
        public bool AlwaysActive { get; set; } = false;
        public Action OnDestroying { get; set; }

        /// <summary>
        /// InitController runs before SubscribeModel, so subclass controls exist before
        /// SetController writes the model's current value into them.
        /// </summary>
        public IFilterController Init(FilterModel<TOptionsModel, TValue> model)
        {
            FilterModel = model;

            Fader.HiddenAlpha = 0.5f;
            _loadingFader.VisibleAlpha = 0.5f;

            _resetButton?.onClick.AddListener(OnResetClicked);

            if (model.Version == FilterVersion.DateTime)
            {
                AlwaysActive = true;
            }

            InitController();
            SubscribeModel(model);
            ApplicationSettings.OnSetTheme += OnThemeSet;
            // Unhooks the theme handler when the widget is destroyed; OnDestroy raises
            // OnDestroying.
            OnDestroying += () => ApplicationSettings.OnSetTheme -= OnThemeSet;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        /// <summary>
        /// Removes the handlers from the previous model before adding the new one's. Passing null
        /// only detaches, and also clears FilterModel.
        /// </summary>
        private void SubscribeModel(FilterModel<TOptionsModel, TValue> model)
        {
            if (_subscribedModel != null)
            {
                _subscribedModel.OnChanged -= SetController;
                _subscribedModel.IsActive.OnValueChanged -= RefreshInteractiveVisuals;
                _subscribedModel.IsInitialized.OnValueChanged -= RefreshInteractiveVisuals;

                OnChanged -= OnChangedTrigger;
                _subscribedModel.IsLoading.OnChanged -= _loadingFader.SetVisible;
                _subscribedModel.OnDeleting -= Destroy;
            }

            if (model != null)
            {
                _header.text = model.Name;
                SetController(model.CurrentValue, model.IsActive);

                model.OnChanged += SetController;
                model.IsActive.OnValueChanged += RefreshInteractiveVisuals;
                model.CanReset.OnValueChanged += RefreshResetButton;
                FilterModel.IsInitialized.OnValueChanged += RefreshInteractiveVisuals;

                OnChanged += OnChangedTrigger;
                model.IsLoading.OnChanged += _loadingFader.SetVisible;
                _loadingFader.SetVisible(model.IsLoading);

                model.OnDeleting += Destroy;
            }

            FilterModel = model;
            _subscribedModel = model;
        }

        /// <summary>
        /// The active argument is not used; visibility is recomputed from the model's own flags.
        /// </summary>
        private void SetController(TValue value, bool active)
        {
            SetControllerValue(value);
            RefreshInteractiveVisuals();
            RefreshResetButton();
        }

        private void RefreshResetButton()
        {
            if (!_resetButton) return;
            _resetButton.interactable = FilterModel.CanReset;
        }

        public void SetTheme(IUiStyle style)
        {
            _header.StyleText(TextType.Regular);
            _header.richText = false;
            _header.font = style.MediumUiFontTmp;

            if (_resetButton) _resetButton.SetSelectableColors(SelectableStyle.Icon);

            _filterLoadingBar.StyleProgressBarMainColor(style);

            SetThemeInherited(style);
        }

        private void OnThemeSet(ITheme theme)
        {
            SetTheme(theme.UiStyle);
        }

        public void UpdateNameLabel()
        {
            if (!Model.HasGroup) return;
            _header.text = Model.Name;
        }

        /// <summary>
        /// Example: for an active model that is not yet initialized, the fader hides unless
        /// AlwaysActive is set.
        /// </summary>
        private void RefreshInteractiveVisuals()
        {
            Fader.SetVisible(AlwaysActive || (FilterModel.IsActive && FilterModel.IsInitialized));
        }

        private void SetInteractiveVisuals(bool active)
        {
            Fader.SetVisible(AlwaysActive || active);
        }

        public void SetControllerVisible(bool visible)
        {
            gameObject.SetActive(AlwaysActive || visible);
        }

        /// <summary>
        /// Subclasses raise this when the user changes the control, which pushes Value() into the
        /// model.
        /// </summary>
        protected abstract Action OnChanged { get; set; }

        protected abstract void InitController();
        protected abstract void SetThemeInherited(IUiStyle style);
        protected abstract void SetControllerValue(TValue value);
        protected abstract TValue Value();

        private void OnChangedTrigger()
        {
            FilterModel.SetValue(Value());
        }

        /// <summary>
        /// Does not reset at once: FilterModel.ResetFilter is handed to the main canvas's delete
        /// warning, anchored on this widget.
        /// </summary>
        private void OnResetClicked()
        {
            UiManager.Instance.Canvases.MainCanvas.DeleteWarning.SetWarning(RectTr,
                FilterModel.ResetFilter, "Reset", "");
        }

        /// <summary>
        /// Bound to the model's OnDeleting; destroying the GameObject then runs OnDestroy, which
        /// releases the handlers.
        /// </summary>
        private void Destroy()
        {
            Destroy(gameObject);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            OnDestroying?.Invoke();
            SubscribeModel(null);
        }
    }
}
