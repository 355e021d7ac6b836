/*
 * Edit form for one application area, loaded and saved through the IApplicationManager.
 * OpenAndSetCurrent sets edit rights, shows a loading state and opens the modal. The cloud
 * callback then fills the fields through SetCurrent, SetInput and AddPartnerInputField, while a
 * pause flag keeps that fill from counting as a user edit. User edits raise OnAnyInputChange. Save
 * sends a snapshot from GetCurrent, and on success the map feature is rebuilt and redrawn through
 * ContentManager. Init must run first, because it creates the partner list, collects the child
 * controls and fetches the manager.
 */
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Shared.Models.NPD.Applications;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models;
using Dorvorio.Startup;
using Michsky.UI.ModernUIPack;
using System;
using System.Globalization;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Application = Dorvorio.Pres.MapObjects.Application;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ApplicationAreas
{
    public class ApplicationAreaDataModal : ModalBase
	{
		#region Folder

        [SerializeField]
        private Button _saveButton;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField, Space]
        private CanvasGroup _inputCanvasGroup;
        [SerializeField, Space]
        private Button _addPartnerButton;
        [SerializeField]
        private RectTransform _partnerInputFieldParent;
        [SerializeField, Space]
        private FadeableElement _inputFader;
        [SerializeField]
        private UIManagerProgressBarLoop _loadingBar;
        [SerializeField]
        private TMP_Text _messageText;

        [Header("Base"), Space(10)]
        [SerializeField]
        private TMP_InputField _applicationNameInput;

        [Header("Specs")]
        [SerializeField]
        private TMP_InputField _applicationYear;
        [SerializeField]
        private TMP_InputField _operatorName;
        [SerializeField]
        private TMP_InputField _applicationNo;
        [SerializeField]
        private Toggle _stratigraphic;
        [SerializeField]
        private TMP_InputField _commentsInput;

        #endregion

        #region DataProps

        public override string ModalHeader => "Application Area Data";

        public override Vector2 ModalSize => new Vector2(474, 460);


        public string ApplicationName
            => _applicationNameInput.text;

        /// <summary>
        /// -1 when the year field is empty or not a whole number, as decided by ParseInput.
        /// </summary>
        public int ApplicationYear
            => ParseInput(_applicationYear);

        public string ApplicationOperatorName
            => _operatorName.text;

        /// <summary>
        /// Turns the toggle into the strings "YES" or "NO"; SetInput maps only an exact "YES" back
        /// to checked.
        /// </summary>
        public string Stratigraphic
		{
			get
			{
                if (!_stratigraphic.isOn)
                    return "NO";
                return "YES";
            }
		}

        public int ApplicationNumber
            => ParseInput(_applicationNo);

        public string Comment
            => _commentsInput.text;

        /// <summary>
        /// A new list built from the partner rows' texts, in the order the rows were added. Empty
        /// when no rows exist.
        /// </summary>
        public System.Collections.Generic.List<string> PartnerNames
        {
            get
            {
                if (_partnerInputFields != null && _partnerInputFields.Count > 0)
                    return _partnerInputFields.Select(x => x.InputField.text).ToList();
                return new System.Collections.Generic.List<string>();
            }
        }
        #endregion

        [SerializeField, Header("Stylables")]
        private ScrollRect _scrollRect;
        /// <summary>
        /// Collected once in Init from the children present at that time, inactive ones included.
        /// Partner rows created later are not in these arrays, which is why they get their own
        /// change listener and theming.
        /// </summary>
        private Text[] _text;
        private TMP_Text[] _textTmp;
        private TMP_InputField[] _inputFields;
        private Dropdown[] _dropdowns;

        /// <summary>
        /// Partner rows in creation order. The list is created in Init, so SetTheme and
        /// ClearAllInput need Init to have run.
        /// </summary>
        private System.Collections.Generic.List<DeleteElement> _partnerInputFields;


        /// <summary>
        /// Raised for each change to any collected field, dropdown or partner row, unless the pause
        /// flag is set.
        /// </summary>
        public Action OnAnyInputChange;

        /// <summary>
        /// Id of the loaded area, and Guid.Empty after ClearAllInput. It keys the save request and
        /// the layer and data source lookups.
        /// </summary>
        private Guid _currentApplicationAreaId;
        private GeoJSON.Net.Geometry.MultiPolygon _currentApplicationAreaGeo;
        private Application _currentApplication; // just to refresh the feature in the map on save
        private BrowserBridge _bridge;
        private IApplicationManager _applicationMan;

        public override void Init()
        {
            _bridge = FindObjectOfType<BrowserBridge>();
            _text = transform.GetComponentsInChildren<Text>(true);
            _textTmp = transform.GetComponentsInChildren<TMP_Text>(true);
            _inputFields = transform.GetComponentsInChildren<TMP_InputField>(true);
            _dropdowns = transform.GetComponentsInChildren<Dropdown>(true);

            // Every collected field and dropdown reports changes through InvokeInputChange, so the
            // pause flag can mute them during programmatic fills.
            foreach (var input in _inputFields)
                input.onValueChanged.AddListener(_ => { InvokeInputChange(); });

            foreach (var dropdown in _dropdowns)
                dropdown.onValueChanged.AddListener(_ => { InvokeInputChange(); });

            _saveButton.onClick.AddListener(Save);
            _cancelButton.onClick.AddListener(Close);

            _partnerInputFields = new System.Collections.Generic.List<DeleteElement>();
            _addPartnerButton.onClick.AddListener(() => { AddPartnerInputField(""); });

            // The manager is fetched once here and is used by Save, OnSaveComplete and
            // OpenAndSetCurrent.
            _applicationMan = DataManagerFactory.GetApplicationManager();

            // modal specific
            _inputFader.RaycastSettings = FadeableElement.RaycastSetting.MatchVisibility;
            _inputFader.HiddenAlpha = 0.5f;
        }

        public override void SetTheme(IUiStyle style)
        {
            _scrollRect.StyleScrollRect(style);
            _saveButton.StyleSelectable(style, DropdownStyle.Regular);
            _cancelButton.StyleSelectable(style, DropdownStyle.Regular);
            _addPartnerButton.StyleSelectable(style, DropdownStyle.Regular);

            foreach (var text in _text)
                text.StyleTextKeepSize();

            foreach (var text in _textTmp)
                text.StyleTextKeepSize();

            foreach (var input in _inputFields)
                input.StyleInputField(style);

            foreach (var drop in _dropdowns)
                drop.StyleDropdown(style, DropdownStyle.Regular);

            foreach (var inputField in _partnerInputFields) 
                inputField.SetTheme(style);

            _messageText.StyleText(TextType.Regular);
            _loadingBar.StyleProgressBarSubtile(style);
        }

		/// <summary>
		/// Reads an integer with the invariant culture, allowing a sign and surrounding whitespace.
		/// " 42 " gives 42, while "", "12a" or a number beyond the int range give defaultValue,
		/// which is -1 unless another value is passed.
		/// </summary>
		private int ParseInput(TMP_InputField input, int defaultValue = -1)
		{
            var result = defaultValue;
            // TryParse always overwrites result, and on failure it sets it to 0, so the default is
            // restored when parsing fails.
            if (!int.TryParse(input.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                result = defaultValue;

            return result;
        }

        private void ClearAllInput()
        {
            _currentApplicationAreaId = Guid.Empty;

            foreach (var inputField in _inputFields)
                inputField.text = "";
            foreach (var dropDown in _dropdowns)
                dropDown.value = 0;

            // Rows are found through the hierarchy, and _partnerInputFields is cleared here,
            // so destroyed rows do not stay in that list.
            foreach (var partnerInput in _partnerInputFieldParent.GetComponentsInChildren<DeleteElement>(true))
                Destroy(partnerInput.gameObject);
            _partnerInputFields.Clear();
        }

        /// <summary>
        /// A snapshot of the form as a new ApplicationArea, built anew on each call. It reuses the
        /// id and geometry kept by SetCurrent, because the form has no fields for them.
        /// </summary>
        public IApplicationArea GetCurrent()
        {
            return new Dorvorio.Shared.Models.NPD.Applications.ApplicationArea(
                            ApplicationName,
                            _currentApplicationAreaId,
                            _currentApplicationAreaGeo
                            )
            {
                ApplicationYear = ApplicationYear,
                OperatorApplicantName = ApplicationOperatorName,
                ApplicationNo = ApplicationNumber,
                Stratigraphic = Stratigraphic,
                Comments = Comment,
                PartnerApplicantNames = PartnerNames.ToArray()
            };
        }

        private void Save()
        {
            // The id and a snapshot are passed together, and the result arrives in OnSaveComplete.
            _applicationMan.UpdateApplication(_currentApplicationAreaId, GetCurrent(), OnSaveComplete);
		}

        /// <summary>
        /// Does nothing on failure. On success, the feature is rebuilt from a fresh snapshot rather
        /// than taken from f. The map object is then told its data changed, and the feature is
        /// redrawn in the sublayer and data source looked up by the current id.
        /// </summary>
        private void OnSaveComplete(GeoJSON.Net.Feature.Feature f, bool success)
        {
            if (success)
            {
				var newFeatureToDrawAsList = new System.Collections.Generic.List<GeoJSON.Net.Feature.Feature>() { _applicationMan.GetDrawingData(GetCurrent()) };
				var dataSource = GetDataSource();
                var layer = GetLayer();


				_currentApplication?.NotifyDataChange();

				Singleton<ContentManager>.Instance.RefreshAndDrawFeatures(newFeatureToDrawAsList, dataSource, layer);
            }
        }

        /// <summary>
        /// Both lookups use the current id, so they must run before ClearAllInput resets it to
        /// Guid.Empty.
        /// </summary>
        private IEditableSublayer GetLayer()
        {
            return Singleton<ContentManager>.Instance.ContentFactory.GetSubLayerForContentId(_currentApplicationAreaId);
        }

        private IEditableDataSource GetDataSource()
        {
            return Singleton<ContentManager>.Instance.ContentFactory.GetDataSourceForContentId(_currentApplicationAreaId);
		}

        /// <summary>
        /// The request starts first, and the edit flags, loading message and Open call follow it.
        /// SetCurrent ignores data while the modal is closed, so a result is applied only if the
        /// modal is open when the callback runs.
        /// </summary>
        public void OpenAndSetCurrent(MapObject applicationArea, bool allowEdit)
        {
            _currentApplication = applicationArea as Application;
            SetHeader(applicationArea.Name);

            _applicationMan.GetApplicationAreaRawFromCloud(applicationArea.ContentId, (applicationRaw, success) =>
            {
                // The loading state ends either way, but the inputs become visible only on
                // success. A result with a different ContentId is logged and not shown.
                SetIsLoading(false);
                _inputFader.SetVisible(success);

                var isIdMatch = applicationArea.ContentId.Equals(applicationRaw.ContentId);

                if (success)
                {
                    if (isIdMatch)
                        SetCurrent(applicationRaw);
                    else
                        Debug.LogError($"Id for loaded IApplicationArea doesn't match. Requested Id: {applicationArea.ContentId}, IApplicationArea.ContentId: {applicationRaw.ContentId}");

                    SetNotesText(string.Empty);
                }
                else
                {
                    SetNotesText($"Failed loading application data for: {_currentApplication.Name}");
                }
            });

            // Without edit rights, the save and cancel buttons are hidden and the inputs neither
            // react to clicks nor block them.
            _saveButton.gameObject.SetActive(allowEdit);
            _cancelButton.gameObject.SetActive(allowEdit);
            _inputCanvasGroup.interactable = allowEdit;
            _inputCanvasGroup.blocksRaycasts = allowEdit;

            SetNotesText($"Loading application area: {applicationArea.Name}");
            SetIsLoading(true);

            MainCanvas.ModalsContainer.Open<ApplicationAreaDataModal>();
        }

        public void SetCurrent(IApplicationArea applicationArea)
        {
            if (!IsOpen) return;

            // Filling the fields below fires their change listeners; the pause flag stops that
            // programmatic fill from being reported as a user edit. The flag is cleared once the
            // fill has completed.
            _pauseChange = true;

            // Clearing first removes old partner rows, so a second load does not append to the
            // previous area's partners.
            ClearAllInput();

            _currentApplicationAreaId = applicationArea.ContentId;
            _currentApplicationAreaGeo = applicationArea.GetMultiPolygon();

            SetInput(applicationArea);
            _pauseChange = false;
        }

        private void SetInput(IApplicationArea applicationArea)
        {
            _applicationNameInput.text  = applicationArea.Name;
            _applicationYear.text       = applicationArea.ApplicationYear.ToString();
            _operatorName.text          = applicationArea.OperatorApplicantName;
            _applicationNo.text         = applicationArea.ApplicationNo.ToString();
            // Only the exact, case-sensitive "YES" checks the toggle.
            _stratigraphic.isOn         = applicationArea.Stratigraphic.Equals("YES");
            _commentsInput.text         = applicationArea.Comments;

            // A null or empty partner array leaves the partner section empty, since ClearAllInput
            // has already removed the old rows.
            if (applicationArea.PartnerApplicantNames is null) return;
            if (applicationArea.PartnerApplicantNames.Length <= 0) return;
            
            foreach (var name in applicationArea.PartnerApplicantNames)
                AddPartnerInputField(name);
        }

        /// <summary>
        /// The change listener is attached before the text is set, so filling a row also goes
        /// through InvokeInputChange. That change is muted only while the pause flag is on.
        /// </summary>
        private void AddPartnerInputField(string inputText)
        {
            var newInputField = Instantiate(UiManager.Instance.PrefabContainer.UiContainer.DeleteInputField, _partnerInputFieldParent);
            newInputField.SetTheme(ApplicationSettings.Theme.UiStyle);
            _partnerInputFields.Add(newInputField);
            newInputField.InputField.onValueChanged.AddListener(_ => { InvokeInputChange(); });

            newInputField.InputField.text = inputText;
            // The delete handler passes the row's text at click time, not the row itself.
            newInputField.Button.onClick.AddListener(() => { RemoveInputField(newInputField.InputField.text); });

            // Moves the add button's container to the end of its siblings, so that when it shares
            // a parent with the rows it stays below the new row.
            _addPartnerButton.transform.parent.SetAsLastSibling();
            RefreshLayouts();
        }

        /// <summary>
        /// Finds the row by its text. With duplicate names, the first row holding that text is
        /// removed, which need not be the row that was clicked.
        /// </summary>
        private void RemoveInputField(string nameToRemove)
        {
            var inputToRemove = _partnerInputFields.FirstOrDefault(x => x.InputField.text.Equals(nameToRemove));

            _partnerInputFields.Remove(inputToRemove);
            foreach (var name in PartnerNames)
            {
                if (name.Equals(nameToRemove))
                    PartnerNames.Remove(name);
            }

            Destroy(inputToRemove?.gameObject);
            RefreshLayouts();
        }

        private void RefreshLayouts()
        {
            // The partner container is rebuilt before the scroll content, so the content size
            // already includes the added or removed row.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_partnerInputFieldParent);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
        }

        private bool _pauseChange;
        /// <summary>
        /// Entry point for the listeners. It passes false, so the pause flag is respected.
        /// </summary>
        private void InvokeInputChange()
        {
            InvokeInputChange(false);
		}

        /// <summary>
        /// With resetPause true, the flag is cleared and the change is reported even during a fill.
        /// </summary>
        private void InvokeInputChange(bool resetPause)
        {
            if (resetPause) _pauseChange = false;

            if (_pauseChange) return;
            OnAnyInputChange?.Invoke();
        }

        #region Messaging

        /// <summary>
        /// Clears all input both when loading starts and when it ends. ClearAllInput runs outside
        /// the pause flag, so fields that held text report a change here. When loading ends, the
        /// visibility of the inputs is left to the caller.
        /// </summary>
        private void SetIsLoading(bool isLoading)
        {
            ClearAllInput();
            _loadingBar.gameObject.SetActive(isLoading);

            if (isLoading)
                _inputFader.SetVisible(false);
        }

		#endregion

		/// <summary>
		/// A null, empty or whitespace message hides the label. OpenAndSetCurrent passes
		/// string.Empty after a successful load.
		/// </summary>
		private void SetNotesText(string message)
        {
            // messages about loading data
            var willShowMessage = !message.IsNullOrWhitespace();
            _messageText.gameObject.SetActive(willShowMessage);
            _messageText.text = message;
        }
    }
}
