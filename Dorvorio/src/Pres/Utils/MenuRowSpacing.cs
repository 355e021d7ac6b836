using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A gap between menu rows, with or without a separator line.
    /// </summary>
    public class MenuRowSpacing : IMenuRow
    {
        public MenuRowType RowType => MenuRowType.Spacing;
        public string Label => string.Empty;
        public Sprite Icon => null;
        public MenuRowSpacingType SpacingType { get; }

        public MenuRowSpacing(MenuRowSpacingType spacingType)
        {
            SpacingType = spacingType;
        }
    }
}
