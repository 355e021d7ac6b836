using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.MapObjectTaskbar
{
    /// <summary>
    /// The taskbar row of a map object's own view (e.g. its documents), under the main taskbar.
    /// It starts collapsed and collapses again when that view is left.
    /// </summary>
    public class ViewTaskbars : TaskbarBase
    {
        [SerializeField] private TMP_Text _title;

        public override float BaseHeight => 30;

        public void Init() => SetActive(false);

        public void Exit() => SetActive(false);

        public void SetTheme(IUiStyle style) => _title.StyleText(TextType.Regular);
    }
}
