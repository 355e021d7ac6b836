/*
 * A list item showing one prospect or discovery name with an icon, themed from the current
 * application style when it is created.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData
{
    public class ProspectOrDiscoveryItemUi : MonoBehaviour
    {
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _label;

        public ProspectOrDiscoveryItemUi Init(string objectName)
        {
            gameObject.name = objectName;
            _label.text = objectName;
            // Moving to the last sibling puts each new item after those already created, so items
            // appear in the order Init was called.
            RectTr.SetAsLastSibling();
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _icon.color = style.IconColor.Alpha(0.8f);
            ComponentStyling.StyleTextKeepSize(_label);
        }
    }
}
