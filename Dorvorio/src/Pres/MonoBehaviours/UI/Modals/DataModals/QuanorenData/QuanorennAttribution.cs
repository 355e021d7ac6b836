using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.WebGlUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData
{
    /// <summary>
    /// Credits Quanorenn E&amp;P Consulting as the data source: a link to its website, the
    /// disclaimer and a contact link. The links work once InitLinks has given their addresses.
    /// </summary>
    public class QuanorennAttribution : MonoBehaviour
    {
        [SerializeField] private Button _websiteButton;
        [SerializeField] private Button _contactButton;
        [SerializeField] private TMP_Text _disclaimerText;
        [SerializeField] private TMP_Text[] _text;

        /// <summary>
        /// Sets whether the links can be clicked before their addresses are known.
        /// </summary>
        public void InitBase(bool linksInteractable)
        {
            _websiteButton.interactable = linksInteractable;
            _contactButton.interactable = linksInteractable;
        }

        public void InitLinks(string websiteUrl, string disclaimer, string contactMail)
        {
            _websiteButton.OpenURLOnClick(websiteUrl);
            _contactButton.OpenURLOnClick("mailto:" + contactMail);
            _websiteButton.interactable = true;
            _contactButton.interactable = true;
            _disclaimerText.text = disclaimer;
        }

        public void SetTheme(IUiStyle style)
        {
            _websiteButton.StyleLink(_websiteButton.GetComponentInChildren<TMP_Text>(), style);
            _contactButton.StyleLink(_contactButton.GetComponentInChildren<TMP_Text>(), style);
            _disclaimerText.StyleText();
            _text.StyleText();
        }
    }
}
