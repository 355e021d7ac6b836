/*
 * Drives one row of a filter editor. It lays out the operator and value widgets that suit a filter
 * attribute's value type, and turns what the user picks into a QueryParameterDto kept inside a
 * parent FilterQuery's SubQuery array. Both Init overloads follow the same order: lay out widgets
 * through SetParameters or EditFilterValues, store once through UpdateAndStoreParameterValues,
 * then wire widget events back to that store. The store decides how to build the value from which
 * value widget is active, so layout has to happen before each store. RowParams remembers the row's
 * last entry so later edits replace it in place, and SliderSetValue carries the last numeric value
 * between storing, type conversion and slider relayout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Dorvorio.Core.Filters;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using Newtonsoft.Json.Linq;
using Sirenix.Serialization;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    /// <summary>
    /// Init adds its event handlers without removing any, so each further Init call on the same
    /// instance adds another full set of handlers.
    /// </summary>
    public class FilterRowPrefab : MonoBehaviour
    {
        /// <summary>
        /// Groups the serialized widget references below under one heading in the Unity inspector.
        /// </summary>
        [HeaderAttribute("Filter Parameters")]
        #region Components

        [SerializeField]
        private TextMeshProUGUI _attributeText;

        /// <summary>
        /// Read-only label shown when a numeric range collapses to one value; a store then parses
        /// its text as the number to keep.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _valueText;


        /// <summary>
        /// Lists a STRING attribute's allowed values; while it is active its text is the stored
        /// value, and while it is hidden a row without a Range stores true instead.
        /// </summary>
        [SerializeField] private SearchableDropdown _valueDropdown;

        /// <summary>
        /// Toggled as a unit to show or hide the two-handle range slider used by the "range"
        /// operator.
        /// </summary>
        [SerializeField] 
        private GameObject _valueRangeSliderContainer;
        
        /// <summary>
        /// Its MinValue and MaxValue become the two sides of a RANGE query part; OnEditEnd triggers
        /// a store.
        /// </summary>
        [SerializeField] 
        private RangeSlider _valueRangeSlider;
        
        /// <summary>
        /// Offers AND and OR; when it is hidden, a store falls back to AND.
        /// </summary>
        [SerializeField] private TMP_Dropdown _logicalOperatorDropdown;
       
        /// <summary>
        /// Shows labels such as "greater than" that ParseComparisonOperator maps to query symbols;
        /// the selected label also decides which value widget is laid out.
        /// </summary>
        [SerializeField] private SearchableDropdown _comparisionOperator;
        
        /// <summary>
        /// Toggled as a unit to show or hide the single-value slider and its text box.
        /// </summary>
        [SerializeField]
        private GameObject _inputFieldSliderContainer;

        /// <summary>
        /// Its value becomes SliderSetValue and then the stored number whenever a non-range numeric
        /// operator is in use.
        /// </summary>
        [SerializeField] private CustomSingleSlider _inputFieldSlider;

        /// <summary>
        /// Text mirror of the single slider; SetSliderValue parses edits to it and pushes them back
        /// into the slider.
        /// </summary>
        [SerializeField] private TMP_InputField _singleSliderInputField;

        /// <summary>
        /// Holds two dropdowns that the code indexes directly: index 0 sets the operator for the
        /// lower range bound and index 1 the operator for the upper bound.
        /// </summary>
        [SerializeField] private List<SearchableDropdown> _rangeOperators;

        /// <summary>
        /// Shown only on rows that are not the first of their query; a click raises
        /// FilterRowDelete.
        /// </summary>
        [SerializeField] private Button _deleteFilterRowButton;

        /// <summary>
        /// Assigned to the single slider's handle image each time SetTheme runs.
        /// </summary>
        [SerializeField] private Sprite _spriteCircleSlider;

        #endregion

        /// <summary>
        /// Options of the logical operator dropdown; the editing Init preselects a stored logical
        /// operator only if it appears in this list.
        /// </summary>
        private readonly string[] _logicalOperatorValue = { "AND", "OR" };
        /// <summary>
        /// Raised after the row lays out, stores, changes its enabled state or is deleted, so
        /// listeners can re-read the parent query.
        /// </summary>
        public event Action FilterRowUpdated;
        /// <summary>
        /// Carries this row's GameObject to the owner; DeleteFilterRow raises it before
        /// FilterRowUpdated.
        /// </summary>
        public event Action<GameObject> FilterRowDelete;
        /// <summary>
        /// FilterQuery built by the last store; its Query is the element this row owns in the
        /// parent SubQuery. It is null until the first store, which appends. Later stores find the
        /// old element with IndexOf, which uses the default equality of QueryParameterDto, and
        /// replace it.
        /// </summary>
        private FilterQuery RowParams { get; set; }

        /// <summary>
        /// Last numeric value a store read: the single slider value, the range slider's lower
        /// handle, or the parsed fixed label. ConvertNumericType turns it into the stored value.
        /// The two Set...AttributeValues methods read 0 as "nothing stored yet", so a stored 0 lays
        /// the slider out from the attribute range alone.
        /// </summary>
        private float SliderSetValue { get; set; }
        /// <summary>
        /// Copied into every FilterQuery this row builds; DisablingParameters updates it.
        /// </summary>
        private bool _rowIsEnabled;

        #region Init

        /// <summary>
        /// Builds a new row for attr under queryParams. The row counts as the first of its query
        /// when SubQuery is still empty or the query's LogicalOperator is JOIN. A first row hides
        /// the delete button and shows AND in the logical dropdown, except for BOOLEAN attributes,
        /// where the dropdown is hidden and a store falls back to AND. Any later row gets a delete
        /// button and starts on OR.
        /// </summary>
        public void Init(FilterAttribute attr, FilterQuery queryParams, bool enableRow)
        {
            // A null attribute leaves the row unconfigured and without subscriptions.
            if (attr is null)
                return;
            _rowIsEnabled = enableRow;
            // Reset to 0 so SetParameters lays out sliders from the attribute range rather than
            // from an earlier value.
            SliderSetValue = 0;
            // The options have to exist before the FindIndex lookups below can select AND or OR.
            _logicalOperatorDropdown.SetOptions(_logicalOperatorValue);
            if (queryParams.Query.SubQuery.Length == 0 || queryParams.Query.LogicalOperator == "JOIN")
            {
                if (attr.ValueType == "BOOLEAN")
                {
                    _logicalOperatorDropdown.gameObject.SetActive(false);
                }
                else
                {
                    _logicalOperatorDropdown.gameObject.SetActive(true);
                    _logicalOperatorDropdown.value =
                        _logicalOperatorDropdown.options.FindIndex(option => option.text == "AND");
                } 
                     

                _deleteFilterRowButton.gameObject.SetActive(false);
            }
            else
            {
                _deleteFilterRowButton.gameObject.SetActive(true);
                _logicalOperatorDropdown.value =
                    _logicalOperatorDropdown.options.FindIndex(option => option.text == "OR"); //Do not change
                // Wired only on rows that are not first; DeleteFilterRow removes all runtime
                // listeners of the button after one click.
                _deleteFilterRowButton.onClick.AddListener(delegate { DeleteFilterRow(); } );
            }
            
            // The attribute label appears only when attr.Name differs from the property name of
            // the parent query.
            if (queryParams.Query.PropertyName != attr.Name)
            {
                _attributeText.gameObject.SetActive(true);
                // A name without spaces gets a space before each capital that does not start a
                // word, so "MaxSpeed" becomes "Max Speed"; a name that already contains a space is
                // shown as it is.
                _attributeText.text = attr.Name.Contains(" ") ? attr.Name : Regex.Replace(attr.Name, "(\\B[A-Z])", " $1");
            }
            else
            {
                _attributeText.gameObject.SetActive(false);
            }
            // SetParameters activates the value widget that the following store checks, and that
            // first store appends this row's entry to SubQuery.
            SetParameters(attr);
            UpdateAndStoreParameterValues(queryParams, attr);
            // These are added after SetParameters subscribed its relayout handler to the same
            // event. On an operator change the widgets are therefore rearranged before the store
            // reads them.
            _comparisionOperator.OnValueChanged += i => UpdateAndStoreParameterValues(queryParams, attr);
            _valueDropdown.OnValueChanged += i => UpdateAndStoreParameterValues(queryParams, attr);
            _valueRangeSlider.OnEditEnd += delegate { UpdateAndStoreParameterValues(queryParams, attr); };
            foreach (var s in _rangeOperators)
            {
                s.OnValueChanged += i => UpdateAndStoreParameterValues(queryParams, attr);
            }
            // Changing the logical operator stores at once.
            _logicalOperatorDropdown.onValueChanged.AddListener(delegate(int x) { UpdateAndStoreParameterValues(queryParams, attr); });
            // Typed values take effect only when editing ends; SetSliderValue checks them and
            // stores them.
            _singleSliderInputField.onEndEdit.AddListener(delegate(string x) { SetSliderValue(x, queryParams, attr); } );
            // Keeps the text box in step while dragging, without storing.
            _inputFieldSlider.onValueChanged.AddListener(UpdateSliderInputField);
            // Slider changes are stored from OnSliderReleased, not on every onValueChanged step.
            _inputFieldSlider.OnSliderReleased += delegate(float x) { UpdateAndStoreParameterValues(queryParams, attr); } ;
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        /// <summary>
        /// Rebuilds a row from an existing QueryParameterDto so it can be edited, writing into
        /// editQueryParams. Only query is null-checked, so attr has to be non-null. Unlike the
        /// other Init, it wires the slider's onValueChanged straight to a store and the text box's
        /// onValueChanged to SetSliderValue, so each drag step and keystroke is applied.
        /// </summary>
        public void Init(FilterAttribute attr, QueryParameterDto query, FilterQuery editQueryParams, bool enableRow)
        {
            if (query is null)
                return;
            _logicalOperatorDropdown.SetOptions(_logicalOperatorValue);
            _rowIsEnabled = enableRow;
            SliderSetValue = 0;
            // A parent whose LogicalOperator is PRIMITIVE or ARRAY_CONTAINS hides the attribute
            // label; any other parent shows the spaced property name from query.
            if (editQueryParams.Query.LogicalOperator == "PRIMITIVE" || editQueryParams.Query.LogicalOperator == "ARRAY_CONTAINS")
            {
                _attributeText.gameObject.SetActive(false);
            }
            else
            {
                _attributeText.gameObject.SetActive(true);
                _attributeText.text = query.PropertyName.Contains(" ") ? query.PropertyName : Regex.Replace(query.PropertyName, "(\\B[A-Z])", " $1");;
            }
            
            var logicalOpValue = query.LogicalOperator;
            // Only AND or OR can be preselected; any other stored logical operator leaves the
            // dropdown at its current index.
            if (_logicalOperatorValue.Contains(logicalOpValue))
            {
                _logicalOperatorDropdown.value = _logicalOperatorDropdown.options
                    .FindIndex(option => option.text == logicalOpValue);
            }
           
            // Same first-row test as the other Init; here a row that is not first also forces the
            // logical dropdown to be visible.
            if (editQueryParams.Query.SubQuery.Length == 0 || editQueryParams.Query.LogicalOperator == "JOIN")
            {
                _deleteFilterRowButton.gameObject.SetActive(false);

                _logicalOperatorDropdown.gameObject.SetActive(attr.ValueType != "BOOLEAN");
            }
            else
            {
                _deleteFilterRowButton.gameObject.SetActive(true);
                _logicalOperatorDropdown.gameObject.SetActive(true);
                _deleteFilterRowButton.onClick.AddListener(delegate { DeleteFilterRow(); } );
            }
            // Widgets are laid out and preloaded from query before the first store, so that store
            // writes the edited values. Because RowParams is still null, it appends this row's
            // entry to the SubQuery of editQueryParams.
            EditFilterValues(attr, query); 
            UpdateAndStoreParameterValues(editQueryParams, attr);
            _comparisionOperator.OnValueChanged += i => UpdateAndStoreParameterValues(editQueryParams, attr);
            _valueDropdown.OnValueChanged += i => UpdateAndStoreParameterValues(editQueryParams, attr);
            _valueRangeSlider.OnEditEnd += delegate { UpdateAndStoreParameterValues(editQueryParams, attr); };
            foreach (var s in _rangeOperators)
            {
                s.OnValueChanged += i => UpdateAndStoreParameterValues(editQueryParams, attr);
            }

           
            // Every value change stores, not only the release of the handle.
            _inputFieldSlider.onValueChanged.AddListener(delegate(float x) { UpdateAndStoreParameterValues(editQueryParams, attr); } );
            
            _logicalOperatorDropdown.onValueChanged.AddListener(delegate(int x) { UpdateAndStoreParameterValues(editQueryParams, attr); });
            // Each keystroke is parsed; partial text that fails to parse or falls outside the
            // slider bounds is ignored.
            _singleSliderInputField.onValueChanged.AddListener(delegate(string x) { SetSliderValue(x, editQueryParams, attr); } );
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        #endregion

        #region Theming & State

        /// <summary>
        /// Writes the slider value with invariant formatting, so 2.5 reads "2.5" whatever the
        /// user's culture.
        /// </summary>
        private void UpdateSliderInputField(float value)
        {
            _singleSliderInputField.text = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Applies typed text to the single slider and stores it. For example, on a 0..100 slider
        /// at 12, "12.5" moves the slider to 12.5 and stores. "150" is out of bounds and changes
        /// nothing, and so does any value within 0.01 of the current one.
        /// </summary>
        private void SetSliderValue(string val, FilterQuery queryParams, FilterAttribute attr)
        {

            // Empty text, and text that does not parse as an invariant-culture number, is
            // ignored.
            if (val == "")
                return;
            if (!decimal.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
                return;
            // Parsing through decimal applies the float number style with the invariant culture;
            // the result is then narrowed to float for the slider.
            var result = (float)parsed;
            if (result >= _inputFieldSlider.minValue && result <= _inputFieldSlider.maxValue)
            {
                if (Math.Abs(result - _inputFieldSlider.value) > 0.01f)
                {
                    _inputFieldSlider.value = result;
                    UpdateAndStoreParameterValues(queryParams, attr);
                }
            }
        }

        /// <summary>
        /// Styles every widget with the given style. Both Init overloads end by calling it with the
        /// application's current UI style.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _attributeText.StyleText(TextType.Regular);
            _valueText.StyleText(TextType.Regular);
            ComponentStyling.StyleDropdown(_logicalOperatorDropdown, style, DropdownStyle.Secondary);

            _valueDropdown.SetTheme(style);
            _valueRangeSlider.StyleRangeSlider(style);
            _comparisionOperator.SetTheme(style);
            _inputFieldSlider.StyleSlider(style);
            _singleSliderInputField.StyleInputField(style);
            foreach (var searchDropdown in _rangeOperators)
            {
                searchDropdown.SetTheme(style, DropdownStyle.Regular);
            }

            _deleteFilterRowButton.SetSelectableColors(SelectableStyle.Icon);
            // The slider's handleRect has to carry an Image component for the sprite swap.
            _inputFieldSlider.handleRect.GetComponent<Image>().sprite = _spriteCircleSlider;
        }

        /// <summary>
        /// Editing counterpart of SetParameters. It lays out the same widgets for attr's value type
        /// and also preselects the operator and value stored in editableParameters. Numeric
        /// operators are turned back into labels through ParseOperatorName. For "range" the preset
        /// is the two-element SubQuery instead of Value.
        /// </summary>
        private void EditFilterValues( FilterAttribute attr, QueryParameterDto editableParameters)
        {

            string[] booleanValue = { "True", "False" };
            string[] otherValues = { "has", "has not" };
            string[] comparisionExpressionBool = { "equals to", "not equals to" };
            string[] comparisionExpressionInt = {"greater & equals", "greater than", "less than", "equals to", "not equals to", "range"};

            string comparisionString;
            switch (attr.ValueType)
            {
                case "STRING":
                    // A STRING attribute's Value holds its allowed values as a JSON array; the
                    // stored value is matched by its ToString text.
                    var valueCollectionString = ((JArray)attr.Value).ToArray();
                    switch (editableParameters.ComparisonOperator)
                    {
                        case "=":
                            comparisionString = "equals to";
                            break;
                        case "!=":
                            comparisionString = "not equals to";
                            break;
                        default:
                            // Operators other than = and != map to an empty label.
                            comparisionString = "";
                            break;
                    }
                    SetComparisionOperation(comparisionExpressionBool, comparisionString);
                    SetStringAttributeValues(valueCollectionString, editableParameters.Value.ToString());
                    break;
                case "LONG":
                    _singleSliderInputField.contentType = TMP_InputField.ContentType.IntegerNumber;
                    // Both bounds are converted to Int64, so the 0.5 test below holds only when
                    // they are equal.
                    var rMin = Convert.ToInt64(attr.Range.Min);
                    var rMax = Convert.ToInt64(attr.Range.Max);
                    var comparisonOperatorNameLong = ParseOperatorName(editableParameters.ComparisonOperator);

                    var valueToSetLong =
                        comparisonOperatorNameLong == "range"
                            ? editableParameters.SubQuery
                            : editableParameters.Value;
                    // A one-value range shows the number as fixed text and offers every option
                    // except the last entry of the array, "range".
                    if (Math.Abs(rMin - rMax) < 0.5)
                    {
                        _valueText.text = rMin.ToString(CultureInfo.InvariantCulture);
                        SetComparisionOperation(comparisionExpressionInt.Take(comparisionExpressionInt.Length - 1).ToArray(),
                            comparisonOperatorNameLong);
                    }
                    else
                    {
                        SetComparisionOperation(comparisionExpressionInt, comparisonOperatorNameLong);
                    } 

                    // Preselects the stored operator and value. The handler below only relays out,
                    // without a preset, whenever the user picks another operator.
                    SetLongAttributeValues(rMin, rMax, comparisonOperatorNameLong, valueToSetLong);

                    _comparisionOperator.OnValueChanged += i =>
                        SetLongAttributeValues(rMin, rMax, comparisionExpressionInt[i]);

                    break;
                case "DECIMAL":
                    _singleSliderInputField.contentType = TMP_InputField.ContentType.DecimalNumber;
                    var rMin2 = Convert.ToSingle(attr.Range.Min);
                    // Float bounds within 0.5 of each other count as one value for the option
                    // list, while SetDecimalAttributeValues uses its own 0.1 test to choose fixed
                    // text.
                    var rMax2 = Convert.ToSingle(attr.Range.Max);
                    var comparisonOperatorNameDecimal = ParseOperatorName(editableParameters.ComparisonOperator);
                    // dynamic lets one variable hold either the SubQuery array or the single
                    // Value.
                    var valueToSetDecimal =
                        comparisonOperatorNameDecimal == "range"
                            ? (dynamic)editableParameters.SubQuery
                            : (dynamic)editableParameters.Value;
                    
                    if (Math.Abs(rMin2 - rMax2) < 0.5)
                    {
                        _valueText.text = rMin2.ToString(CultureInfo.InvariantCulture);
                        SetComparisionOperation(comparisionExpressionInt.Take(comparisionExpressionInt.Length - 1).ToArray(),
                            comparisonOperatorNameDecimal);
                    }
                    else
                    {
                        SetComparisionOperation(comparisionExpressionInt, comparisonOperatorNameDecimal);
                    } 

                    SetDecimalAttributeValues(rMin2, rMax2, comparisonOperatorNameDecimal, valueToSetDecimal);
                    _comparisionOperator.OnValueChanged += i =>
                        SetDecimalAttributeValues(rMin2, rMax2, comparisionExpressionInt[i]);
                    
                    break;
                case "DATETIME":
                    _singleSliderInputField.contentType = TMP_InputField.ContentType.IntegerNumber;
                    _inputFieldSlider.wholeNumbers = true;
                    // Dates are edited as whole years; here the lower bound is the year of
                    // Range.Min and the upper bound is the current year, not Range.Max.
                    var rMin3 = ((DateTime)attr.Range.Min).Year;
                    var rMax3 = DateTime.Today.Year;
                    var comparisonOperatorNameDate = ParseOperatorName(editableParameters.ComparisonOperator);
                    object valueToSetDate;
                    // For "range", both stored sides are parsed as dates and rebuilt with only
                    // their year as a float, keeping each side's operators and property name. A
                    // side valued "2015-01-01" becomes 2015.
                    switch (comparisonOperatorNameDate == "range")
                    {
                        case true:
                        {
                            float start = DateTime.Parse(editableParameters.SubQuery[0].Value.ToString()).Year;
                            float end = DateTime.Parse(editableParameters.SubQuery[1].Value.ToString()).Year;
                             valueToSetDate = new[]
                            {
                                new QueryParameterDto(editableParameters.SubQuery[0].LogicalOperator, editableParameters.SubQuery[0].PropertyName, editableParameters.SubQuery[0].ComparisonOperator, start),
                                new QueryParameterDto(editableParameters.SubQuery[1].LogicalOperator, editableParameters.SubQuery[1].PropertyName, editableParameters.SubQuery[1].ComparisonOperator, end)
                            };
                            break;
                        }

                        default:
                            // A single value likewise becomes its year, boxed as a float for
                            // SetDecimalAttributeValues.
                            valueToSetDate = (float)DateTime.Parse(editableParameters.Value.ToString()).Year;
                            break;
                    }


                    if (Math.Abs(rMin3 - rMax3) < 0.5)
                    {
                        _valueText.text = rMin3.ToString(CultureInfo.InvariantCulture);
                        SetComparisionOperation(comparisionExpressionInt.Take(comparisionExpressionInt.Length - 1).ToArray(),
                            comparisonOperatorNameDate);
                    }
                    else
                    {
                        SetComparisionOperation(comparisionExpressionInt, comparisonOperatorNameDate);
                    } 
                    
                    // Years go through the decimal layout path; wholeNumbers was already switched
                    // on above.
                    SetDecimalAttributeValues(rMin3, rMax3, comparisonOperatorNameDate, valueToSetDate);
                    
                    _comparisionOperator.OnValueChanged += i => SetDecimalAttributeValues(rMin3, rMax3, comparisionExpressionInt[i]);
                    
                    break;
                case "BOOLEAN":
                    // BOOLEAN rows have no value widget: = selects "True" and != selects "False"
                    // in the operator dropdown.
                    switch (editableParameters.ComparisonOperator)
                    {
                        case "=":
                            comparisionString = "True";
                            break;
                        case "!=":
                            comparisionString = "False";
                            break;
                        default:
                            comparisionString = "";
                            break;
                    }

                    var val = comparisionString;
                    SetComparisionOperation(booleanValue, val);
                    _valueRangeSliderContainer.gameObject.SetActive(false); 
                    _inputFieldSliderContainer.gameObject.SetActive(false);
                    _singleSliderInputField.gameObject.SetActive(false);
                    _valueText.gameObject.SetActive(false);
                    _valueDropdown.gameObject.SetActive(false);
                    break;

                default:
                    // Unknown value types log the runtime type of attr.Value and leave the widgets
                    // unchanged.
                    Debug.LogError("Unhandled Type! " + attr.Value.GetType());
                    break;
            }
            // Raised on every path through the switch, including the error path.
            FilterRowUpdated?.Invoke();
        }
        
        /// <summary>
        /// Rebuilds this row's QueryParameterDto from the current widgets and writes it into
        /// queryParams.Query.SubQuery. Which value form is built depends on whether attr has a
        /// Range and, if it does, on which value widget is currently active and enabled.
        /// </summary>
        private  void UpdateAndStoreParameterValues(FilterQuery queryParams, FilterAttribute attr)
        {
            var propertyType = "";
            var logicalOperator = "";
            // Both arms yield attr.Name, so the row always stores under the attribute's own name.
            propertyType = queryParams.Query.PropertyName != attr.Name ? attr.Name : queryParams.Query.PropertyName;
            var subquery = queryParams.Query.SubQuery.ToList();
            var comparisonOperator = _comparisionOperator.ValueText;
           // A hidden logical dropdown, as on a first BOOLEAN row, stores AND.
           logicalOperator = _logicalOperatorDropdown.IsActive()
               ? _logicalOperatorDropdown.options[_logicalOperatorDropdown.value].text
               : "AND";

           dynamic valueCompared = "";

            // Attributes with a Range take one of the three numeric paths below, chosen by the
            // visible widget.
            if (attr.Range != null)
            {
                var singleSliderValue = _inputFieldSlider.value;
                var minSliderValue = _valueRangeSlider.MinValue;
                var operatorL = _rangeOperators[0].ValueText;
                var maxSliderValue = _valueRangeSlider.MaxValue;
                var operatorH = _rangeOperators[1].ValueText;

                // Single slider: the value goes through ConvertNumericType, so 42.0 on a LONG row
                // becomes 42L and 2015 on a DATETIME row becomes 1 January 2015.
                if (_inputFieldSlider.isActiveAndEnabled)
                {
                    SliderSetValue = singleSliderValue;
                    // Text that does not match the invariant form of the slider value is
                    // rewritten, so typed "5.0" with the slider at 5 becomes "5".
                    if (!_singleSliderInputField.text.Equals(singleSliderValue
                        .ToString(CultureInfo.InvariantCulture)))
                    {
                        _singleSliderInputField.text = singleSliderValue
                            .ToString(CultureInfo.InvariantCulture);
                    }

                    // The first store appends this row's entry; later stores overwrite the element
                    // at the position of the previous entry.
                    if (RowParams is null)
                    {
                        RowParams = new FilterQuery(_rowIsEnabled, new QueryParameterDto(logicalOperator, propertyType,
                            ParseComparisonOperator(comparisonOperator),
                            ConvertNumericType(attr.ValueType)));
                        subquery.Add(RowParams.Query);
                    }
                    else
                    {
                        var index = subquery.IndexOf(RowParams.Query);
                        RowParams = new FilterQuery(_rowIsEnabled, new QueryParameterDto(logicalOperator, propertyType,
                            ParseComparisonOperator(comparisonOperator),
                            ConvertNumericType(attr.ValueType)));
                        subquery[index] = RowParams.Query;
                    }

                    // The list is a copy, so only assigning the new array makes the change visible
                    // in the parent query.
                    queryParams.Query.SubQuery = subquery.ToArray();
                }
                else if (_valueRangeSlider.isActiveAndEnabled)
                {
                    // Range slider: SliderSetValue keeps the lower handle value.
                    SliderSetValue = minSliderValue;
                    // Builds text such as "< 10&<= 50" from the two operator dropdowns and the
                    // handle values. ParseRangeValue splits it back into two sides. The stored
                    // part carries RANGE, a null value and those sides as its SubQuery.
                    var compareValue = operatorL + " " + minSliderValue.ToString(CultureInfo.InvariantCulture) + "&" + operatorH + " " +
                                       maxSliderValue.ToString(CultureInfo.InvariantCulture);
                    if (RowParams is null)
                    {
                        RowParams = new FilterQuery(_rowIsEnabled, new QueryParameterDto(logicalOperator, propertyType,
                            ParseComparisonOperator(comparisonOperator), null,
                            ParseRangeValue(propertyType, compareValue, attr.ValueType)));
                        subquery.Add(RowParams.Query);
                    }
                    else
                    {
                        var index = 0;
                        // The old entry is found by equality, or else by holding the very SubQuery
                        // array it held before; if neither matches, SubQuery is left as it was.
                        index = subquery.Contains(RowParams.Query)
                            ? subquery.IndexOf(RowParams.Query)
                            : subquery.FindIndex(i => i.SubQuery == RowParams.Query.SubQuery);
                        if (index >= 0)
                        {
                            RowParams = new FilterQuery(_rowIsEnabled,
                                new QueryParameterDto(logicalOperator, propertyType,
                                    ParseComparisonOperator(comparisonOperator), null,
                                    ParseRangeValue(propertyType, compareValue, attr.ValueType)));
                            subquery[index] = RowParams.Query;
                        }
                    }

                    queryParams.Query.SubQuery = subquery.ToArray();
                }
                else
                {
                    // Fixed label: the single value of a collapsed range is parsed with the
                    // invariant culture and stored through ConvertNumericType.
                    if (_valueText.text.GetType() != typeof(string))
                        return;
                    SliderSetValue = Convert.ToSingle(_valueText.text, CultureInfo.InvariantCulture);
                    if (RowParams is null)
                    {
                        RowParams = new FilterQuery(_rowIsEnabled, new QueryParameterDto(logicalOperator, propertyType,
                            ParseComparisonOperator(comparisonOperator),
                            ConvertNumericType(attr.ValueType)));
                        subquery.Add(RowParams.Query);
                    }
                    else
                    {
                        var index = subquery.IndexOf(RowParams.Query);
                        RowParams = new FilterQuery(_rowIsEnabled,
                            new QueryParameterDto(logicalOperator, propertyType,
                            ParseComparisonOperator(comparisonOperator), ConvertNumericType(attr.ValueType),null));    
                        subquery[index] = RowParams.Query;
                    }

                    queryParams.Query.SubQuery = subquery.ToArray();
                }
            }
            else
            {
                // Rows without a Range store the dropdown text when the dropdown is visible
                // (STRING). Otherwise the value is true and the True or False choice becomes = or
                // !=, so "False" stores != with true.
                if (_valueDropdown.isActiveAndEnabled)
                    valueCompared = _valueDropdown.ValueText;
                else
                    valueCompared = true;
                if (RowParams is null)
                {
                    RowParams = new FilterQuery(_rowIsEnabled, new QueryParameterDto(logicalOperator, propertyType,
                        ParseComparisonOperator(comparisonOperator),
                        valueCompared));
                    subquery.Add(RowParams.Query);
                }
                else
                {
                    var index = subquery.IndexOf(RowParams.Query);
                    // If the previous entry cannot be found, it is not added again here.
                    if (index >= 0)
                    {
                        RowParams = new FilterQuery(_rowIsEnabled, new QueryParameterDto(logicalOperator, propertyType,
                            ParseComparisonOperator(comparisonOperator),
                            valueCompared));
                        subquery[index] = RowParams.Query;
                    }
                }

                queryParams.Query.SubQuery = subquery.ToArray();
            }

            // Raised even when nothing in SubQuery changed.
            FilterRowUpdated?.Invoke();
        }

        /// <summary>
        /// Turns "op value&amp;op value" into one AND query part per side. A date side becomes
        /// January 1 of that year; decimal sides parse with the invariant culture, others with the current culture.
        /// </summary>
        private static QueryParameterDto[] ParseRangeValue(string propertyType, string input, string valueType)
        {
            // Each side is split at its single space into operator and number, so neither part may
            // contain a space or '&'. On a LONG row, "< 10&<= 50" gives ("AND", property, "<", 10)
            // and ("AND", property, "<=", 50).
            var split = input.Split('&');
            var queryParameters = new QueryParameterDto[split.Length];

            // For value types other than LONG, DECIMAL and DATETIME, every side keeps this
            // empty-string start value.
            dynamic parsedValue = "";
            for (var i = 0; i < split.Length; i++)
            {
                var v = split[i].Split(' ');
                if (valueType == "LONG")
                {
                    parsedValue = Convert.ToInt64(v[1]);
                }
                else if (valueType == "DECIMAL")
                {
                    parsedValue = Convert.ToDecimal(v[1], CultureInfo.InvariantCulture);
                }
                else if (valueType == "DATETIME")
                {
                    string year = v[1];
                    // The number on a date side is read as a year: "2015" becomes 1 January 2015.
                    parsedValue = new DateTime(Convert.ToInt32(year), 01, 01);
                }
                var queryParameterDto = new QueryParameterDto(
                    "AND",
                    propertyType,
                    v[0],
                    parsedValue);
                queryParameters[i] = queryParameterDto;
            }
            return queryParameters;
        }
          
        /// <summary>
        /// Turns SliderSetValue into the stored value for the given value type. LONG casts toward
        /// zero, so 42.7 becomes 42. DECIMAL converts the float. DATETIME takes the integer part as
        /// a year on 1 January. Any other type yields null.
        /// </summary>
        private dynamic ConvertNumericType(string value)
        {
            dynamic returnValue = null;
            switch (value)
            {
                case "LONG":
                    returnValue = (long)SliderSetValue;
                    break;
                
                case "DECIMAL":
                    returnValue = (decimal) SliderSetValue;
                    break;

                case "DATETIME":
                    var ourDateTime = (int)SliderSetValue;
                    returnValue = new DateTime(ourDateTime,01,01);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps operator labels to query symbols; unlisted labels yield null.
        /// </summary>
        private static string ParseComparisonOperator(string input)
        {
            return input switch
            {
                "True" => "=",
                "False" => "!=",
                "has" => "=",
                "has not" => "!=",
                "equals to" => "=",
                "not equals to" => "!=",
                "equals" => "=",
                "greater than" => ">",
                "greater & equals" => ">=",
                "less than" => "<",
                "range" => "RANGE",
                _ => null
            };
        }

        /// <summary>
        /// Reverse of ParseComparisonOperator for stored symbols; unlisted symbols, such as
        /// "&lt;=", give an empty string.
        /// </summary>
        private static string ParseOperatorName(string input)
        {
            return input switch
            {
                "=" => "equals to",
                "!=" => "not equals to",
                "<" => "less than",
                ">" => "greater than",
                "RANGE" => "range",
                ">=" => "greater & equals",
                _ => ""
            };
        }


        /// <summary>
        /// Lays out a fresh row for filterAttribute: the operator list for its type, a first
        /// operator choice and the matching value widget, then subscribes a relayout to operator
        /// changes. A name that is null or whitespace skips everything, including FilterRowUpdated.
        /// </summary>
        private void SetParameters(FilterAttribute filterAttribute)
        {
            if (filterAttribute.Name.IsNullOrWhitespace())
            {
                return;
            }
            string[] booleanValue = { "True", "False" };

            string[] comparisionExpressionBool = {"equals to", "not equals to"};
            string[] comparisionExpressionNumber = {"greater & equals", "greater than", "less than", "equals to", "not equals to", "range"};
            
            switch (filterAttribute.ValueType)
            {
                case "STRING":
                {
                    // The allowed values come from the attribute's JSON array Value.
                    var value = ((JArray)filterAttribute.Value).ToArray();
                    SetComparisionOperation(comparisionExpressionBool);
                    SetStringAttributeValues(value);
                    break;
                }
                case "LONG":
                {
                    _singleSliderInputField.contentType = TMP_InputField.ContentType.IntegerNumber;

                    var rMin = Convert.ToInt64(filterAttribute.Range.Min);
                    var rMax = Convert.ToInt64(filterAttribute.Range.Max);

                    if (Math.Abs(rMin - rMax) < 0.5)
                    {
                        _valueText.text = rMin.ToString(CultureInfo.InvariantCulture);
                        // A LONG range with equal bounds offers every option except "range" and
                        // shows the single value as fixed text.
                        SetComparisionOperation(comparisionExpressionNumber.Take(comparisionExpressionNumber.Length - 1).ToArray());
                    }
                    else
                    {
                        SetComparisionOperation(comparisionExpressionNumber);
                    }

                    // Widgets are laid out for comparisionExpressionNumber[0], "greater & equals".
                    // That is a single-value operator, so the single slider or the fixed label
                    // appears first.
                    _comparisionOperator.SetValue(1);
                    SetLongAttributeValues(rMin, rMax, comparisionExpressionNumber[0]);
                    _comparisionOperator.OnValueChanged += i =>
                        SetLongAttributeValues(rMin, rMax, comparisionExpressionNumber[i]);
                    break;
                }
                case "DECIMAL":
                {
                    _singleSliderInputField.contentType = TMP_InputField.ContentType.DecimalNumber;

                    var rMin = Convert.ToSingle(filterAttribute.Range.Min);
                    var rMax = Convert.ToSingle(filterAttribute.Range.Max);
                    if (Math.Abs(rMin - rMax) < 0.5)
                    {
                        _valueText.text = rMin.ToString(CultureInfo.InvariantCulture);
                        SetComparisionOperation(comparisionExpressionNumber.Take(comparisionExpressionNumber.Length - 1).ToArray());
                    }
                    else
                    {
                        SetComparisionOperation(comparisionExpressionNumber);
                    }

                    _comparisionOperator.SetValue(1);
                    SetDecimalAttributeValues(rMin, rMax, comparisionExpressionNumber[0]);
                    _comparisionOperator.OnValueChanged += i => SetDecimalAttributeValues(rMin, rMax, comparisionExpressionNumber[i]);
                    break;
                }
                case "DATETIME":
                {
                    _singleSliderInputField.contentType = TMP_InputField.ContentType.IntegerNumber;
                    _inputFieldSlider.wholeNumbers = true;
                    // Dates are edited as whole years, from the year of Range.Min to the year of
                    // Range.Max.
                    var rMin = ((DateTime)filterAttribute.Range.Min).Year;
                    var rMax = ((DateTime)filterAttribute.Range.Max).Year;
                    if (Math.Abs(rMin - rMax) < 0.5)
                    {
                        _valueText.text = rMin.ToString(CultureInfo.InvariantCulture);
                        SetComparisionOperation(comparisionExpressionNumber.Take(comparisionExpressionNumber.Length - 1).ToArray());
                    }
                    else
                    {
                        SetComparisionOperation(comparisionExpressionNumber);
                    }

                    _comparisionOperator.SetValue(1);
                    SetDecimalAttributeValues(rMin, rMax, comparisionExpressionNumber[0]);
                    _comparisionOperator.OnValueChanged += i =>
                        SetDecimalAttributeValues(rMin, rMax, comparisionExpressionNumber[i]);
                    break;
                }

                case "BOOLEAN":
                    // BOOLEAN shows only the True/False list; no value widget is revealed.
                    SetComparisionOperation(booleanValue);
                    _valueRangeSliderContainer.gameObject.SetActive(false);
                    _valueDropdown.gameObject.SetActive(false);
                    break;

                default:
                    Debug.LogError("Unhandled Type! " + filterAttribute.Value.GetType());
                    break;
            }
            
            FilterRowUpdated?.Invoke();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// First step of every layout: hides all value widgets, shows the operator dropdown with
        /// the given options after Sort, and preselects valueToSet at the index GetIndex reports.
        /// Callers reveal the value widget they need afterwards, so calling this after them would
        /// hide that widget again.
        /// </summary>
        private void SetComparisionOperation(string[] comparisionExpression, string valueToSet=null)
        {
            _valueRangeSliderContainer.gameObject.SetActive(false);
            _valueText.gameObject.SetActive(false);
            _valueDropdown.gameObject.SetActive(false);
            _inputFieldSliderContainer.gameObject.SetActive(false);
            _comparisionOperator.gameObject.SetActive(true);
            comparisionExpression.Sort();
            _comparisionOperator.SetOptions(comparisionExpression);
            if (valueToSet != null)
            {
                _comparisionOperator.SetValue(comparisionExpression.GetIndex(valueToSet));
            }
        }
          
        /// <summary>
        /// Fills the value dropdown with each element's ToString text, sorted with the default
        /// string comparer. valueToSet is preselected by its position in that sorted list. Of the
        /// value widgets, only the dropdown stays visible.
        /// </summary>
        private void SetStringAttributeValues(dynamic filterAttribute, string valueToSet=null)
        {
            _valueRangeSliderContainer.gameObject.SetActive(false);
            _valueText.gameObject.SetActive(false);
            _valueDropdown.gameObject.SetActive(true);  
            _inputFieldSliderContainer.gameObject.SetActive(false);
            List<string> strCollection = new();
            foreach (var str in filterAttribute)
            {
                strCollection.Add(str.ToString());
            }
            strCollection.Sort();
            _valueDropdown.SetOptions(strCollection);
            if (valueToSet != null)
            {
                int index = strCollection.ToArray().GetIndex(valueToSet);
                _valueDropdown.SetValue(index);
            }
        }

        /// <summary>
        /// Lays out value widgets for a DECIMAL or DATETIME row and the chosen operator label.
        /// "range" shows the two-handle slider with "&lt;" and "&lt;=" bound operators. Any other
        /// label shows fixed text when min and max differ by less than 0.1, and otherwise the
        /// single slider bounded to min..max. valueToSet, when given, is a two-element
        /// QueryParameterDto array for "range" and a number otherwise.
        /// </summary>
        private void SetDecimalAttributeValues(float min,float max, string comparisionOperator, dynamic valueToSet=null)
        {
            if (string.Equals(comparisionOperator, "range"))
            {
                string[] comparisionExpressionBetween = { "<", "<=" };
                _valueDropdown.gameObject.SetActive(false);
                _inputFieldSliderContainer.gameObject.SetActive(false);
                _valueRangeSliderContainer.gameObject.SetActive(true);

                // A non-zero SliderSetValue from an earlier store seeds the lower handle: a single
                // slider left at 30 becomes a 30..max range after switching to "range". A range
                // slider whose MinValue is still 0 is initialized first.
                if (SliderSetValue != 0)
                {
                    if (_valueRangeSlider.MinValue == 0)
                    {
                        _valueRangeSlider.Init(new FloatRange(min, max), new FloatRange(SliderSetValue, max));
                    }
                    else
                    {
                        _valueRangeSlider.SetCurrentValue(new FloatRange(SliderSetValue, max));
                    }
                }
                else
                {
                    _valueRangeSlider.Init(new FloatRange(min, max));
                }
                comparisionExpressionBetween.Sort();
                _rangeOperators[0].SetOptions(comparisionExpressionBetween);
                _rangeOperators[1].SetOptions(comparisionExpressionBetween);
                // The upper-bound dropdown starts on option 1 and the lower-bound dropdown keeps
                // its current option, unless valueToSet sets both.
                _rangeOperators[1].SetValue(1);
                _valueRangeSlider.SetHandleValueHidden(true);

                if (valueToSet != null)
                {
                    QueryParameterDto[] valueToSetConverted = valueToSet;
                    // Preloads both handles from the stored sides' values and selects each side's
                    // operator in the bound list.
                    _valueRangeSlider.SetCurrentValue(new FloatRange(Convert.ToSingle(valueToSetConverted[0].Value), Convert.ToSingle(valueToSetConverted[1].Value)));
                    _rangeOperators[0].SetValue(comparisionExpressionBetween.GetIndex(valueToSetConverted[0].ComparisonOperator));
                    _rangeOperators[1].SetValue(comparisionExpressionBetween.GetIndex(valueToSetConverted[1].ComparisonOperator));
                }
                
            }
            else
            {
                if (Math.Abs(min-max) < 0.1)
                {
                    _valueText.gameObject.SetActive(true);
                    _valueText.text = min.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    _valueDropdown.gameObject.SetActive(false);
                    _valueText.gameObject.SetActive(false);
                    _inputFieldSliderContainer.gameObject.SetActive(true);
                    _valueRangeSliderContainer.gameObject.SetActive(false);

                    // With an earlier value and a slider whose minValue is still 0, bounds and
                    // value are restored; a range from at most 0 to at most 1 allows fractions.
                    if (SliderSetValue != 0)
                    {
                        if (_inputFieldSlider.minValue == 0)
                        {
                            _inputFieldSlider.minValue = min;
                            _inputFieldSlider.maxValue = max;
                            _inputFieldSlider.value = SliderSetValue;
                            if (min <= 0 && max <= 1)
                            {
                                _inputFieldSlider.wholeNumbers = false;
                            }
                        }
                        else
                        {
                            _valueRangeSlider.SetCurrentValue(new FloatRange(SliderSetValue, max));
                        }
                    }
                    else
                    {
                        // Without an earlier value only the bounds are set; a range starting at or
                        // below 0 and ending at or below 2, such as 0..1.5, allows fractions.
                        _inputFieldSlider.minValue = min;
                        _inputFieldSlider.maxValue = max;
                        if (min <= 0 && max <= 2)
                        {
                            _inputFieldSlider.wholeNumbers = false;
                        }
                    }
                    if (valueToSet != null)
                    {
                        // A preset number overrides the value the slider was given above.
                        var valueToSetConverted = Convert.ToSingle(valueToSet);
                        _inputFieldSlider.value = valueToSetConverted;
                        if (min <= 0 && max <= 2)
                        {
                            _inputFieldSlider.wholeNumbers = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LONG counterpart of SetDecimalAttributeValues with the same range, fixed-text and slider
        /// choices. Range presets are converted through Int64. The single slider is switched to
        /// whole numbers when it is bounded without an earlier value or given a preset.
        /// </summary>
        private void SetLongAttributeValues(long min, long max, string comparisionOperator, dynamic valueToSet=null)
        {
            if (string.Equals(comparisionOperator, "range"))
            {
                string[] comparisionExpressionBetween = { "<", "<=" };
                _valueDropdown.gameObject.SetActive(false);
                _inputFieldSliderContainer.gameObject.SetActive(false);
                _valueRangeSliderContainer.gameObject.SetActive(true);

                if (SliderSetValue != 0)
                {
                    if (_valueRangeSlider.MinValue == 0)
                    {
                        _valueRangeSlider.Init(new FloatRange(min, max), new FloatRange(SliderSetValue, max));
                    }
                    else
                    {
                        _valueRangeSlider.SetCurrentValue(new FloatRange(SliderSetValue, max));
                    }
                }
                else
                {
                    _valueRangeSlider.Init(new FloatRange(min, max));
                }
                comparisionExpressionBetween.Sort();
                _rangeOperators[0].SetOptions(comparisionExpressionBetween);
                _rangeOperators[1].SetOptions(comparisionExpressionBetween);
                _rangeOperators[1].SetValue(1);
                _valueRangeSlider.SetHandleValueHidden(true);
                if (valueToSet != null)
                {
                    QueryParameterDto[] valueToSetConverted = valueToSet;
                    _valueRangeSlider.SetCurrentValue(new FloatRange(Convert.ToInt64(valueToSetConverted[0].Value), Convert.ToInt64(valueToSetConverted[1].Value)));
                    _rangeOperators[0].SetValue(comparisionExpressionBetween.GetIndex(valueToSetConverted[0].ComparisonOperator));
                    _rangeOperators[1].SetValue(comparisionExpressionBetween.GetIndex(valueToSetConverted[1].ComparisonOperator));
                }
            }
            else
            {
                // For long bounds this holds only when min equals max.
                if (Math.Abs(min - max) < 0.1)
                {
                    _valueText.gameObject.SetActive(true);
                    _valueText.text = min.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    _valueDropdown.gameObject.SetActive(false);
                    _valueText.gameObject.SetActive(false);
                    _inputFieldSliderContainer.gameObject.SetActive(true);
                    _valueRangeSliderContainer.gameObject.SetActive(false);
                    if (SliderSetValue != 0)
                    {
                        if (_inputFieldSlider.minValue == 0)
                        {
                            _inputFieldSlider.minValue = min;
                            _inputFieldSlider.maxValue = max;
                            _inputFieldSlider.value = SliderSetValue;
                            if (min <= 0 && max <= 1)
                            {
                                _inputFieldSlider.wholeNumbers = true;
                            }
                        }
                        else
                        {
                            _valueRangeSlider.SetCurrentValue(new FloatRange(SliderSetValue, max));
                        }
                    }
                    else
                    {
                        _inputFieldSlider.minValue = min;
                        _inputFieldSlider.maxValue = max;
                        _inputFieldSlider.wholeNumbers = true;
                    }

                    if (valueToSet != null)
                    {
                        var valueToSetConverted = Convert.ToInt64(valueToSet);
                        _inputFieldSlider.value = valueToSetConverted;
                        _inputFieldSlider.wholeNumbers = true;
                    }
                }
              
            }
           
        }
        /// <summary>
        /// Turns the row's controls on or off: the comparison and range operator dropdowns,
        /// whichever value widget is visible (checked in the order dropdown, range slider, single
        /// slider) and the delete button if it is visible. The logical operator dropdown is not
        /// touched. FilterRowUpdated is raised before _rowIsEnabled changes, and the new flag
        /// reaches the stored FilterQuery only at the next store.
        /// </summary>
        public void DisablingParameters(bool isEnabled)
        {
            _comparisionOperator.IsInteractable = isEnabled;
            foreach (var searchableDropdown in _rangeOperators)
            {
                searchableDropdown.IsInteractable = isEnabled;
            }
            if (_valueDropdown.isActiveAndEnabled)
            {
                _valueDropdown.IsInteractable = isEnabled;
            }
            else if (_valueRangeSlider.isActiveAndEnabled)
            {
                _valueRangeSlider.Interactible = isEnabled;
            }
            else if (_inputFieldSlider.isActiveAndEnabled)
            {
                _inputFieldSlider.interactable = isEnabled;
                _singleSliderInputField.interactable = isEnabled;
            }

            if (_deleteFilterRowButton.isActiveAndEnabled)
            {
                _deleteFilterRowButton.interactable = isEnabled;
            }
            FilterRowUpdated?.Invoke();
            _rowIsEnabled = isEnabled;
        }
        
        /// <summary>
        /// Handles a delete click. It removes the button's runtime listeners so later clicks raise
        /// nothing, hands the GameObject to FilterRowDelete, then raises FilterRowUpdated. This
        /// method does not remove the row's entry from the parent SubQuery.
        /// </summary>
        private void DeleteFilterRow()
        {
            _deleteFilterRowButton.onClick.RemoveAllListeners();
            FilterRowDelete?.Invoke(gameObject);
            FilterRowUpdated?.Invoke();
        }

        #endregion
    
    }
}
