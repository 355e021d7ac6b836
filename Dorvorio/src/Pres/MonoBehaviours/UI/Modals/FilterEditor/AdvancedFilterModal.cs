/*
 * Lets the user build, edit or view one advanced filter for a single data type, using filter
 * attributes taken from FilterManager, either cached or fetched from the cloud. The distinct data
 * types in those attributes fill a dropdown. Choosing a type clears the modal, builds a
 * FilterSpecs model and an AttributeListService for that type's attributes. Every change to the
 * filter rows reported by FilterRowServices is sent to the web client's GenericFilter call, and
 * the reply sets the validation text and whether the Create or Update button can be clicked. Init
 * must run first, because Clear, which many paths call, uses the FilterRowServices it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using Dorvorio.Models.API.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;



namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
  /// <summary>
  /// Modal for building one advanced filter for a single data type. It has two modes: create, where
  /// _editModel is null, and edit or view, where OpenAndEditFilter has set _editModel. The filter
  /// rows are re-validated against the server each time they change.
  /// </summary>
  public class AdvancedFilterModal : ModalBase
  {
    /// <summary>
    /// Maps each FilterContentType to its FilterDataType and is filled only while empty, so the
    /// first attribute seen for a content type wins; its values can repeat when several content
    /// types share a data type.
    /// </summary>
    private readonly Dictionary<string, string> _availableDatasource = new Dictionary<string, string>();
    public AdvancedFilterModalContent AdvanceFilterContent;
    public FilterRowServices FilterRowServices;

    private bool _showQuery;
    private bool _validFilter;
    private AttributeListService _attributeListService;
    /// <summary>
    /// Distinct and sorted; dropdown entry i maps to element i - 1, because entry 0 is the
    /// placeholder.
    /// </summary>
    private List<string> _availableDataType = new List<string>();
    
    /// <summary>
    /// Rebuilt by GetAttributes to hold one entry for the most recently requested type; GetSource
    /// reads it.
    /// </summary>
    private List<FilterDataSource> _availableDatasourceContent = new List<FilterDataSource>();
    /// <summary>
    /// Set by IsValidDataType during a dropdown selection, and directly by SetupDataTypeDropdown
    /// when editing.
    /// </summary>
    private Dorvorio.Shared.Models.Internal.DataManagement.DataType _selectedDataType;

    public override UnityEngine.Vector2 ModalSize { get; } = new UnityEngine.Vector2(850, 550);
    public override string ModalHeader => "Filter editor";
    public bool EditCustomModal { get; set; } = false;
    private FilterSpecs _model { get; set; } = null;
    private FilterSpecs _editModel { get; set; } = null;
    private FilterAttributes[] AllAttributes { get; set; }
    private bool HasValue => FilterManager.Instance.AdvancedFilterAttributes.HasContent();
    private bool HasError => FilterManager.Instance.FilterAttributeError.Value;

    /// <summary>
    /// FilterRowServices must exist before HandleFilterAttributes, which can call Clear right away.
    /// Each row change is passed as the current query array to ValidateFilterQuery.
    /// </summary>
    public override void Init()
    {
      FilterRowServices = new FilterRowServices(AdvanceFilterContent.FilterParameterPrefab, AdvanceFilterContent._filterContent, EditCustomModal);
      FilterRowServices.OnFilterRowParentUpdated += ValidateFilterQuery;

      InitializeUiElements();
      HandleFilterAttributes();
      InitializeTabbing();
      // Runs on each change of IsOpen, on opening as well as on closing, so every open or close
      // ends an edit session and empties the modal.
      IsOpen.OnValueChanged += () =>
      {
        _editModel = null;
        Clear();
      };
    }
    
    public override void SetTheme(IUiStyle style)
    {
      AdvanceFilterContent.SetTheme(style);
    }

    private void InitializeDropdown()
    {
      SetLoading(false);
      AdvanceFilterContent._dataTypeDropdown.gameObject.SetActive(true);
      // Union also drops repeats, so the options are the placeholder followed by the sorted list,
      // in the index order that HandleDropdownValueChanged expects.
      AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.SetOptions(new []{"-- data type --"}.Union(_availableDataType));
      AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.OnValueChanged += HandleDropdownValueChanged;
    }

    /// <summary>
    /// Sets the loading indicator and the error message to the same state, so SetLoading(false)
    /// hides both.
    /// </summary>
    private void SetLoading(bool loading)
    {
      AdvanceFilterContent.LoadingIndicator.gameObject.SetActive(loading);
      AdvanceFilterContent.ErrorMessage.gameObject.SetActive(loading);
    }

    private void InitializeUiElements()
    {
      AdvanceFilterContent._dataTypeDropdown.gameObject.SetActive(false);
      AdvanceFilterContent._contentTypeDropdown.gameObject.SetActive(false);
      EditCustomModal = false;
      // The spinner shows only when FilterManager has no cached attributes yet.
      AdvanceFilterContent.LoadingIndicator.gameObject.SetActive(!HasValue);
    }

    private void ShowErrorMessage()
    {
      AdvanceFilterContent.ErrorMessage.gameObject.SetActive(true);
      AdvanceFilterContent.LoadingIndicator.gameObject.SetActive(false);
      AdvanceFilterContent.ErrorMessage.text = "Could not load filter. Try contacting support";
    }

    /// <summary>
    /// InitializeFilterModel must run before the AttributeListService is built, because the service
    /// takes the model created there. SetContentType calls Clear first, and Clear removes the
    /// restart listeners, so the listener added here does not pile up over repeated type changes.
    /// </summary>
    private void PrepareAttributeSetting(List<FilterAttributes> attr)
    {
      HideAttributeTypeDropdownAndAddButton();
      EnableCreateFilterUi();
      SetupRestartButton();
      InitializeFilterModel();
      
      _attributeListService = new AttributeListService(this, _model);
      GenerateAttributePrefab(attr);
    }

    private void GenerateAttributePrefab(List<FilterAttributes> attr) => SetLayout(attr);
    
    private void SetLayout(IEnumerable<FilterAttributes> attr) =>
      SetLayout(attr.ToArray());
    
    /// <summary>
    /// Stores the array in AllAttributes before the service builds the attribute list from it.
    /// </summary>
    private void SetLayout(FilterAttributes[] attr)
    {
      AllAttributes = attr;
      _attributeListService.GenerateAttributeList(AllAttributes);
    }

    private void HideAttributeTypeDropdownAndAddButton()
    {
      AdvanceFilterContent._attributeTypeDropdown.gameObject.SetActive(false);
      AdvanceFilterContent._addAttributeButton.gameObject.SetActive(false);
    }

    private void SetupRestartButton()
    {
      AdvanceFilterContent._restartButton.gameObject.SetActive(true);
      AdvanceFilterContent._restartButton.onClick.AddListener(Restart);
    }

    /// <summary>
    /// The label and icon are the same in both branches; only interactable follows _validFilter.
    /// </summary>
    private void UpdateCreateButtonTextAndIcon()
    {
      if (_validFilter)
      {
        AdvanceFilterContent._createButtonLabel.text = "Create";
        AdvanceFilterContent._createButtonIcon.sprite = LocalApplicationSettings.UiIcons.SaveToCloud;
        AdvanceFilterContent._createButton.interactable = true;
      }
      else
      {
        AdvanceFilterContent._createButtonLabel.text = "Create";
        AdvanceFilterContent._createButtonIcon.sprite = LocalApplicationSettings.UiIcons.SaveToCloud;
        AdvanceFilterContent._createButton.interactable = false;
      }
    }

    private void UpdateEditButtonTextAndIcon()
    {
      if (_validFilter)
      {
        AdvanceFilterContent._EditButtonLabel.text = "Update";
        AdvanceFilterContent._EditButtonIcon.sprite = LocalApplicationSettings.UiIcons.Edit;
        AdvanceFilterContent._EditButton.interactable = true;
      }
      else
      {
        AdvanceFilterContent._EditButtonLabel.text = "Update";
        AdvanceFilterContent._EditButtonIcon.sprite = LocalApplicationSettings.UiIcons.Edit;
        AdvanceFilterContent._EditButton.interactable = false;
      }
    }

    private void EnableCreateFilterUi()
    {
      AdvanceFilterContent._filterContainer.gameObject.SetActive(true);
      AdvanceFilterContent._nameInput.gameObject.SetActive(true);
      AdvanceFilterContent._filterDescriptionInput.gameObject.SetActive(true);
      AdvanceFilterContent._createButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// View-only mode dims the filter area to alpha 0.56 and stops both input and raycasts; Clear
    /// switches it back to full interaction.
    /// </summary>
    private void RefreshFilterCanvasGroup(bool isViewOnly)
    {
      AdvanceFilterContent._filterCanvasGroup.interactable = !isViewOnly;
      AdvanceFilterContent._filterCanvasGroup.blocksRaycasts = !isViewOnly;
      AdvanceFilterContent._filterCanvasGroup.alpha = isViewOnly ? 0.56f : 1f;
    }

    /// <summary>
    /// GetDataType is the only handler, added in HandleFilterAttributes and removed at the end of
    /// GotAttributeFromCloud.
    /// </summary>
    private event Action<string[]> _dataTypeAvailable;

    /// <summary>
    /// Runs when the attribute types arrive: it fills and shows the dropdown, resets the validation
    /// state and wires the Create button. Clear does not remove Create listeners.
    /// </summary>
    private void GetDataType(string[] availableDataType)
    {
      AddAvailableDataTypes(availableDataType);
      InitializeDropdown();
      _showQuery = false;
      _validFilter = false;
      AdvanceFilterContent._filterValidationText.text = string.Empty;
      AdvanceFilterContent._createButton.onClick.AddListener(CreateAndSaveFilter);
      UpdateCreateButtonTextAndIcon();
    }

    /// <summary>
    /// Merges without repeats and then sorts; for example, with an empty list, input B, A, B gives
    /// A, B.
    /// </summary>
    private void AddAvailableDataTypes(string[] availableDataType)
    {
      foreach (var dataType in availableDataType)
        if (!_availableDataType.Contains(dataType)) _availableDataType.Add(dataType);
      _availableDataType.Sort();
    }

    /// <summary>
    /// Index 0 is the placeholder and only clears the modal; index 3 selects _availableDataType[2].
    /// </summary>
    private void HandleDropdownValueChanged(int index)
    {
      if (index == 0)
      {
        Clear();
        return;
      }

      SetContentType(_availableDataType[index - 1]);
    }

    /// <summary>
    /// Clear runs first, so an unknown type (None) or a type with no attributes leaves an empty
    /// modal with no filter rows.
    /// </summary>
    private void SetContentType(string dataType)
    {
      Clear();
      if (!IsValidDataType(dataType))
        return;
      var attributes = GetAttributes(dataType);
      if (attributes.Count == 0)
        return;
      PrepareAttributeSetting(attributes);
    }

    private bool IsValidDataType(string dataType)
    {
      // Has a side effect: _selectedDataType is overwritten even when the result is None.
      _selectedDataType = DataTypeExtensions.GetDataType(dataType);
      return _selectedDataType != Dorvorio.Shared.Models.Internal.DataManagement.DataType.None;
    }
    

    private void InitializeFilterModel()
    {
      // _editModel is only set by SetupModel. It is only reset when IsOpen changes. Clear leaves
      // it alone, so a type change during an edit session still builds the model from the saved
      // filter.
      if (_editModel == null)
      {
        EditCustomModal = false;
        _model = new FilterSpecs(Guid.NewGuid(), _selectedDataType, null);
      }
      else
      {
        EditCustomModal = true;
        // The query list is copied, so row edits do not change the list held by _editModel until
        // EditFilter saves.
        _model = new FilterSpecs(_editModel.ContentType, _editModel.ContentId, _editModel.Name,
          _editModel.Description,
          _editModel.DataType, _editModel.ContentTypes, _editModel.AuditInfo)
        {
          FilterQueries = new List<FilterQuery>(_editModel.FilterQueries)
        };

        AdvanceFilterContent._nameInput.InputFieldTmp.text = _model.Name;
        AdvanceFilterContent._nameInput.InputFieldTmp.interactable = false;
        AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text = _model.Description;
      }

      // Only one of Create and Update is shown, depending on whether an edit model was present.
      AdvanceFilterContent._createButton.gameObject.SetActive(!EditCustomModal);
      AdvanceFilterContent._EditButton.gameObject.SetActive(EditCustomModal);
    }

    /// <summary>
    /// Subscribes before checking the cache. With a cached list, HandleExistingAttributes calls
    /// GotAttributeFromCloud directly, which unsubscribes it; otherwise the cloud request calls it
    /// later.
    /// </summary>
    private void HandleFilterAttributes()
    {
      _dataTypeAvailable += GetDataType;
      FilterManager.Instance.OnAvailableFilterAttribute += GotAttributeFromCloud;
      if (!HasError && HasValue)
        HandleExistingAttributes();
      else
        HandleMissingAttributes();
    }

    private void HandleExistingAttributes()
    {
      SetLoading(false);
      GotAttributeFromCloud(FilterManager.Instance.AdvancedFilterAttributes);
      // Runs after the dropdown is filled, so it starts at the placeholder with no rows.
      Clear();
    }

    private void HandleMissingAttributes()
    {
      // The spinner and the error are chosen from FilterManager's state right after the request is
      // started.
      FilterManager.Instance.GetAdvancedFilterAttributesFromCloud();
      if (!HasValue)
        AdvanceFilterContent.LoadingIndicator.gameObject.SetActive(true);
      if (HasError)
        ShowErrorMessage();
    }

    private void InitializeTabbing()
    {
      AdvanceFilterContent.GetComponent<SelectableTabber>().InitTabbing(AdvanceFilterContent._nameInput.InputFieldTmp,
        AdvanceFilterContent._filterDescriptionInput.InputFieldTmp);
    }
    /// <summary>
    /// Returns the sources collected for the selected type, or null when GetAttributes has built no
    /// entry for it; the null-conditional skips the ToArray call in that case.
    /// </summary>
    public string[] GetSource() =>
      _availableDatasourceContent
        .FirstOrDefault(x => x.DataType == _selectedDataType)?.Source
        .ToArray();

    /// <summary>
    /// The description is written to the model before the name check, so it stays set even when the
    /// name is missing. After saving, a new FilterSpecs with a fresh Guid and a copy of the queries
    /// replaces _model, so later row edits do not change the saved object and the next Create makes
    /// a new filter from the same rows.
    /// </summary>
    private void CreateAndSaveFilter()
    {
      _model.Description = AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text;
      if (!FilterNameIsSetSuccessfully())
        return;
      FilterManager.Instance.SaveAndAddFilter(_model);
      MainPanels
        .GetPanel<CustomFilterPanel>();

      AdvanceFilterContent._filterValidationText.color = AdvanceFilterContent.MessageColorSuccess;
      // When the data type's content is not loaded, the note is added onto the current text;
      // otherwise the success text replaces it.
      if(!ContentManager.Instance.TryGetDataTypeContent(_model.DataType, out DataTypeContent dataTypeContent))
        AdvanceFilterContent._filterValidationText.text += $"Filter created successfully. Note: you need to load {_model.DataType} data in order to use the filter";
      else AdvanceFilterContent._filterValidationText.text = $"Filter created successfully";
     
      AdvanceFilterContent._nameInput.InputFieldTmp.text = "";
      AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text = "";

      var current = _model;
      _model = new FilterSpecs(Guid.NewGuid(),current.DataType, null)
      {
        FilterQueries = new List<FilterQuery>(current.FilterQueries)
      };
    }
    
    /// <summary>
    /// Copies the name input into the model only when it is not null or whitespace; otherwise it
    /// shows a warning, leaves the model's name unchanged and returns false.
    /// </summary>
    private bool FilterNameIsSetSuccessfully()
    {
      if (!Sirenix.Utilities.StringExtensions.IsNullOrWhitespace(AdvanceFilterContent._nameInput.InputFieldTmp.text))
      {
        _model.Name = AdvanceFilterContent._nameInput.InputFieldTmp.text;
        return true;
      }
      AdvanceFilterContent._filterValidationText.color = AdvanceFilterContent.MessageColorWarning;
      AdvanceFilterContent._filterValidationText.text = "Filter name is required";
      return false;
    }
    /// <summary>
    /// At least two query parameters are needed for a server check; with zero or one, the visible
    /// button is disabled instead. The result comes back asynchronously to
    /// HandleFilterValidationResponse.
    /// </summary>
    private void ValidateFilterQuery(QueryParameterDto[] query)
    {
      if (query.Length > 1)
      {
        PrepareForValidation();
        var validationQuery = new Dorvorio.Models.API.Filter.SearchFilterDto(query.ToArray());
        var json = JsonConvert.SerializeObject(validationQuery.QueryParametersDto.ToArray());
        SessionManager.Instance.WebClient.GenericFilter(validationQuery.QueryParametersDto.ToArray(), HandleFilterValidationResponse);
      }
      else
      {
        HandleNoFilterSelected();
      }
    }
    private void PrepareForValidation()
    {
      AdvanceFilterContent._filterValidationText.color = AdvanceFilterContent.MessageColorIdle;
      AdvanceFilterContent._filterValidationText.text = "Checking filter validity...";
    }

    /// <summary>
    /// A failed or missing response marks the filter invalid. A successful one that deserializes to
    /// null changes nothing, so the text stays on the checking message.
    /// </summary>
    private void HandleFilterValidationResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response)
    {
      if (response != null && response.IsSuccess)
      {
        var list = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
    
        if (list != null)
        {
          HandleSuccessfulResponse(list);
        }
      }
      else
      {
        RefreshFilterValidationUi(false, "Filter is invalid");
        UpdateButtonTextAndIcon();
      }
    }

    /// <summary>
    /// Returns early when Clear has set _model to null while the request was pending. The
    /// _validFilter = true here is overwritten by RefreshFilterValidationUi on both branches that
    /// follow.
    /// </summary>
    private void HandleSuccessfulResponse(GetCosmosItemsAsStringModel model)
    {
      var objects = JsonConvert.DeserializeObject<JToken[]>(model.result.ToString());
      if (_model == null) return;
      _validFilter = true;
      if (_model.FilterQueries.Count <= 1)
      {
        RefreshFilterValidationUi(false, "No filter selected");
      }
      else
      {
        HandleFilterMatches(objects);
      }
      UpdateButtonTextAndIcon();
    }
    /// <summary>
    /// An empty result counts as not valid, so Create or Update stays disabled. Five results give
    /// "a match of 5" followed by the type name formatted for a count of 5.
    /// </summary>
    private void HandleFilterMatches(JToken[] objects)
    {
      if (objects != null && objects.Length == 0)
      {
        RefreshFilterValidationUi(false, $"Filter is valid, but finds zero {_selectedDataType.Name()} matches");
      }
      else
      {
        RefreshFilterValidationUi(true,
          $"Filter is valid, and gives you a match of {objects.Length} {_selectedDataType.Name(count: objects.Length)}. ");
      }
    }

    /// <summary>
    /// Checks the Create button first and updates only the one that is active and enabled.
    /// </summary>
    private void UpdateButtonTextAndIcon()
    {
      if (AdvanceFilterContent._createButton.isActiveAndEnabled)
        UpdateCreateButtonTextAndIcon();
      else if (AdvanceFilterContent._EditButton.isActiveAndEnabled)
        UpdateEditButtonTextAndIcon();
    }

    /// <summary>
    /// Only changes the text and disables the visible button; _validFilter and the text color keep
    /// their earlier values.
    /// </summary>
    private void HandleNoFilterSelected()
    {
      AdvanceFilterContent._filterValidationText.text = "No filter selected";
      if (AdvanceFilterContent._createButton.isActiveAndEnabled)
        AdvanceFilterContent._createButton.interactable = false;
      else if (AdvanceFilterContent._EditButton.isActiveAndEnabled)
        AdvanceFilterContent._EditButton.interactable = false;
    }

    /// <summary>
    /// Keeps _validFilter in step with the message, and the button updates read that flag.
    /// </summary>
    private void RefreshFilterValidationUi(bool isValid, string validationText)
    {
      if (isValid)
      {
        AdvanceFilterContent._filterValidationText.color = AdvanceFilterContent.MessageColorSuccess;
        AdvanceFilterContent._filterValidationText.text = validationText;
        _validFilter = true;
      }
      else
      {
        AdvanceFilterContent._filterValidationText.color = AdvanceFilterContent.MessageColorWarning;
        AdvanceFilterContent._filterValidationText.text = validationText;
        _validFilter = false;
      }
    }
    
    public void OpenAndEditFilter(FilterSpecs filter, bool isViewOnly = false)
    {
      SetLoading(false);
      SetupUiElementsEdit(isViewOnly);
      // SetupModel must run before the dropdown selects the type, because InitializeFilterModel
      // reads _editModel. The attribute list service used on the next lines is created by
      // PrepareAttributeSetting: through the dropdown, or, when the dropdown could not select the
      // type (types not loaded yet, or the type missing from the list), from the filter's type.
      SetupModel(filter);
      SetupDataTypeDropdown(filter);
      if (_model == null) PrepareAttributeSetting(GetAttributes(filter.DataType.ToString()));
      // Fills the rows from the caller's queries once the attribute list service exists.
      _attributeListService.SetEditFilterQuery(filter.FilterQueries);
      // Clear removed all Update listeners earlier, so EditFilter is attached only once here, and
      // only when editing is allowed.
      SetupButtons(isViewOnly);
      // Must come last, because PrepareAttributeSetting can lead to Clear, which makes the canvas
      // group interactable again.
      RefreshFilterCanvasGroup(isViewOnly);
    }

    /// <summary>
    /// Index + 1 skips the placeholder; a type missing from the list gives IndexOf -1 and selects
    /// the placeholder. When no types are loaded, the options are replaced with only the filter's
    /// type. In both cases the dropdown is then locked.
    /// </summary>
    private void SetupDataTypeDropdown(FilterSpecs filter)
    {
      AdvanceFilterContent._dataTypeDropdown.gameObject.SetActive(true);
      if (_availableDataType.Count > 0)
      {
        var indexOf = _availableDataType.IndexOf(filter.DataType.ToString());
        AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.SetValue(indexOf + 1);
      }
      else
      {
        AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.SetOptions(new[] {filter.DataType.ToString()});
      }

      _selectedDataType = filter.DataType;
      AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.IsInteractable = false;
    }

    /// <summary>
    /// Create and Restart are hidden in both edit and view modes; Update shows only when editing is
    /// allowed.
    /// </summary>
    private void SetupUiElementsEdit(bool isViewOnly)
    {
      AdvanceFilterContent._attributeTypeDropdown.gameObject.SetActive(false);
      AdvanceFilterContent._addAttributeButton.gameObject.SetActive(false);

      AdvanceFilterContent._createButton.gameObject.SetActive(false);
      AdvanceFilterContent._restartButton.gameObject.SetActive(false);

      AdvanceFilterContent._EditButton.gameObject.SetActive(!isViewOnly);
    }

    /// <summary>
    /// Holding the filter in _editModel makes InitializeFilterModel build a copy instead of a new
    /// filter.
    /// </summary>
    private void SetupModel(FilterSpecs filter)
    {
      _editModel = filter;
      // Replaces the caller's list reference on the same object with a copy. Later changes to the
      // caller's original list do not reach _editModel.
      _editModel.FilterQueries = new List<FilterQuery>(filter.FilterQueries);
    }

    private void SetupButtons(bool isViewOnly)
    {
      if (!isViewOnly)
        AdvanceFilterContent._EditButton.onClick.AddListener(EditFilter);
    }

    /// <summary>
    /// In edit mode the name field cannot be changed, so the name comes from the text set by
    /// InitializeFilterModel. A blank description leaves the old one in place. The saved object is
    /// the copy in _model, not the caller's filter.
    /// </summary>
    private void EditFilter()
    {
      if(!Sirenix.Utilities.StringExtensions.IsNullOrWhitespace(AdvanceFilterContent._nameInput.InputFieldTmp.text))
        _model.Name = AdvanceFilterContent._nameInput.InputFieldTmp.text;
      if(!Sirenix.Utilities.StringExtensions.IsNullOrWhitespace(AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text))
        _model.Description = AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text;
        
      if (!FilterNameIsSetSuccessfully())
        return;
      FilterManager.Instance.EditFilter(_model);
      AdvanceFilterContent._EditButton.gameObject.SetActive(false);
      AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.IsInteractable = true;
      ModalsContainer.CloseModal();
    }
    
    /// <summary>
    /// _model is set to null first, so a validation reply that arrives later is ignored. _editModel
    /// is left alone. Rows and attribute items are destroyed, listeners on the add, restart and
    /// Update buttons are removed, and the dropdown goes back to the placeholder and is unlocked.
    /// </summary>
    private void Clear()
    {
      _model = null;
      
      FilterRowServices.Clear();
      
      AdvanceFilterContent._addAttributeButton.onClick.RemoveAllListeners();
      AdvanceFilterContent._attributeTypeDropdown.SearchableDropdown.ClearEvents();
      RefreshFilterCanvasGroup(false);
      AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.SetValue(0);
      AdvanceFilterContent._dataTypeDropdown.SearchableDropdown.IsInteractable = true;
      AdvanceFilterContent._contentTypeDropdown.gameObject.SetActive(false);

      AdvanceFilterContent._attributeTypeDropdown.gameObject.SetActive(false);
      AdvanceFilterContent._addAttributeButton.gameObject.SetActive(false);

      AdvanceFilterContent._filterValidationText.text = string.Empty;
      AdvanceFilterContent._nameInput.InputFieldTmp.text = "";
      AdvanceFilterContent._nameInput.gameObject.SetActive(false);
      AdvanceFilterContent._nameInput.InputFieldTmp.interactable = true;
      AdvanceFilterContent._createButton.gameObject.SetActive(false);
      AdvanceFilterContent._restartButton.onClick.RemoveAllListeners();
      AdvanceFilterContent._restartButton.gameObject.SetActive(false);
      AdvanceFilterContent._EditButton.gameObject.SetActive(false);
      AdvanceFilterContent._EditButton.onClick.RemoveAllListeners();

      AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text = "";
      AdvanceFilterContent._filterDescriptionInput.gameObject.SetActive(false);

      foreach (var child in AdvanceFilterContent._filterContent.Children())
      {
        UnityEngine.Object.Destroy(child.gameObject);
      }

      AdvanceFilterContent.SearchInputField.gameObject.SetActive(false);
      AdvanceFilterContent.AttributeItemScrollRect.gameObject.SetActive(false);

      foreach (Transform child in AdvanceFilterContent.AttributeItemScrollRect.content)
      {
        UnityEngine.Object.Destroy(child.gameObject);
      }
      
      AdvanceFilterContent._filterContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike Clear, it keeps the data type, the model and the attribute list. It deletes rows
    /// through each row's FilterRowInitializer, so every child of the filter content must have that
    /// component.
    /// </summary>
    private void Restart()
    {
      foreach (var child in AdvanceFilterContent._filterContent.Children())
      {
        child.GetComponent<FilterRowInitializer>().DeleteParentRow();
      }
      AdvanceFilterContent._filterValidationText.text = string.Empty;
      AdvanceFilterContent._nameInput.InputFieldTmp.text = "";
      AdvanceFilterContent._nameInput.InputFieldTmp.interactable = true;
      AdvanceFilterContent._createButton.interactable = false;
      AdvanceFilterContent._EditButton.gameObject.SetActive(false);
      AdvanceFilterContent._filterDescriptionInput.InputFieldTmp.text = "";
    }

    /// <summary>
    /// Unsubscribes itself on the first call, so one attribute list is handled per subscription. An
    /// empty list offers no data types and the dropdown stays hidden. The content-type map is
    /// filled only while empty, so a later call reuses the first mapping. GetDataType is detached
    /// at the end, so it runs at most once after each HandleFilterAttributes.
    /// </summary>
    private void GotAttributeFromCloud(List<FilterAttributes> filterAttributes)
    {
      SetLoading(false);
      FilterManager.Instance.OnAvailableFilterAttribute -= GotAttributeFromCloud;
      if (filterAttributes.Count != 0)
      {
        if (_availableDatasource.Count != 0)
        {
          _dataTypeAvailable?.Invoke(_availableDatasource.Values.ToArray());
        }
        else
        {
          foreach (var additional in filterAttributes)
          {
            if (!_availableDatasource.ContainsKey(additional.FilterContentType))
              _availableDatasource.Add(additional.FilterContentType, additional.FilterDataType);
          }
          _dataTypeAvailable?.Invoke(_availableDatasource.Values.ToArray());
        }
      }
      
      _dataTypeAvailable -= GetDataType;
    }
    
    /// <summary>
    /// Collects the Source of every attribute whose FilterDataType matches exactly into one
    /// FilterDataSource and returns those attributes; a type with no match gives an empty list and
    /// a source entry with no sources.
    /// </summary>
    private List<FilterAttributes> GetAttributes(string dataType)
    {
      _availableDatasourceContent.Clear();
      var filterDataSource = new FilterDataSource(DataTypeExtensions.GetDataType(dataType));
      foreach (var additional in FilterManager.Instance.AdvancedFilterAttributes)
      {
        if (additional.FilterDataType != dataType) continue;
        filterDataSource.AddSource(additional.Source);
      }
      _availableDatasourceContent.Add(filterDataSource);
      return FilterManager.Instance.AdvancedFilterAttributes.Where(x => x.FilterDataType == dataType).ToList();
    }
  }
}
