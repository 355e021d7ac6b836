using Dorvorio.Models.Colors;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme
{
    /// <summary>
    /// The reorderable rows of a colour section's mappings, one ColorSectionSubOption each.
    /// </summary>
    public class SubOptionLayout : AbstractRearrangableLayout<ColorMapping, ColorSectionSubOption>
    {
        protected override ColorSectionSubOption InitUi(ColorSectionSubOption ui, ColorMapping item) => ui.Init(item);

        public void SetTheme(IUiStyle style)
        {
            foreach (var item in LayoutUiItems)
                item.SetTheme(style);
        }
    }
}
