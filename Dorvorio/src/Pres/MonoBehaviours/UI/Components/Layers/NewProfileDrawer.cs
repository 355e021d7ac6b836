/*
 * A collapsible drawer form that creates a named profile set and uploads it through the portfolio
 * manager. Init wires everything once: tabbing, a per-keystroke name check against existing
 * profile set names that drives the error text and the create button, the create handler, and a
 * scroll view height that follows the drawer's open state. On create, the button is disabled, a
 * profile set is built from the two text fields and uploaded. A successful callback invokes
 * onProfileUploaded, toggles the drawer and rebuilds the layout; after both success and failure
 * the fields are cleared and the button is re-enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.ProductionProfiles;
using Dorvorio.Startup;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class NewProfileDrawer : DrawerRect
    {
        [Space]
        [SerializeField] private Image _drawerOutline;

        [SerializeField] private RectTransform _drawContentLayout;

        [Space]
        [SerializeField] private LabeledElement _labeledNameInput;
        [SerializeField] private LabeledElement _labeledDescriptionInput;
        [SerializeField] private LabeledElement _labeledDataTypeInput;
        [Space]
        [SerializeField] private Button _createButton;

        [SerializeField] private Sprite _plusSprite;

        private LayersLayout.Settings _inputSettings;
        private readonly Dictionary<NewSubLayerModel, LayerInputButton> _newSubLayers = new Dictionary<NewSubLayerModel, LayerInputButton>();
        private bool _isMainLayer;
        private Pool<LayerInputButton> _inputPool;
        
        /// <summary>
        /// Holds the most recently created profile set, which is the one passed to the upload.
        /// </summary>
        private IProfileSet _profileSet;
        private IEditableDataSource _dataSource;
        private NewSubLayerModel _subLayerModel;
        /// <summary>
        /// Resized by AdjustScrollViewHeight whenever the drawer opens or closes.
        /// </summary>
        [SerializeField] private RectTransform _scrollViewRectTransform;

        private bool _baseInitialized;
        /// <summary>
        /// Its layout is rebuilt right after a successful upload.
        /// </summary>
        public RectTransform _scrollViewParentRectTransform;
        /// <summary>
        /// Refreshed from the factory on every CheckIfProfileExists call.
        /// </summary>
        private IPortfolioManager _prodMan;
        
        public TMP_Text _errorText;

        /// <summary>
        /// Because of the guard, later calls do nothing, and the create handler keeps the
        /// onProfileUploaded passed on the first call.
        /// </summary>
        public void Init(Action onProfileUploaded)
        {
            if (_baseInitialized) return;
            
            SelectableTabber tabber = gameObject.EnsureComponent<SelectableTabber>();
            tabber.InitTabbing(_labeledNameInput.InputFieldTmp, _labeledDescriptionInput.InputFieldTmp, _labeledDataTypeInput.DropdownTmp);
            // Submitting respects the button state, so Enter cannot create a profile with an empty
            // or already taken name.
            tabber.OnSubmit = () =>
            {
                if (!_createButton.interactable) return;
                CreateClicked();
            };
            OnOpenedManually += () =>
            {
                if (tabber.AnySelected) return;
                _labeledNameInput.InputFieldTmp.Select();
            };
            Init(_drawerName, _drawContentLayout, _plusSprite);

            _labeledNameInput.InputFieldTmp.onValueChanged.AddListener(n =>
            {
                // For an empty name the message is stored but the error stays hidden, and the
                // button is disabled.
                if (n.Equals(string.Empty))
                {
                    _errorText.gameObject.SetActive(false);
                    _errorText.text = "Name field is empty. Please enter a name";
                    _createButton.interactable = false;
                    return;
                }

                // The name is checked against existing profile sets on every edit; the comparison
                // is an exact, case-sensitive string match.
                if (CheckIfProfileExists(n))
                {
                    _errorText.gameObject.SetActive(true);
                    _errorText.text = "This name is already taken. Please try another";
                    _createButton.interactable = false;
                    return;
                }

                _errorText.gameObject.SetActive(false);
                _errorText.text = string.Empty;
                _createButton.interactable = true;
            }); 
            // The description is not validated; its handler does nothing.
            _labeledDescriptionInput.InputFieldTmp.onValueChanged.AddListener(DescriptionChanged);

            _createButton.onClick.AddListener(CreateClicked);

            _baseInitialized = true;
            // Runs on every open or close so the scroll view height follows the drawer state.
            IsOpen.OnValueChanged += AdjustScrollViewHeight;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            ApplicationSettings.OnSetTheme += theme => SetTheme(theme.UiStyle);

            void DescriptionChanged(string d)
            {
            }

            void CreateClicked()
            {
                // Disabled at once so repeated clicks or submits cannot start a second upload
                // while one is in progress.
                _createButton.interactable = false;
                var prodMan = DataManagerFactory.GetPortfolioManager() as PortfolioManager;
                _profileSet = prodMan.CreateNewProfileSet(_labeledNameInput.InputFieldTmp.text, _labeledDescriptionInput.InputFieldTmp.text);
                prodMan.UploadProfileSet(_profileSet, (guid, success, message) =>
                {
                    if (success)
                    {
                        onProfileUploaded?.Invoke();
                        ToggleOpenManually();
                        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollViewParentRectTransform);
                        Debug.Log("Profile uploaded successfully");
                    }
                    else
                        Debug.LogError("Profile upload failed");
                    {
                        // This block sits after the else statement, so it runs after both success
                        // and failure. Re-enabling comes first; clearing a non-empty name then
                        // fires the name listener, which disables the button again. The button
                        // stays enabled only if the name field was already empty.
                        _createButton.interactable = true;
                        _labeledNameInput.InputFieldTmp.text = string.Empty;
                        _labeledDescriptionInput.InputFieldTmp.text = string.Empty;
                    }
                });
            }
        }

        /// <summary>
        /// Scans the keys of ProfilesSets one by one; the foreach casts each key to ProfileSet.
        /// </summary>
        private bool CheckIfProfileExists(string profileName)
        {
            _prodMan = DataManagerFactory.GetPortfolioManager();

            foreach (ProfileSet prof in _prodMan.ProfilesSets.Keys)
            {
                if (prof.Name == profileName)
                {
                    return true;
                }
            }
            
            return false;

        }

        public void SetTheme(IUiStyle style)
        {
            base.SetTheme(style);
            _drawerOutline.color = style.UiMedium;
            _drawerOutline.transform.SetAsFirstSibling();
            _drawContentLayout.GetComponent<Image>().color = style.UiMedium;
            _labeledNameInput.SetTheme(style);
            _labeledDescriptionInput.SetTheme(style);
            _labeledDataTypeInput.SetTheme(style);
            _createButton.StyleSelectable(style);
            _errorText.StyleText();
            // Set after StyleText, so this fixed color replaces the text color that the style
            // applied.
            _errorText.color = new Color32(255, 226, 0, 255);
            foreach (var inputButton in _newSubLayers.Values)
                inputButton.SetTheme(style);
        }
        
        /// <summary>
        /// The scroll view is 137 high while the drawer is open and 292 while it is closed.
        /// </summary>
        private void AdjustScrollViewHeight()
        {
            if(IsOpen)
                _scrollViewRectTransform.sizeDelta = new Vector2(_scrollViewRectTransform.sizeDelta.x, 137f);
            else
                _scrollViewRectTransform.sizeDelta = new Vector2(_scrollViewRectTransform.sizeDelta.x, 292f);

        }

        public void ClearInput()
        {
            _labeledNameInput.InputFieldTmp.text = string.Empty;
            _labeledDescriptionInput.InputFieldTmp.text = string.Empty;
        }

        /// <summary>
        /// Returns the tracked buttons to the pool only in main-layer mode; no callbacks are reset
        /// here.
        /// </summary>
        public void ClearHierarchyAndEvents()
        {
            if (_isMainLayer)
            {
                _newSubLayers.Values.ReturnToPool(_inputPool);
                _newSubLayers.Clear();
            }
        }
    }
}
