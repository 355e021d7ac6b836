/*
 * Binds one AdvancedFilterModel to its control in the filters panel. Init fills the labels and the
 * toggle from the model and routes user toggling to RunFilter or ResetFilter. It also subscribes
 * to the model's IsActive and IsLoading, so the toggle and the loading fader follow the model.
 * OnDestroy drops those subscriptions so the model no longer calls into a destroyed control.
 */
using System;
using Dorvorio.Core.Filters;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Pres.MonoBehaviours.UI.Components;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    /// <summary>
    /// Control for an advanced filter: its name and description, a toggle that runs it (on) or
    /// resets it (off), and a loading state while its queries are out.
    /// </summary>
    public class AdvancedFilterController : MonoBehaviour, IFilterController
    {
        [SerializeField] private TextMeshProUGUI _header;
        [SerializeField] private TextMeshProUGUI _info;
        [SerializeField] private Toggle _activeToggle;
        [SerializeField] private FadeableElement _loadingFader;

        private AdvancedFilterModel _model;
        private RectTransform _rectTr;

        public IFilterModel Model => _model;
        public Guid Id => _model.Id;
        public DataType DataType => _model.DataType;
        public bool AlwaysActive { get; set; }
        /// <summary>
        /// Looked up once on first use and cached.
        /// </summary>
        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();
        public Action OnDestroying { get; set; }

        public IFilterController Init(AdvancedFilterModel model)
        {
            _model = model;
            _header.text = model.Name;
            _info.text = model.FilterInfo;

            // Set without notify, so showing the initial state neither runs nor resets the filter.
            _activeToggle.SetIsOnWithoutNotify(model.IsActive);
            _activeToggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn) _model.RunFilter();
                else _model.ResetFilter();
            });
            // Model-driven changes also skip notify, so a change reported by the model doesn't run
            // the filter again.
            model.IsActive.OnChanged += _activeToggle.SetIsOnWithoutNotify;
            model.IsLoading.OnChanged += _loadingFader.SetVisible;
            _loadingFader.SetVisible(model.IsLoading);
            return this;
        }

        /// <summary>
        /// AlwaysActive keeps the control shown whatever visible says.
        /// </summary>
        public void SetControllerVisible(bool visible) => gameObject.SetActive(AlwaysActive || visible);

        public void SetTheme(IUiStyle style)
        {
            _header.StyleText();
            _info.StyleText(TextType.SmallLabel);
            _activeToggle.StyleToggle(style);
        }

        public void UpdateNameLabel()
        {
            // Only filters with a group refresh their name; the others keep the name set in Init.
            if (!_model.HasGroup) return;
            _header.text = _model.Name;
        }

        private void OnDestroy()
        {
            // OnDestroying is raised even when Init never ran.
            OnDestroying?.Invoke();
            if (_model == null) return;
            _model.IsActive.OnChanged -= _activeToggle.SetIsOnWithoutNotify;
            _model.IsLoading.OnChanged -= _loadingFader.SetVisible;
        }
    }
}
