/*
 * Header panel of the company overview view. Init styles the name tag and close button, shows the
 * long names of all given companies, prepares the map for comparing them and sets the close label.
 * Preparing the map moves the camera to one fixed map view, destroys any existing compare panel
 * and closes the active info panels under this panel. ClearTabs destroys the objects in _tabs, and
 * only after Init has run.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.NPD.Companies;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.CompanyOverview
{
    public class CompanyOverviewPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _nameTextObject;

        [SerializeField] private Image _nametagBgImage;

        [SerializeField] private Button _closeButton;
        /// <summary>
        /// Found in SetStyle as the close button's first child, so it is null until SetStyle has
        /// run.
        /// </summary>
        private TextMeshProUGUI _closeBtnText;
        
        
        private UiManager _uiManager => UiManager.Instance;
        private CameraManager _cameraManager => CameraManager.Instance;
        private ComparePanel _comparePanel;

        private List<Transform> _tabs = new List<Transform>();

        private bool _isInitialized;

        public void Init(List<ICompany> companies)
        {
            SetStyle(ApplicationSettings.Theme.UiStyle);
            _nameTextObject.text = "";
            // Names are joined with no separator, so the companies "North" and "South" show as
            // "NorthSouth".
            foreach (var company in companies)
            {
                _nameTextObject.text += company.CompanyLongName;
            }
            
            OpenCompanyComparePanel(companies);
            _closeBtnText.text = "EXIT";
            _isInitialized = true;
        }

        private void SetStyle(IUiStyle style)
        {
            _nameTextObject.font = style.MediumUiFontTmp; 
            _nameTextObject.color = style.UiMainFontColor;

            _nametagBgImage.sprite = style.UiElements.ButtonFill;
            // The name tag background uses the theme's dark color at 5% opacity.
            _nametagBgImage.color = ColorTools.Alpha(style.UiDark, 0.05f);
            
            _closeButton.SetSelectableColors(SelectableStyle.Icon);
            _closeBtnText = _closeButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            _closeBtnText.font = style.MediumUiFontTmp;
            _closeBtnText.color = style.UiMainFontColor;
        }

        public void OpenCompanyComparePanel(List<ICompany> companies)
        {
            // The camera target is the same fixed map view for any company list; the companies do
            // not affect it.
            _cameraManager.MoveTo(new NavigationProperties(ViewType.Map,
                new Vector3(-23.2342f, 0, 1953.54f), 0, 0, 3.4f, 2018));
            
            // Unity's bool conversion is false for a null or destroyed object, so this runs only
            // when a live compare panel exists. It is undocked before its object is destroyed.
            if (_comparePanel)
            {
                _comparePanel.UnDock();
                Destroy(_comparePanel.gameObject);
            }
            // GetComponentsInChildren skips inactive objects by default, so only active InfoPanels
            // under this panel are closed.
            foreach (var infoPanel in GetComponentsInChildren<InfoPanel>()) // Closing all infopanels
            {
                infoPanel.Close();
            }
        }

        public void ClearTabs()
        {
            // Does nothing before Init has run.
            if (!_isInitialized) return;
            
            foreach (var tab in _tabs)
            {
                Destroy(tab.gameObject);
            }
        }
    }
}
