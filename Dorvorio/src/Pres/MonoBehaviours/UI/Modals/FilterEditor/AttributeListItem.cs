/*
 * Renders one selectable attribute row whose toggle adds or removes the attribute through the
 * model's OnAdd and OnDelete callbacks. For JOIN attributes, a second toggle expands a list of the
 * joined attributes' names, parsed from the attribute's JArray value, and mirrors that state into
 * the model's ViewAttributeParameter. The row also listens to FilterRowInitializer's static delete
 * event to untick itself when its filter row is removed elsewhere.
 */
using System;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    public class AttributeListItem : MonoBehaviour
    {
        private RectTransform _rectTr;
        [Header("Filter Components")]
        [SerializeField] private TMP_Text _filterAttributeName;
        [FormerlySerializedAs("_filterAttributeButton")]
        [SerializeField] private Toggle _filterAttributeToggle;
        [SerializeField] private RectTransform _complexValueContainer;

        public AttributeListItemModel Attribute;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Toggle _openScrollRect;
        public bool IsOpenScrollRect;
        bool _isInitialized = false;
        /// <summary>
        /// Guarded to run only once per instance. Clear removes earlier listeners and the static
        /// subscription so nothing gets attached twice.
        /// </summary>
        private void InitBase(AttributeListItemModel attribute)
        {
            if (_isInitialized) return;
            Clear();
            _complexValueContainer.gameObject.SetActive(false);
            _openScrollRect.gameObject.SetActive(false);
            Attribute = attribute;
            _openScrollRect.isOn = false;
            _filterAttributeName.text = Attribute.Attribute.Name;
            // Both toggles are reset before their listeners are added, so setup never calls OnAdd
            // or OnDelete.
            _filterAttributeToggle.isOn = false;
            Attribute.NewDataType = false;
            IsOpenScrollRect = false;
            _isInitialized = true;
            _filterAttributeToggle.onValueChanged.AddListener(AddRemoveButtonTriggered);
            // Only JOIN attributes show the expand toggle and get its handler.
            if (Attribute.Attribute.Operation == "JOIN")
            {
                _openScrollRect.gameObject.SetActive(true);
                _openScrollRect.onValueChanged.AddListener(PopulateScrollRect);
            }
            // This static event keeps a reference to the row, so OnDestroy must unsubscribe.
            FilterRowInitializer.OnDeleteFilterRowParentClicked += UpdateFilterAttributeToggle;
        }

        public void Init(AttributeListItemModel attribute)
        {
            InitBase(attribute);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            // Each row holds at most one theme handler, removed again in OnDestroy.
            ApplicationSettings.OnSetTheme -= OnThemeSet;
            ApplicationSettings.OnSetTheme += OnThemeSet;
        }

        private void OnThemeSet(ITheme theme) => SetTheme(theme.UiStyle);

        private void OnDestroy()
        {
            ApplicationSettings.OnSetTheme -= OnThemeSet;
            FilterRowInitializer.OnDeleteFilterRowParentClicked -= UpdateFilterAttributeToggle;
        }

        private void SetTheme(IUiStyle style)
        {
            _openScrollRect.SetSelectableColors(SelectableStyle.Icon);
            _text.StyleText();
            _filterAttributeName.StyleText();
        }

        /// <summary>
        /// The model's OnAdd and OnDelete must be assigned before the user clicks. Deletion is
        /// keyed by the model's FilterRowId.
        /// </summary>
        private void AddRemoveButtonTriggered(bool value)
        {
            if (value)
                Attribute.OnAdd(Attribute);
            else
                Attribute.OnDelete(Attribute.FilterRowId);
        }

        private void PopulateScrollRect(bool value)
        {
            IsOpenScrollRect = value;
            // The arrow turns to -180 degrees when expanded and back to 0 when collapsed.
            _openScrollRect.transform.DORotate(new Vector3(0f, 0f, IsOpenScrollRect ? -180 : 0),
                0.1f, RotateMode.Fast);
            Attribute.ViewAttributeParameter.Value = IsOpenScrollRect;
            if (IsOpenScrollRect)
            {
                ActivateScrollRect();
                return;
            }

            DeactivateScrollRect();
        }

        private void ActivateScrollRect()
        {
            _complexValueContainer.gameObject.SetActive(true);
            PopulateTextItems();
        }
        
        private void DeactivateScrollRect()
        {
            _complexValueContainer.gameObject.SetActive(false);
            // The _text template stays hidden; only its clones show names.
            _text.gameObject.SetActive(false);
            DestroyTextItems();
        }
        
        private void PopulateTextItems()
        {
            // A JOIN attribute's value must be a JArray whose elements deserialize to
            // FilterAttribute. A null name shows as an empty label.
            var value = (JArray)Attribute.Attribute.Value;
            foreach (var item in value.ToArray())
            {
                var attr = item.ToObject<FilterAttribute>();
                var textItem = Instantiate(_text, _complexValueContainer);
                textItem.text = attr.Name ?? "";
                textItem.gameObject.SetActive(true);
            }
        }
        
        private void DestroyTextItems()
        {
            // Every child except index 0 is destroyed, at the end of the frame as Unity's Destroy
            // does.
            for (int i = 1; i < _complexValueContainer.childCount; i++)
            {
                Destroy(_complexValueContainer.GetChild(i).gameObject);
            }
        }

        public void TriggerAddButton()
        {
            // Switching the toggle on runs AddRemoveButtonTriggered and so OnAdd, but only if the
            // toggle was off.
            _filterAttributeToggle.isOn = true;
        }

        /// <summary>
        /// Only the row whose FilterRowId matches unticks. Setting isOn to false then runs
        /// AddRemoveButtonTriggered, which calls OnDelete with that same id.
        /// </summary>
        private void UpdateFilterAttributeToggle(Guid obj)
        {
            if (obj == Attribute.FilterRowId)
                _filterAttributeToggle.isOn = false;
        }

        private void Clear()
        {
            Attribute = null;
            FilterRowInitializer.OnDeleteFilterRowParentClicked -= UpdateFilterAttributeToggle;
            _openScrollRect.onValueChanged.RemoveAllListeners();
            _filterAttributeToggle.onValueChanged.RemoveAllListeners();
        }
    }
}
