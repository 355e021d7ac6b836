/*
 * A single provider row in the attribution modal. Init attaches a click handler that opens Url and
 * styles the name label. Url is read at click time, so a value set after Init is still used.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Attributions
{
    using UnityEngine;

    public class DataProviderAttributionPrefab : MonoBehaviour
    {
        [SerializeField]
        private Image _logo;
        [SerializeField]
        private TMPro.TMP_Text _name;
        [SerializeField]
        private Button _btn;

        public string Url;

        public void Init()
        {
            _btn.onClick.AddListener(() => { Application.OpenURL(Url); });
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            _name.StyleText(TextType.SmallLabel);
        }
    }
}
