using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Presentations
{
    /// <summary>
    /// The choices of how a slide's background image fits the screen, one previewing item each.
    /// </summary>
    public class SlideImageFitSelection : AbstractListSelectionInput<ImageFitSetting, SlideImageFitItem>
    {
        [SerializeField] private SlideImageFitItem _itemPrefab;

        public void SetLayout(params ImageFitSetting[] fits) => InitLayout(fits);

        protected override SlideImageFitItem GetAndInitUiItem(ImageFitSetting item)
        {
            return Instantiate(_itemPrefab, RectTr).Init(item);
        }
    }
}
