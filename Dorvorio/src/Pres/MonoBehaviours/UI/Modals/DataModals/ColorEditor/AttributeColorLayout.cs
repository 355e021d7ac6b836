/*
 * Passes attribute row models to the shared table layout base, which builds AttributeColorListItem
 * rows from them; every row gets the same fixed height of 24.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Components;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    public class AttributeColorLayout : AbstractTableViewLayout<AttributeColorItemUiModel, AttributeColorListItem>
    {
        public void InitLayout(IEnumerable<AttributeColorItemUiModel> attributeName)
        {
            SetLayout(attributeName);
        }

        protected override float GetRowHeight(int index)
        {
            return 24f;
        }
    }
}
