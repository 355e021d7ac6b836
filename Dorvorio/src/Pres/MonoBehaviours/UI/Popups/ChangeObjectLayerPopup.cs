/*
 * Lets the user move one or more map objects of a single data type to another sublayer, with a
 * confirm step before the move. Init wires the buttons and the layer list once. Each use then
 * calls InitSingle or InitMultiple to set the data type and object count. The list may select only
 * one layer, and each selection change is handled a frame later, when the chosen layer is stored
 * and the labels and buttons are updated. The move button opens a confirm overlay, and confirming
 * passes the stored layer to OnMoveLayer, clears that callback and hides the popup, so a handler
 * serves one move only.
 */
using System;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class ChangeObjectLayerPopup : PopupPanel
    {
        [Space]
        [SerializeField] private TMP_Text   _moveLayerHeader;
        [SerializeField] private TMP_Text   _selectedLayerText;
        [SerializeField] private Button     _deselectLayerButton;
        [SerializeField] private Image      _dataTypeIcon;
        [SerializeField] private TMP_Text   _objectsSummaryText;
        [SerializeField] private Button     _moveButton;
        [SerializeField] private LayersLayout _layersInput;
        
        [Space]
        [SerializeField] private FadeableElement _confirmOverlayFader;
        [SerializeField] private TMP_Text        _confirmMoveSummaryText;
        [SerializeField] private Button          _confirmMoveButton;
        
        /// <summary>
        /// Handler that performs the move; Clear sets it to null, so it must be subscribed again
        /// after every InitSingle or InitMultiple call.
        /// </summary>
        public System.Action<IEditableSublayer> OnMoveLayer;
        

        private IEditableSublayer _selectedLayer;
        private DataType          _dataType;
        private int               _objectCount;
        
        /// <summary>
        /// Guards Init so that listeners are added only once, however often the popup is set up
        /// again.
        /// </summary>
        private bool           _baseInited;
        public override void Init()
        {
            if (_baseInited)
            {
                return;
            }

            _baseInited = true;
            
            _layersInput.SetSelectionType(SelectionType.Single);
            // The selection value is ignored; the refresh reads SelectedSubLayer later through
            // DirtySelectedLayer.
            _layersInput.OnSelectionChanged += _ => DirtySelectedLayer();
            
            _deselectLayerButton.onClick.AddListener(_layersInput.ClearSelection);
            _confirmMoveButton.onClick.AddListener(ConfirmMoveLayer);

            // The move button only shows the confirm overlay; nothing moves until the confirm
            // button calls ConfirmMoveLayer.
            _moveButton.onClick.AddListener(_confirmOverlayFader.Show);
            
            // Runs on every visibility change, showing or hiding, so each opening starts with no
            // overlay and an empty selection.
            WIsVisible.OnValueChanged += () =>
            {
                _confirmOverlayFader.HideImmediate();
                _layersInput.ClearSelection();
            };
        }

        public void InitSingle(MapObject mapObject)
        {
            InitMultiple(mapObject.DataType, 1);
            // Subscribed after InitMultiple on purpose: InitMultiple calls Clear, which would
            // remove a handler added earlier. The source sublayer is looked up from the object's
            // layer when the move is confirmed, not when the popup opens.
            OnMoveLayer += toLayer =>
            {
                var fromLayer = ContentManager.Instance.ContentFactory.GetSubLayerById(mapObject.Layer.ContentId);
                DataManager.Instance.MoveItemToNewSublayer(mapObject.ContentId, fromLayer, toLayer);
            };
        }

        public void InitMultiple(DataType restrictedDataType, int objectCount)
        {
            // Drops any handler and layer left from an earlier use, so callers of InitMultiple
            // must add their OnMoveLayer handler after this call.
            Clear();
            _dataType    = restrictedDataType;
            _objectCount = objectCount;
            _confirmOverlayFader.HideImmediate();
            
            // The layer list offers only the given data type, so only layers for that type can be
            // chosen.
            _layersInput.Init(new LayersLayout.Settings
            {
                ShowFavourite              = true,
                AvailableDataTypes         = new[]{restrictedDataType},
                RestrictDataTypeSelection  = true,
                RestrictedDataType         = restrictedDataType,
            });
            
            _moveLayerHeader.text = $"Move to layer:";
            _dataTypeIcon.sprite  = restrictedDataType.Sprite();
            // The count followed by the data type's name for that count, for example "3 " plus the
            // name that Name returns for 3.
            _objectsSummaryText.text = $"{objectCount} {restrictedDataType.Name(false, objectCount)}";
            
            // Starts with no selection, which shows the placeholder text and hides the deselect
            // and move buttons.
            OnSetSelectedLayer(null);
            SetThemeInherited(Startup.ApplicationSettings.Theme.UiStyle);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            ComponentStyling.StyleTextKeepSize(_moveLayerHeader, _selectedLayerText, _objectsSummaryText, _confirmMoveSummaryText);
            
            _deselectLayerButton.SetSelectableColors(SelectableStyle.Icon);
            _dataTypeIcon.color = style.IconColor;
            
            _confirmMoveButton.StyleSelectable(style, DropdownStyle.Regular);
            
            _layersInput.SetTheme(style);
            
            _moveButton.StyleSelectable(style, DropdownStyle.Regular);
            
            
            
            _confirmOverlayFader.GetComponent<Image>().color = style.UiDark;
        }
        
        /// <summary>
        /// Moves the refresh to the next frame through InputHandler under a fixed id, so
        /// SelectedSubLayer is read after the selection event has finished.
        /// </summary>
        private void DirtySelectedLayer() => InputHandler.Instance.CallNextFrameId("ChangeObjectLayerPopup_selection", RefreshSelectedLayer);

        private void RefreshSelectedLayer()
        {
            // Passes null when nothing is selected, which resets the popup to its unselected
            // state.
            OnSetSelectedLayer(_layersInput.SelectedSubLayer?.Layer);
        }

        private void OnSetSelectedLayer(IEditableSublayer layer)
        {
            var hasSelectedLayer = layer != null;
            _selectedLayer              = layer;
            _selectedLayerText.text     = hasSelectedLayer ? layer.Name : "-- select layer --";
            
            _deselectLayerButton.gameObject.SetActive(hasSelectedLayer);
            
            _moveButton.gameObject.SetActive(hasSelectedLayer);
            
            
            // Shown and hidden buttons change the popup's size, so the layout is rebuilt now and
            // not left until Unity's next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);

            
            // With no layer the confirm text is left as it was; the overlay cannot be reached
            // then, because the move button is hidden.
            if (!hasSelectedLayer)
            {
                return;
            }
            // For 3 objects and a layer named Roads this reads "Move 3 <type name> to layer:" and
            // then "Roads?" on the next line.
            _confirmMoveSummaryText.text = $"Move {_objectCount} {_dataType.Name(false, _objectCount)} to layer:\n" + _selectedLayer.Name + "?";
        }

        private void ConfirmMoveLayer()
        {
            OnMoveLayer?.Invoke(_selectedLayer);
            // Clearing after the call means the handler cannot run a second time if the popup is
            // opened again without a new Init call.
            Clear();
            
            SetVisibleForced(false);
        }

        /// <summary>
        /// Resets only the callback and the stored layer; labels and buttons are updated by
        /// OnSetSelectedLayer.
        /// </summary>
        private void Clear()
        {
            OnMoveLayer    = null;
            _selectedLayer = null;
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            Clear();
        }
    }
}
