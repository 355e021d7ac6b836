using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.ColorLegends
{
    /// <summary>
    /// A button naming one layer, with its data type icon, that tints the colour legend by that
    /// layer.
    /// </summary>
    public class LayerTintButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _label;

        public Button Button => _button;

        /// <summary>
        /// Replaces the click action of the button's previous use.
        /// </summary>
        public void Init(Action onClick, Sprite icon, string layerName)
        {
            _icon.sprite = icon;
            _label.text = layerName;
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => onClick());
        }
    }
}
