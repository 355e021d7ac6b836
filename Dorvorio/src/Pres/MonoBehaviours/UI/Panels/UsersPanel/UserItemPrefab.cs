/*
 * Fills one list row with a picture, a name and a second line, then styles its texts. A missing
 * picture or an empty second line hides that part of the row. Init applies the current theme
 * itself, and SetTheme can be called again later to restyle the row.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel
{
    /// <summary>
    /// A user (or company) shown with picture, name and a second line such as the e-mail address.
    /// </summary>
    public class UserItemPrefab : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _secondaryInfo;

        public void Init(Sprite image, string name, string secondaryInfo)
        {
            _image.sprite = image;
            // A null sprite hides the image object, so the row shows no empty picture frame.
            _image.gameObject.SetActive(image != null);
            _name.text = name;
            _secondaryInfo.text = secondaryInfo;
            // A null or empty second line hides its text object, so a user without an e-mail shows
            // the name alone.
            _secondaryInfo.gameObject.SetActive(!string.IsNullOrEmpty(secondaryInfo));
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            _name.StyleText();
            _secondaryInfo.StyleText(TextType.SmallLabel);
        }
    }
}
