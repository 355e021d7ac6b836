using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// A button naming a map object, with its symbol; clicking it moves the camera to the object
    /// when the object is loaded.
    /// </summary>
    public class MapObjectIdentifierButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _icon;

        private RectTransform _rectTr;

        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        public void Init(IMapObjectIdentifier identifier)
        {
            _label.text = identifier.NameRef;
            _icon.sprite = identifier.Sprite;

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                identifier.TryRefreshReference();
                if (identifier.Reference != null)
                    CameraManager.Instance.FocusMapObject(identifier.Reference);
            });
        }
    }
}
