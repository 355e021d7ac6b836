/*
 * Shows one row of a quick-load list for either a whole data source or a single sub-layer, and
 * loads that data when the row's button is pressed. InitDataSource or InitLayer stores one of the
 * two references, clears the other, then fills the icon and label. The nested layers container is
 * shown only for data source rows. Load uses whichever reference is set: a data source loads all
 * its sub-layers, while a sub-layer asks its parent source to load just itself.
 */
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.DataQuickLoader
{
    public class LayerQuickLoaderUi : MonoBehaviour
    {
        private RectTransform _rectTr;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _label;
        [Space]
        [SerializeField] private Button _loadButton;
        [SerializeField] private TMP_Text _loadButtonText;
        [Space]
        [SerializeField] private RectTransform _layersContainer;

        /// <summary>
        /// Fetched on first access and then kept in _rectTr.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        public RectTransform LayersContainer => _layersContainer;

        private DataSource _dataSource;
        private SubLayer _subLayer;

        public void InitDataSource(DataSource dataSource)
        {
            _dataSource = dataSource;
            _subLayer = null;
            InitBasics(dataSource.Icon, dataSource.Name, true);
        }

        public void InitLayer(SubLayer layer)
        {
            _dataSource = null;
            _subLayer = layer;
            InitBasics(layer.DataTypeInfo.Type.Sprite(), layer.Name, false);
        }

        private void InitBasics(Sprite sprite, string label, bool isMainLayer)
        {
            _icon.sprite = sprite;
            _label.text = label;
            _layersContainer.gameObject.SetActive(isMainLayer);
            
            // Clearing first keeps exactly one Load listener when the same row is initialized more
            // than once.
            _loadButton.onClick.RemoveAllListeners();
            _loadButton.onClick.AddListener(Load);
        }

        public void SetTheme(IUiStyle style)
        {
            _icon.StyleIcon(style);
            _label.StyleText();
            _loadButton.StyleButton(style);
        }
        
        private void Load()
        {
            // The data source is checked first; each Init method leaves only one of the two
            // references set, so at most one branch applies.
            if (_dataSource != null) _dataSource.LoadAndDrawData(_dataSource.SubLayers);
            else if (_subLayer != null) _subLayer.Parent.LoadAndDrawData(new[] { _subLayer });
            else Debug.LogError("Load() not possible. No reference to anything?");
        }
    }
}
