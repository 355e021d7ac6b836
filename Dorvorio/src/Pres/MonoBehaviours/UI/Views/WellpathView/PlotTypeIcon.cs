using System.Collections.Generic;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    /// <summary>
    /// The icon of a plot type with a count beside it; hidden when the count is 0.
    /// </summary>
    public class PlotTypeIcon : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _count;

        public void Init(int count)
        {
            _count.text = count.ToString();
            gameObject.SetActive(count > 0);
        }

        public void SetTheme(IUiStyle style)
        {
            _icon.color = style.IconColor;
            _count.StyleTextKeepSize();
        }

        public IEnumerable<Graphic> GetGraphics()
        {
            yield return _icon;
            yield return _count;
        }
    }
}
