/*
 * Holds one attribute name for a list row and an optional callback that receives the name on
 * selection.
 */
using System;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    public class AttributeColorItemUiModel
    {
        public string AttributeName { get; set; }
        public Action<string> AttributeSelected { get; set; }

        public AttributeColorItemUiModel(string name)
        {
            AttributeName = name;
        }
    }
}
