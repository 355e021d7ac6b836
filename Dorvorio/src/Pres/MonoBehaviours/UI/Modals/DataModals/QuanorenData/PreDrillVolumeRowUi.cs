/*
 * A table row that shows a pre-drill volume's Name, Mboe and Cos strings and styles all three as
 * menu text.
 */
using TMPro;
using UnityEngine;
using static Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Licence.QuanorennLicenceModel;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData
{
    public class PreDrillVolumeRowUi : MonoBehaviour
    {
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        [SerializeField] private TMP_Text _nameLabel, _mboeText, _cosText;

        public PreDrillVolumeRowUi Init(PreDrillVolume model)
        {
            // Names the GameObject after the row values; for example Name "A", Mboe "5" and Cos
            // "40" give "A, 5, 40".
            gameObject.name = string.Join(", ", new string[] { model.Name, model.Mboe, model.Cos });
            _nameLabel.text = model.Name;
            _mboeText.text = model.Mboe;
            _cosText.text = model.Cos;

            RectTr.SetAsLastSibling();

            ComponentStyling.StyleText(_cosText, TextType.Menu);
            SetTheme(null);
            return this;
        }

        /// <summary>
        /// The style argument is never read, which is why Init can pass null.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            ComponentStyling.StyleText(new[] { _nameLabel, _mboeText, _cosText }, TextType.Menu);
        }
    }
}
