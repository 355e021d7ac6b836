using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// One plot source in a source popup: a labelled button with a loading spinner and a warning
    /// icon for a source whose file failed to load. Broken or non-interactable sources cannot be
    /// clicked.
    /// </summary>
    public class PlotSourceItemUi : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private GameObject _loadingIndicator;
        [SerializeField] private GameObject _brokenIndicator;

        public PlotItemType PlotType { get; set; }
        public Action OnClick;

        private bool _baseInited;
        private bool _interactable = true;
        private bool _isBroken;
        private BoolWatchable _isLoading;

        public PlotSourceItemUi BaseInit()
        {
            if (_baseInited) return this;
            _baseInited = true;
            _button.onClick.AddListener(() => OnClick?.Invoke());
            return this;
        }

        public string Label
        {
            get => _label.text;
            set => _label.text = value;
        }

        public bool Interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                RefreshInteractable();
            }
        }

        public bool IsBroken
        {
            get => _isBroken;
            set
            {
                _isBroken = value;
                _brokenIndicator.SetActive(value);
                RefreshInteractable();
            }
        }

        /// <summary>
        /// Follows the loading state of the source's file; the spinner shows while it loads.
        /// </summary>
        public BoolWatchable IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading != null)
                    _isLoading.OnValueChanged -= RefreshLoading;
                _isLoading = value;
                if (_isLoading != null)
                    _isLoading.OnValueChanged += RefreshLoading;
                RefreshLoading();
            }
        }

        public void SetTheme(IUiStyle style)
        {
            _button.StyleSelectable(style);
            _label.StyleTextKeepSize();
        }

        private void RefreshLoading()
        {
            _loadingIndicator.SetActive(_isLoading != null && _isLoading.Value);
        }

        private void RefreshInteractable()
        {
            _button.interactable = _interactable && !_isBroken;
        }
    }
}
