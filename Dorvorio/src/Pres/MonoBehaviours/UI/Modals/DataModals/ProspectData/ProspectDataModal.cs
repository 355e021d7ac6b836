/*
 * Shows one prospect's NPD data in a modal and lets the user edit it, save it back, import it from
 * Excel files or export it into an Excel template. Init wires buttons and input events and starts
 * three nested web requests that fetch the disclaimer, contact mail, website and the template's
 * download URL; the export button is made interactable once the first request returns data.
 * OpenAndSetCurrent requests the raw prospect, and its callback fills the inputs through
 * SetCurrent and SetInput, which keeps that prospect in _inputProspect. GetCurrent merges
 * _inputProspect with the case 1 edits; Save sends the result to the prospect manager, and
 * OnSaveComplete redraws it on the map. Input changes are reported one frame later, and they
 * enable the save button unless _pauseChange holds them back.
 */
using System;
using System.Collections.Generic;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.IO.NPD.Prospects;
using Dorvorio.Models.API.Content;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.NPD.Prospect;
using Michsky.UI.ModernUIPack;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.Utilities;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData
{
    public class ProspectDataModal : ModalBase
    {
        /// <summary>
        /// Chooses the Excel writer that getProspectExcelIo builds for export; import always goes
        /// through ProspectExcelIoFlexReader, whatever this is set to.
        /// </summary>
        public enum ExportFramework
        {
            OpenXML = 0,
            ClosedXML = 1
        }

        [SerializeField] SelectableTabber _topSectionTabber; 
        [Space]
        [SerializeField] LabeledElement _nameInput;
        [Space]
        [SerializeField] Button _case1TabButton;
        [SerializeField] Button _case2TabButton;
        [SerializeField] Button _case3TabButton;
        [SerializeField] Image _tabsBorder;
        [Space]
        [SerializeField] ProspectCaseInput _case1Input;
        [SerializeField] ProspectCaseInput _case2Input;
        [SerializeField] ProspectCaseInput _case3Input;
        [Space]
        [SerializeField] Button _saveButton;
        [SerializeField] UIManagerProgressBarLoop _savingLoadingBar;
        [SerializeField] Button _cancelButton;
        [SerializeField] Button _importButton;
        [SerializeField] Button _exportButton;
        [Space]
        [SerializeField] CanvasGroup _inputCanvasGroup;
        [Space, SerializeField] Sprite _tabSprite;
        [Space]

        [SerializeField] FadeableElement _inputFader;
        [SerializeField] UIManagerProgressBarLoop _loadingBar;
        [SerializeField] TMP_Text _messageText;

        public Action OnAnyInputChange;
        public Action OnProspectDataLoaded;
        public Action OnProspectDataSaved;
        
        [Header("Stylables")]
        [SerializeField] private ScrollRect _scrollRect;

        /// <summary>
        /// Guid.Empty while nothing is loaded. ClearAllInput resets it and SetCurrent sets it, and
        /// it is the key for saving and for the data source and sublayer lookups.
        /// </summary>
        Guid _currentProspectId = Guid.Empty;
        /// <summary>
        /// Taken from the loaded prospect in SetCurrent and passed unchanged into every model
        /// GetCurrent builds; importing a file does not replace it.
        /// </summary>
        Polygon _currentProspectGeo;
        
        Prospect _currentProspect;
        /// <summary>
        /// The last prospect given to SetInput, whether loaded or imported. GetCurrent reads every
        /// non-case field from it, so it must be set before Save or Export can build a model.
        /// </summary>
        INpdProspect _inputProspect;

        private string _contactMail;
        private string _websiteUrl;
        private string _excelTemplateUrl;
        private string _disclaimerText;

        /// <summary>
        /// Public and ClosedXML by default, so it can be switched without touching the export path.
        /// </summary>
        public ExportFramework ExportType = ExportFramework.ClosedXML;
        /// <summary>
        /// Builds a new writer on each call; a value outside the two enum members throws.
        /// </summary>
        private IProspectExcelIo getProspectExcelIo()
        {
            switch (ExportType)
            {
                case ExportFramework.OpenXML:
                    return new ProspectExcelIoOpenXml();
                case ExportFramework.ClosedXML:
                    return new ProspectExcelIoClosedXml();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        BrowserBridge _bridge;
        IProspectManager _prospectMan;

        /// <summary>
        /// Counters for a multi-file import. ImportExcelFile zeroes both, the bridge reports the
        /// total through SetNumberOfFiles, and each ParseAndSetExcel adds one to the loaded count.
        /// With 2 files, Reset runs after the second file, when both counters equal 2.
        /// </summary>
        int _numberOfFilesToLoad = 0;
        int _numberOfFilesLoaded = 0;

        #region accessors

        /// <summary>
        /// An empty header until a prospect has been set.
        /// </summary>
        public override string ModalHeader => _currentProspect?.Name.Value ?? "";
        public override string ModalSubHeader => "Prospect Data (NPD template)";
        public override Vector2 ModalSize => new Vector2(720, 520);

        /// <summary>
        /// Builds a new array on each access. Index 0 to 2 matches the tab indices passed to
        /// SetCaseTabActive.
        /// </summary>
        private ProspectCaseInput[] CaseInputs =>
            new[] {_case1Input, _case2Input, _case3Input };
        private Button[] CaseInputsTabButtons =>
            new[] {_case1TabButton, _case2TabButton, _case3TabButton};

        string ProspectName => _nameInput.InputFieldTmp.text;

        Case Case1 => _case1Input.GetCurrent();
        Case Case2 => _case2Input.GetCurrent();
        Case Case3 => _case3Input.GetCurrent();

        #endregion

        public override void Init()
        {
            _bridge = FindObjectOfType<BrowserBridge>();

            _importButton.onClick.AddListener(ImportExcelFile);
            _exportButton.onClick.AddListener(ExportExcelFile);

            // The typed text is ignored; only the fact that it changed is reported.
            _nameInput.InputFieldTmp.onValueChanged.AddListener(_ => InvokeInputChange());

            // A normalized position of 0 puts the scroll view at its bottom.
            _scrollRect!.verticalNormalizedPosition = 0;

            _topSectionTabber.InitTabbingInspectorAssigned();

            foreach (var input in CaseInputs)
            {
                input.Init();
                // Every case edit goes through the same deferred change path as the name field.
                input.OnEdited += InvokeInputChange;
            }

            _case1TabButton.onClick.AddListener(() => SetCaseTabActive(0));
            _case2TabButton.onClick.AddListener(() => SetCaseTabActive(1));
            _case3TabButton.onClick.AddListener(() => SetCaseTabActive(2));
            
            _saveButton.onClick.AddListener(Save);
            _cancelButton?.onClick.AddListener(Close);
            
            _prospectMan = DataManagerFactory.GetProspectManager();

            _inputFader.RaycastSettings = FadeableElement.RaycastSetting.MatchVisibility;
            _inputFader.HiddenAlpha = 0.5f;
            
            // Runs on both opening and closing. It shows the case 1 tab and disables saving, so
            // the save button only becomes active after a reported change.
            IsOpen.OnChanged += isOpen =>
            {
                SetCaseTabActive(0);
                _saveButton.interactable = false;
            };
            
            OnAnyInputChange += () => _saveButton.interactable = true;


            // Only a successful first response with at least one item leads to the second request.
            // That one lists content of the same type, and its first item's first file is then
            // asked for a download URL. The URL is stored in _excelTemplateUrl, which
            // ExportExcelFile needs before it does anything.
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType("NpdProspectProperties", ((req, res) =>
            {
                if(res != null && res.IsSuccess)
                {
                    // The response is parsed twice: the wrapper's result field is turned back into
                    // text and then read as an array of items.
                    object[] apiResponse = JsonConvert.DeserializeObject<object[]>(
                        JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText!).result.ToString());
                    if(apiResponse == null || apiResponse.Length == 0)
                    {
                        Debug.LogError($"Failed loading NpdProspectProperties. Data-model is empty");
                        return;
                    }

                    SetCanExport(true);
                    // Only the first item is used. The dictionary indexer throws
                    // KeyNotFoundException if any of the three keys is absent.
                    var dataModel = JsonConvert.DeserializeObject<Dictionary<string, object>>(apiResponse[0].ToString());
                    _disclaimerText = dataModel["ModalDisclaimer"].ToString();
                    _contactMail = dataModel["ContactEmail"].ToString();
                    _websiteUrl = dataModel["WebsiteUrl"].ToString();

                    SessionManager.Instance.WebClient.GetAllContentOfType("NpdProspectProperties", (req2, res2) =>
                    {
                        if(res2 != null && res2.IsSuccess)
                        {
                            GetMultipleContentModel model = JsonConvert.DeserializeObject<GetMultipleContentModel>(res2.DataAsText!);
                            if(model != null)
                            {
                                // Only the first content item and its first file are used.
                                Guid contentId = Guid.Parse(model.result[0].id);
                            string fileName = model.result[0].files[0].fileName;
                            SessionManager.Instance.WebClient.GetDownloadUrl(contentId, fileName, 10, (req3, res3) =>
                             {
                                if (res3 != null && res3.IsSuccess)
                                {
                                    _excelTemplateUrl = JsonConvert.DeserializeObject<GetDownloadUrlModel>(res3.DataAsText!).result;
                                }
                                else
                                {
                                    Debug.LogError(res3.FormatMessage());
                                }                    
                             });
                            }
                        }
                    });

                }
                else
                {
                    Debug.LogError("Failed loading NpdProspectProperties: " + res.FormatMessage());
                }
            }));
        }

        public override void SetTheme(IUiStyle style)
        {
            _nameInput.SetTheme(style);

            _scrollRect.StyleScrollRect(style);
            _scrollRect.scrollSensitivity = 10f;

            _saveButton.StyleSelectable(style);
            _savingLoadingBar.StyleProgressBarSubtile(style);
            
            _cancelButton?.StyleSelectable(style);
            _importButton.StyleSelectable(style);
            _exportButton.StyleSelectable(style);

            _tabsBorder.color = style.Button;

            foreach (var caseInput in CaseInputs)
            {
                caseInput.SetTheme(style);
            }
            
            foreach (var tabButton in CaseInputsTabButtons)
            {
                tabButton.StyleSelectable(style);
                // All tabs share one sprite. Each tab's first child is the marker that
                // SetCaseTabActive toggles, and it is tinted at half alpha.
                tabButton.GetComponent<Image>().sprite = _tabSprite;
              

                tabButton.transform.GetChild(0).GetComponent<Image>().color =
                    style.UiActivePrimary.Alpha(0.5f);
            }
            _messageText.StyleText(TextType.Regular);
            _loadingBar.StyleProgressBarSubtile(style);
        }

        /// <summary>
        /// Shows only the case input at caseIndex and turns on only the matching tab marker; an
        /// index outside 0 to 2 hides them all. For example, 1 shows case 2 and hides cases 1 and
        /// 3.
        /// </summary>
        void SetCaseTabActive(int caseIndex)
        {
            for (var i = 0; i < CaseInputs.Length; i++)
            {
                var caseInput = CaseInputs[i];
                bool isActive = i == caseIndex;
                caseInput.gameObject.SetActive(isActive);
                CaseInputsTabButtons[i].RectTr().GetChild(0).gameObject.SetActive(isActive);
            }
        }
        /// <summary>
        /// Clears the id and the case inputs but leaves the name field and _inputProspect as they
        /// are.
        /// </summary>
        void ClearAllInput()
        {
            _currentProspectId = Guid.Empty;
            foreach(var input in CaseInputs)
            {
                input.ClearAllInput();
            }
        }

        /// <summary>
        /// Builds the model only from case 1; cases 2 and 3 do not feed into save or export. What
        /// the case input does not show is kept from the prospect last set into the inputs.
        /// </summary>
        public INpdProspect GetCurrent()
        {
            var sharedCase = Case1;

            var model = new NpdProspect(ProspectName, _currentProspectId, _inputProspect.ProspectType, sharedCase.HcCase,
                _inputProspect.Play, _currentProspectGeo)
            {
                Block = _inputProspect.Block,
                ReportedByCompany = _inputProspect.ReportedByCompany,
                ReferenceDocument = _inputProspect.ReferenceDocument,
                AssessmentYear = _inputProspect.AssessmentYear,
                CaseNumber = sharedCase.CaseNumber,
                StructuralElement = _inputProspect.StructuralElement,
                TypeOfTrap = _inputProspect.TypeOfTrap,
                WaterDepthMeterMsl = _inputProspect.WaterDepthMeterMsl,
                SeismicDatabase = _inputProspect.SeismicDatabase,

                InPlaceResources = sharedCase.InPlaceResources,
                RecoverableResources = sharedCase.RecoverableResources,
                Reservoir = _inputProspect.Reservoir,
                Probability = _inputProspect.Probability,
                Parameters = sharedCase.Parameters,
                TemperatureTopRes = sharedCase.TemperatureTopRes,
                PressureTopRes = sharedCase.PressureTopRes,
                CutoffCriteria1 = sharedCase.CutoffCriteria1,
                CutoffCriteria2 = sharedCase.CutoffCriteria2,
                CutoffCriteria3 = sharedCase.CutoffCriteria3
            };

            model.AppendComment(sharedCase.Comments);
            model.Source = _inputProspect.Source;
            model.Evaluation = _inputProspect.Evaluation;
            model.Result = _inputProspect.Result;
            model.MainRisk = _inputProspect.MainRisk;
            model.BelongsToLicence = _inputProspect.BelongsToLicence;

            return model;
        }

        /// <summary>
        /// A failure while building the model or starting the update goes to OnSaveComplete(null,
        /// false), so the loading bar and save button are restored the same way as after a failed
        /// update.
        /// </summary>
        void Save()
        {
            _savingLoadingBar.gameObject.SetActive(true);
            _saveButton.interactable = false;
            
            try
            {
                _prospectMan.UpdateProspect(_currentProspectId, GetCurrent(), OnSaveComplete);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed creating NpdProspect. {e}");
                OnSaveComplete(null, false);
            }
        }

        /// <summary>
        /// On success the drawing data is rebuilt from the inputs with GetCurrent and redrawn in
        /// the data source and sublayer registered for _currentProspectId. On failure the save
        /// button is enabled again so the user can retry.
        /// </summary>
        void OnSaveComplete(Feature f, bool success)
        {
            _savingLoadingBar.gameObject.SetActive(false);
            
            if (success)
            {

                List<Feature> featureCollection = new List<Feature> { _prospectMan.GetDrawingData(GetCurrent()) };
                var editableDataSource = GetDataSource();
                var editableLayer = GetLayer();

                _currentProspect?.NotifyDataChange();
                ContentManager.Instance.RefreshAndDrawFeatures(featureCollection, editableDataSource, editableLayer);

                _saveButton.interactable = false;
                // Shows local time in the short time format.
                SetNotesText("Saved at: " + DateTime.Now.ToShortTimeString());
                OnProspectDataSaved?.Invoke();
            }
            else
            {
                _saveButton.interactable = true;
                SetNotesText("Failed saving. \nPlease contact support");
            }
        }


        IEditableSublayer GetLayer() => ContentManager.Instance.ContentFactory.GetSubLayerForContentId(_currentProspectId);
        IEditableDataSource GetDataSource() => ContentManager.Instance.ContentFactory.GetDataSourceForContentId(_currentProspectId);

        #region IO

        /// <summary>
        /// Starts both import routes. The bridge events serve files delivered as bytes with a file
        /// count, and ParseAndSetProspectData is the callback for a file picked by path.
        /// </summary>
        void ImportExcelFile()
        {
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;
          
            _bridge.OnGotNumberOfFiles += SetNumberOfFiles;
            _bridge.OnFileImported += ParseAndSetExcel;
            PlatformSpecificCodeSwitcher.ImportExcelFile(ParseAndSetProspectData);
        }

        /// <summary>
        /// Does nothing if the template URL was never loaded or the template download fails.
        /// Otherwise it asks for a save path named "dorvorio_&lt;name&gt;_export" and writes the
        /// current model into an in-memory copy of the downloaded template.
        /// </summary>
        void ExportExcelFile()
        {
            if(!string.IsNullOrEmpty(_excelTemplateUrl))
            {

                SessionManager.Instance.WebClient.GetContentFromUrl(_excelTemplateUrl, (req, res) =>
                {
                    if(res.IsSuccess)
                    {
                        PlatformSpecificCodeSwitcher.ExportExcelFile("dorvorio_" + ProspectName + "_export",
                        (cancelled, path) =>
                        {
                            if (cancelled) return;
                            System.IO.Stream stream = new System.IO.MemoryStream(res.Data);
                            getProspectExcelIo().ExportAsExcelFileStream(path, stream, new[] { GetCurrent() });
                        });
                    }
                });
            }
        }
        /// <summary>
        /// Setting the expected count to 1 makes the single parse reach Reset.
        /// </summary>
        public void DeeplinkParseAndSetProspectData(bool canceled, string filePath)
        {
            _numberOfFilesToLoad = 1;
            ParseAndSetProspectData(canceled, filePath);
        }
        /// <summary>
        /// A cancelled pick returns without touching the counters. Only an IOException, such as a
        /// file held open elsewhere, is turned into a warning; other exceptions pass to the caller.
        /// </summary>
        void ParseAndSetProspectData(bool canceled, string filePath)
        {
            if (canceled) return;

            try
            {
                var bytes = System.IO.File.ReadAllBytes(filePath);
                string fileName = System.IO.Path.GetFileName(filePath);

                ParseAndSetExcel(bytes, fileName);
            }
            catch(System.IO.IOException)
            {
                string message = "Error importing the file, make sure the file isn't open ";

                var warning = UiManager.Instance.Modals.GetModal<WarningModal>();
                warning.SetWarning(message, null);
            }
        }

        void SetNumberOfFiles(int number)
        {
            _numberOfFilesToLoad = number;
        }

        /// <summary>
        /// Each call counts toward the loaded total, even when parsing fails. A successful import
        /// replaces the inputs through SetInput but keeps _currentProspectId and the polygon, so
        /// saving writes to the prospect already open.
        /// </summary>
        void ParseAndSetExcel(byte[] file, string fileName)
        {
            _numberOfFilesLoaded += 1;
            var prospectIo = new ProspectExcelIoFlexReader();

            var prospect = prospectIo.ImportProspect(file);
            if (prospect != null)
            {
                SetInput(prospect);
            }
            else
            {
                var warning = UiManager.Instance.Modals.GetModal<WarningModal>();
                warning.SetWarning("File import failed.", null);
            }

            if (_numberOfFilesLoaded == _numberOfFilesToLoad)
            {
                Reset();
            }
        }

        /// <summary>
        /// Unsubscribing here keeps later bridge events from reaching this modal until the next
        /// ImportExcelFile.
        /// </summary>
        void Reset()
        {
            _numberOfFilesToLoad = 0;
            _numberOfFilesLoaded = 0;
            
            _bridge.OnFileImported -= ParseAndSetExcel;
            _bridge.OnGotNumberOfFiles -= SetNumberOfFiles;
        }
        #endregion

        /// <summary>
        /// Sets the editing state and shows the loading message before opening the modal, while the
        /// cloud request fills the inputs when it answers. allowEditing false hides save, import
        /// and cancel and blocks input through the canvas group.
        /// </summary>
        public void OpenAndSetCurrent(MapObject prospect, bool allowEditing)
        {
            _currentProspect = prospect as Prospect;
            SetHeader(prospect.Name);

            _prospectMan.GetNpdProspectRawFromCloud(prospect.ContentId, (prospectRaw, success) =>
            {
                SetIsLoading(false);
                _inputFader.SetVisible(success);
                // The loaded data must carry the requested ContentId. SetCurrent then also checks
                // it against whichever prospect is current when the reply arrives.
                var matchesRequested = prospectRaw != null && prospect.ContentId.Equals(prospectRaw.ContentId);
                if (success)
                {
                    if (matchesRequested)
                    {
                        SetCurrent(prospectRaw);
                        OnProspectDataLoaded?.Invoke();
                    }
                    else
                    {
                        Debug.LogError(
                            $"Id for loaded INpdProspect doesn't match. Requested Id: {prospect.ContentId}, INpdProspect.ContentId: {prospectRaw.ContentId}");
                    }

                    SetNotesText(string.Empty);
                }
                else
                {
                    SetNotesText($"Failed loading prospect data for: {_currentProspect.Name}");
                }
            });

            _saveButton.gameObject.SetActive(allowEditing);
            _importButton.gameObject.SetActive(allowEditing);
            _cancelButton?.gameObject.SetActive(allowEditing);
            _inputCanvasGroup.interactable = allowEditing;
            _nameInput.InputFieldTmp.interactable = allowEditing;
            _inputCanvasGroup.blocksRaycasts = allowEditing;
           
            SetNotesText($"Loading prospect: {prospect.Name}");
            SetIsLoading(true);
            MainCanvas.ModalsContainer.Open<ProspectDataModal>();
        }

        /// <summary>
        /// Set to true in SetCurrent. Deferred callbacks from InvokeInputChange(false) skip
        /// OnAnyInputChange while it is true, and a callback from InvokeInputChange(true) clears it
        /// first and then raises the event.
        /// </summary>
        private bool _pauseChange;

        void SetCurrent(INpdProspect prospect)
        {
            // Data arriving after the modal closed, or for a prospect that is no longer current,
            // is dropped.
            if (!IsOpen) return;
            if (_currentProspect.ContentId != prospect.ContentId) return;
            
            _pauseChange = true;
            ClearAllInput();

            _currentProspectId = prospect.ContentId;
            _currentProspectGeo = prospect.GetPolygon();

            SetInput(prospect);
        }

        void SetInput(INpdProspect prospect)
        {
            _inputProspect = prospect;
            _nameInput.InputFieldTmp.text = prospect.Name;
            // Only case 1 receives data, and it is editable only if OpenAndSetCurrent left the
            // input canvas group interactable.
            _case1Input.SetInput(new Case(prospect), _inputCanvasGroup.interactable);
            InvokeInputChange(true);
        }

        void InvokeInputChange() => InvokeInputChange(false);

        void InvokeInputChange(bool resetPause)
        {
            // The callback runs on the next frame, registered under a fixed id.
            InputHandler.Instance.CallNextFrameId("ProspectDataModal_edited", () =>
            {
                if (resetPause) _pauseChange = false;
                if(!_pauseChange) OnAnyInputChange?.Invoke();
            });
        }

        /// <summary>
        /// Clears the case inputs both when loading starts and when it ends. The fader is hidden
        /// only at the start; after loading, the caller decides whether it is visible.
        /// </summary>
        void SetIsLoading(bool isLoading)
        {
            ClearAllInput();
            _loadingBar.gameObject.SetActive(isLoading);
            
            if (isLoading)
            {
                _inputFader.SetVisible(false);
            }
        }

        void SetNotesText(string message)
        {
            // Null or whitespace-only text hides the message object.
            bool hasMessage = !message.IsNullOrWhitespace();
            _messageText.gameObject.SetActive(hasMessage);
            _messageText.text =  message;
        }

        void SetCanExport(bool canExport)
        {
            _exportButton.interactable = canExport;
        }
    }
}
