/*
 * Binds one AttributeColorItemUiModel to a button row. Init puts the attribute name into the text
 * of the button's first child, keeps the model, and wires the click so it invokes the model's
 * AttributeSelected callback with that name. Theme styling runs only on the first Init of an
 * instance. Init removes its click listener before adding it again, so repeated Init calls keep a
 * single listener per button.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    public class AttributeColorListItem : TableViewRow<AttributeColorItemUiModel>
    {
        public Button ColorableAttribute;
        private bool _baseInited;

        private AttributeColorItemUiModel _attributeColorItemModel;

        private void BaseInit()
        {
            if (_baseInited) return;
            _baseInited = true;
            SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
        }

        public override void Init(AttributeColorItemUiModel data)
        {
            BaseInit();
            Clear();
            ColorableAttribute.transform.GetChild(0).GetComponent<TMP_Text>().text = data.AttributeName;
            _attributeColorItemModel = data;

            ColorableAttribute.onClick.AddListener(GetColorAttributes);
        }

        private void Clear()
        {
            ColorableAttribute.onClick.RemoveListener(GetColorAttributes);
        }

        private void GetColorAttributes()
        {
            _attributeColorItemModel.AttributeSelected?.Invoke(_attributeColorItemModel.AttributeName);
        }

        public override void SetTheme(IUiStyle style)
        {
            ColorableAttribute.StyleButton(style, SelectableStyle.Standard);
        }
    }
}
