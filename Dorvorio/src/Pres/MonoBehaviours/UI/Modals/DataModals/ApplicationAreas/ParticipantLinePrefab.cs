/*
 * Shows one editable participant row with a company dropdown, a role dropdown, three share fields,
 * delivers and fee-payer toggles, and a remove button. BaseInit wires the controls and must run
 * before Init, because Init selects a role by its display name from the options BaseInit sets.
 * Init fills the controls from a Participant without firing the toggle handlers. After that, each
 * user edit goes through InputChanged, which rebuilds a new Participant from the current control
 * values in GetData and passes it to OnChanged. Company colours come from the ColorManager
 * singleton. Role codes and display names are mapped both ways through one static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Utils;
using Dorvorio.Core.Utils.Collections;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Shared;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.UiStates;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NOD.Applications;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ApplicationAreas;

public class ParticipantLinePrefab : MonoBehaviour
{
    /// <summary>
    /// Maps stored role codes to display names. Both lookups fall back to returning their input, so
    /// an unmapped code shows as itself and converts back unchanged.
    /// </summary>
    private static readonly Dictionary<string, string> _rolePrettyNames = new Dictionary<string, string>
    {
        { "O", "Operator" },
        { "P", "Partner" },
        { "O/P", "Operator/Partner" }
    };

    private RectTransform _rectTr;

    [SerializeField]
    private Image _companyColorImage;

    [SerializeField]
    private SearchableDropdown _companyDropdown;

    [SerializeField]
    private LabeledSymbol _notLoadedCompanyPreview;

    [SerializeField]
    private SearchableDropdown _roleDropdown;

    [SerializeField]
    private TMP_InputField _preferredShareInput;

    [SerializeField]
    private TMP_InputField _lowerShareInput;

    [SerializeField]
    private TMP_InputField _upperShareInput;

    [SerializeField]
    private Toggle _deliversToggle;

    [SerializeField]
    private Toggle _paysFeeToggle;

    [SerializeField]
    private Button _removeButton;

    [SerializeField]
    private TMP_Text[] _text;

    /// <summary>
    /// Receives a freshly built Participant from GetData. The object passed to Init is never
    /// modified.
    /// </summary>
    public Action<Participant> OnChanged;

    public Action OnRemove;

    /// <summary>
    /// Follows the delivers toggle. Its OnValueChanged handler, added in BaseInit, also raises
    /// OnChanged, while SetDelivers updates it silently.
    /// </summary>
    public readonly BoolWatchable MarkedAsDelivers = new BoolWatchable();

    public readonly BoolWatchable MarkedAsFeePayer = new BoolWatchable();

    /// <summary>
    /// Holds the participant given to Init. It is only read for its company name, both to preselect
    /// the dropdown and to fill the not-loaded preview.
    /// </summary>
    private Participant _data;

    /// <summary>
    /// Holds the placeholder option followed by one coloured entry per company. It is an empty
    /// array when no companies were supplied.
    /// </summary>
    private ILabelPair[] _licenseeOptions;

    /// <summary>
    /// Looks up the RectTransform on first access and caches it.
    /// </summary>
    public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

    /// <summary>
    /// Returns this so that creation and Init can be chained.
    /// </summary>
    public ParticipantLinePrefab BaseInit()
    {
        // Clears the remove button's earlier listeners so a repeat call does not invoke OnRemove
        // twice per click.
        _removeButton.onClick.RemoveAllListeners();
        _removeButton.onClick.AddListener(delegate
        {
            OnRemove?.Invoke();
        });
        // Adds the role options in a fixed order. Index 0 makes "Operator" the default until Init
        // selects another role.
        _roleDropdown.SetOptions((from data in new string[3] { "O", "P", "O/P" }
            select GetDataToPrettyRole(data)).ToArray(), 0);
        TMP_InputField[] array = new TMP_InputField[3] { _preferredShareInput, _lowerShareInput, _upperShareInput };
        foreach (TMP_InputField tMP_InputField in array)
        {
            tMP_InputField.onValueChanged.RemoveAllListeners();
            // onValueChanged passes the new text, which InputChanged's optional string parameter
            // absorbs and ignores.
            tMP_InputField.onValueChanged.AddListener(InputChanged);
        }
        _companyDropdown.OnValueChanged += delegate
        {
            InputChanged();
        };
        _roleDropdown.OnValueChanged += delegate
        {
            InputChanged();
        };
        // A user click sets the watchable. The watchable handlers added below then call
        // InputChanged, so toggles also report through OnChanged.
        _deliversToggle.onValueChanged.AddListener(MarkedAsDelivers.Set);
        _paysFeeToggle.onValueChanged.AddListener(MarkedAsFeePayer.Set);
        BoolWatchable markedAsDelivers = MarkedAsDelivers;
        markedAsDelivers.OnValueChanged = (Action)Delegate.Combine(markedAsDelivers.OnValueChanged, (Action)delegate
        {
            InputChanged();
        });
        BoolWatchable markedAsFeePayer = MarkedAsFeePayer;
        markedAsFeePayer.OnValueChanged = (Action)Delegate.Combine(markedAsFeePayer.OnValueChanged, (Action)delegate
        {
            InputChanged();
        });
        return this;
    }

    /// <summary>
    /// With null data, the role and share fields keep their current contents, and the colour swatch
    /// is looked up for a null company name.
    /// </summary>
    public void Init(Participant data, bool delivers, bool paysFee, string[] availableCompanies, bool allowEditing)
    {
        // This must be assigned before the licensee refresh, which reads it to choose the selected
        // company or the fallback preview.
        _data = data;
        AssignAvailableLicensees(availableCompanies);
        if (data != null)
        {
            _roleDropdown.TrySetValue(GetDataToPrettyRole(data.OperatorPartner));
            // The invariant culture writes "0.5" with a dot, which ParseDouble reads back with the
            // same culture.
            _preferredShareInput.text = data.SharePreferred.ToString(CultureInfo.InvariantCulture);
            _lowerShareInput.text = data.ShareLower.ToString(CultureInfo.InvariantCulture);
            _upperShareInput.text = data.ShareUpper.ToString(CultureInfo.InvariantCulture);
        }
        TryRefreshCompanyColor(data?.CompanyName);
        RefreshLicenseeDropdown();
        SetDelivers(delivers);
        SetPaysFee(paysFee);
        // Only the remove button's visibility depends on allowEditing.
        _removeButton.gameObject.SetActive(allowEditing);
        SetTheme(ApplicationSettings.Theme.UiStyle);
    }

    public void SetTheme(IUiStyle style)
    {
        _companyDropdown.SetTheme(style, DropdownStyle.Regular);
        _roleDropdown.SetTheme(style, DropdownStyle.Regular);
        ComponentStyling.StyleInputField(_preferredShareInput, style);
        ComponentStyling.StyleInputField(_lowerShareInput, style);
        ComponentStyling.StyleInputField(_upperShareInput, style);
        _deliversToggle.GetComponent<ToggleButtonSpriteSwap>().SetTheme(style);
        _paysFeeToggle.GetComponent<ToggleButtonSpriteSwap>().SetTheme(style);
        ComponentStyling.StyleButton(_removeButton, style, SelectableStyle.Icon, true);
        ComponentStyling.StyleText(_text, TextType.Regular);
    }

    public void AssignAvailableLicensees(string[] companies)
    {
        _licenseeOptions = GetCompanyColorPairs(companies, addEmptyFirstOption: true);
        RefreshLicenseeDropdown();
    }

    /// <summary>
    /// With options present, the dropdown becomes interactable and selects the entry labelled with
    /// the stored company, or index 0 (the placeholder) if none matches. For example, companies {A,
    /// B} with stored company B give options {placeholder, A, B}, so index 2 is selected. Without
    /// options, the dropdown is disabled and, when data exists, a read-only preview shows the
    /// stored name and its colour instead.
    /// </summary>
    private void RefreshLicenseeDropdown()
    {
        bool flag = _licenseeOptions.HasContent();
        _companyDropdown.IsInteractable = flag;
        _notLoadedCompanyPreview.gameObject.SetActive(!flag && _data != null);
        if (_notLoadedCompanyPreview.gameObject.activeSelf)
        {
            ColorLabelPair data = new ColorLabelPair(_data.CompanyName, Singleton<ColorManager>.Instance.GetCompanyColor(_data.CompanyName));
            _notLoadedCompanyPreview.Init(data);
            _notLoadedCompanyPreview.gameObject.SetActive(value: true);
        }
        if (flag)
        {
            ILabelPair labelPair = ((_data != null) ? _licenseeOptions.FirstOrDefault((ILabelPair o) => o.Label == _data.CompanyName) : null);
            _companyDropdown.SetOptions(_licenseeOptions, (labelPair != null) ? _licenseeOptions.IndexOf(labelPair) : 0);
            _notLoadedCompanyPreview.gameObject.SetActive(value: false);
        }
    }

    /// <summary>
    /// Within this class it is only called from Init, so the swatch shows the loaded company, not
    /// later dropdown picks.
    /// </summary>
    private void TryRefreshCompanyColor(string company)
    {
        Color companyColor = Singleton<ColorManager>.Instance.GetCompanyColor(company);
        _companyColorImage.color = companyColor;
    }

    public void SetDelivers(bool delivers)
    {
        // Setting the toggle without notification keeps Init from raising OnChanged, so the sprite
        // swap is refreshed by hand to match the new state.
        _deliversToggle.SetIsOnWithoutNotify(delivers);
        _deliversToggle.GetComponent<ToggleButtonSpriteSwap>().RefreshSprites();
        MarkedAsDelivers.SetWithoutNotify(delivers);
    }

    public void SetPaysFee(bool paysFee)
    {
        _paysFeeToggle.SetIsOnWithoutNotify(paysFee);
        _paysFeeToggle.GetComponent<ToggleButtonSpriteSwap>().RefreshSprites();
        MarkedAsFeePayer.SetWithoutNotify(paysFee);
    }

    /// <summary>
    /// The string parameter lets this method be attached to onValueChanged directly. Dropdown and
    /// watchable handlers call it with no argument.
    /// </summary>
    private void InputChanged(string _ = null)
    {
        OnChanged?.Invoke(GetData());
    }

    public Participant GetData()
    {
        // The placeholder label becomes an empty company name, the role display name is converted
        // back to its code, and any unparseable share becomes 0.
        return new Participant((_companyDropdown.ValueText == "-- company --") ? string.Empty : _companyDropdown.ValueText, GetPrettyToDataRole(_roleDropdown.ValueText), ParseDouble(_preferredShareInput.text), ParseDouble(_lowerShareInput.text), ParseDouble(_upperShareInput.text));
    }

    private double ParseDouble(string text, double fallback = 0.0)
    {
        // NumberStyles.Float accepts a sign, a decimal point and an exponent but no group
        // separators. With the invariant culture, "1.5" gives 1.5, while "1,5" or "" fall back to
        // 0.
        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        {
            return fallback;
        }
        return result;
    }

    /// <summary>
    /// A null or empty company list gives an empty array even when a placeholder was requested.
    /// </summary>
    public static ILabelPair[] GetCompanyColorPairs(string[] companies, bool addEmptyFirstOption)
    {
        if (!companies.HasContent())
        {
            return Array.Empty<ILabelPair>();
        }
        ColorManager colorManager = Singleton<ColorManager>.Instance;
        IEnumerable<ILabelPair> start = from c in companies
            select new ColorLabelPair(c, colorManager.GetCompanyColor(c));
        if (addEmptyFirstOption)
        {
            // The placeholder label is the exact string GetData compares against to produce an
            // empty company name.
            return new ILabelPair[1] { new IconLabelPair("-- company --", null) }.Union(start).ToArray();
        }
        return start.ToArray();
    }

    public static string GetDataToPrettyRole(string data)
    {
        // For example, "P" becomes "Partner" and an unknown "X" stays "X".
        return _rolePrettyNames.GetValueOrDefault(data, data);
    }

    /// <summary>
    /// Scans the dictionary values linearly. For example, "Operator/Partner" becomes "O/P", and
    /// unmatched text is returned unchanged.
    /// </summary>
    public static string GetPrettyToDataRole(string pretty)
    {
        foreach (KeyValuePair<string, string> rolePrettyName in _rolePrettyNames)
        {
            if (rolePrettyName.Value == pretty)
            {
                return rolePrettyName.Key;
            }
        }
        return pretty;
    }
}
