/*
 * Shows a button that asks DataManager to load the data source with a given id. The button turns
 * non-interactable once that source is in DataManager's list with state Loaded. IsLoaded reads the
 * manager on every call, so the hover tint and the enabled state reflect the state at that moment.
 * While the source is loaded, hovering leaves the background colour unchanged.
 */
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.DataSources;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.Utilities;
using System.Linq;
using System;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel
{
    
    public class LoadDataSourceButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button _button;
        [SerializeField] private TextMeshProUGUI _buttonLabel;
        [SerializeField] private Image _buttonBg;
        [SerializeField] private Image _icon;

        
        /// <summary>
        /// The id is compared with each data source's ContentId to find this button's source.
        /// </summary>
        private Guid _dataSourceId;

        private Color _linkIdleColor;
        private Color _linkHoveredColor;
        

        public void Init(Guid dataSourceId)
        {
           _dataSourceId = dataSourceId;
            _button.onClick.AddListener(LoadDataSource);
            RefreshIsActive();
            
            // The theme is applied at the end of Init and sets the idle and hover colours that the
            // pointer handlers use.
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }
       
        private void SetTheme(IUiStyle style)
        {
            _buttonLabel.StyleText();
            _buttonLabel.color = style.UiMainFontColor;


            _icon.color = style.IconColor;

            _linkIdleColor = style.UiMediumDark;
            // The hover colour is the idle colour moved 20% toward the active primary colour.
            _linkHoveredColor = Color.Lerp(_linkIdleColor, style.UiActivePrimary, 0.2f);

            _button.StyleButton(style, SelectableStyle.Standard);
        }

        private bool IsLoaded()
        {
            // Returns false when no data source has this ContentId; otherwise the first match must
            // be in the Loaded state.
            return AppManagers.Singleton<AppManagers.DataManager>.Instance.DataSources.Any(x => x.ContentId == _dataSourceId) &&
                AppManagers.Singleton<AppManagers.DataManager>.Instance.DataSources.FirstOrDefault(x => x.ContentId == _dataSourceId).State == ContentLoadingState.Loaded;
        }
        private void LoadDataSource()
        {
            AppManagers.Singleton<AppManagers.DataManager>.Instance.LoadDataSourceFromId(_dataSourceId);
            // The state is checked right after the load request, so the button is disabled only if
            // the source already reports Loaded by then.
            RefreshIsActive();
        }

        private void RefreshIsActive()
        {
            if (IsLoaded()) _button.interactable = false;
            else _button.interactable = true;
        }

        /// <summary>
        /// The background is tinted only while the source is not loaded; otherwise the current
        /// colour is assigned back unchanged.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) => _buttonBg.color = !IsLoaded() ? _linkHoveredColor : _buttonBg.color;
        public void OnPointerExit(PointerEventData eventData) => _buttonBg.color = !IsLoaded() ? _linkIdleColor : _buttonBg.color;
    }
}
