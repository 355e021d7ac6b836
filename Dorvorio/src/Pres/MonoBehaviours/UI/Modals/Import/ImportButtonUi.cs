/*
 * Wraps one choice button in the import modal. A hover controller fades a side arrow in and out,
 * and each click is passed to the public OnClick delegate. SetTheme styles the button's icon,
 * arrow and three texts. InitButton must run before hover or clicks are used.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import
{
    public class ImportButtonUi : HoverActionController
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private TMP_Text _header;
        [SerializeField]
        private TMP_Text _filetypesText;
        [SerializeField]
        private TMP_Text _description;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Image _arrow;

        [SerializeField]
        private FadeableElement _arrowFader;

        public Action OnClick;

        public void InitButton ()
        {
            // The lambda reads OnClick at click time, so the delegate can be assigned after
            // InitButton, as ImportModal does.
            _button.onClick.AddListener(() => OnClick?.Invoke());
            // The arrow fader's Show and Hide go in as the two hover actions, each paired with the
            // number beside it.
            Init(_arrowFader.Show, 0, _arrowFader.Hide, 0.2f);
            // Forces the arrow hidden at start, whatever state the fader was in.
            _arrowFader.HideImmediate();
        }

        public void SetTheme (IUiStyle style)
        {
            // Colors come from the fixed Dark selectable style; the style argument is not read
            // here.
            ComponentStyling.SetSelectableColors(_button, SelectableStyle.Dark, _icon, _arrow, _header, _filetypesText,
                _description);

            TMP_Text[] texts = { _header, _filetypesText, _description };

            foreach (TMP_Text t in texts)
            {
                ComponentStyling.StyleTextKeepSize(t);
            }
        }
    }
}
