using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Styling;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using Michsky.UI.ModernUIPack;
using SLS.Widgets.Table;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Applies a theme's fonts, colours and sprites to UI components. Each UI class calls these
    /// from its SetTheme, which runs again on ApplicationSettings.OnSetTheme, so a theme switch
    /// restyles what is open. The overloads without a style argument use the active theme.
    /// </summary>
    public static class ComponentStyling
    {
        private const float ArrowRotationDuration = 0.2f;

        private static IUiStyle ActiveStyle => ApplicationSettings.Theme.UiStyle;

        #region Texts

        /// <summary>
        /// Font and size of the text type; the colour is the main font colour unless one is given.
        /// </summary>
        public static void StyleText(this TMP_Text text, TextType textType = TextType.Regular, Color? color = null)
        {
            StyleText(text, ActiveStyle, textType, color);
        }

        public static void StyleText(this IEnumerable<TMP_Text> texts, TextType textType = TextType.Regular, Color? color = null)
        {
            foreach (var text in texts)
                text.StyleText(textType, color);
        }

        /// <summary>
        /// The regular font and the main font colour, keeping the size laid out in the prefab.
        /// </summary>
        public static void StyleTextKeepSize(this TMP_Text text)
        {
            StyleTextKeepSize(text, ActiveStyle);
        }

        public static void StyleTextKeepSize(params TMP_Text[] texts)
        {
            foreach (var text in texts)
                text.StyleTextKeepSize();
        }

        public static void StyleTextKeepSize(this IEnumerable<TMP_Text> texts)
        {
            foreach (var text in texts)
                text.StyleTextKeepSize();
        }

        public static void StyleTextKeepSize(this Text text)
        {
            var style = ActiveStyle;
            text.font = style.RegularUiFont;
            text.color = style.UiMainFontColor;
        }

        public static void StyleTextCustomSize(this TMP_Text text, float fontSize)
        {
            StyleTextKeepSize(text, ActiveStyle);
            text.fontSize = fontSize;
        }

        private static void StyleText(TMP_Text text, IUiStyle style, TextType textType, Color? color)
        {
            var textStyle = style.TextStyling.Styles[textType];
            text.font = textStyle.Font;
            text.fontSize = textStyle.FontSize;
            text.color = color ?? style.UiMainFontColor;
        }

        private static void StyleTextKeepSize(TMP_Text text, IUiStyle style)
        {
            text.font = style.TextStyling.Styles[TextType.Regular].Font;
            text.color = style.UiMainFontColor;
        }

        private static void StyleChildTexts(Component component, IUiStyle style)
        {
            foreach (var text in component.GetComponentsInChildren<TMP_Text>(true))
                StyleTextKeepSize(text, style);
        }

        #endregion

        #region Selectable colours

        /// <summary>
        /// Gives the selectable the style's state colours. Extra graphics (icons, labels) follow the
        /// selectable's state with the style's content colours, through a
        /// MultiGraphicsColorTintSelectable; one already on the selectable gets the new colours.
        /// </summary>
        public static void SetSelectableColors(this Selectable selectable, SelectableStyle selectableStyle, params Graphic[] graphics)
        {
            SetSelectableColors(selectable, ActiveStyle, selectableStyle, graphics);
        }

        /// <summary>
        /// The given normal, highlighted and pressed colours; the selected colour is the
        /// highlighted one when asked, the normal one otherwise.
        /// </summary>
        public static void SetSelectableColorsCustom(this Selectable selectable, Color normal, Color highlighted, Color pressed,
            bool selectedAsHighlighted = false)
        {
            selectable.colors = Block(normal, highlighted, pressed, selectedAsHighlighted ? highlighted : normal);
        }

        /// <summary>
        /// State colours from one colour: lighter when highlighted, darker when pressed.
        /// </summary>
        public static void SetTintedSelectableColor(this Selectable selectable, Color color)
        {
            selectable.colors = Block(color, Color.Lerp(color, Color.white, 0.2f), Color.Lerp(color, Color.black, 0.2f), color);
        }

        /// <summary>
        /// A button-like control: the button fill sprite, Standard colours (Dark for Secondary) and
        /// its labels in the regular font.
        /// </summary>
        public static void StyleSelectable(this Selectable selectable, IUiStyle style, DropdownStyle dropdownStyle = DropdownStyle.Regular)
        {
            selectable.colors = GetColorBlock(style, ToSelectableStyle(dropdownStyle));
            SetSprite(selectable, style.UiElements.ButtonFill);
            StyleChildTexts(selectable, style);
        }

        /// <summary>
        /// The style's state colours and the labels in the regular font; with button set, the
        /// button also gets the button fill sprite.
        /// </summary>
        public static void StyleButton(this Button selectable, IUiStyle style, SelectableStyle selectableStyle = SelectableStyle.Standard,
            bool button = false)
        {
            SetSelectableColors(selectable, style, selectableStyle);
            if (button)
                SetSprite(selectable, style.UiElements.ButtonFill);
            StyleChildTexts(selectable, style);
        }

        /// <summary>
        /// The labels in the regular font and the other images in the icon colour.
        /// </summary>
        public static void StyleSubElements(this Selectable selectable, IUiStyle style)
        {
            StyleChildTexts(selectable, style);
            foreach (var image in selectable.GetComponentsInChildren<Image>(true))
            {
                if (image != selectable.targetGraphic)
                    image.color = style.IconColor;
            }
        }

        /// <summary>
        /// A link: the text in the regular font and the link colour, the button tinting toward the
        /// active colours.
        /// </summary>
        public static void StyleLink(this Button button, TMP_Text text, IUiStyle style)
        {
            StyleTextKeepSize(text, style);
            text.color = style.UiBlue;
            button.colors = Block(style.UiBlue, style.UiActivePrimary, style.UiActiveSecondary, style.UiBlue);
        }

        public static void SetSelectableFontFromTheme(this Selectable selectable, IUiStyle style)
        {
            foreach (var text in selectable.GetComponentsInChildren<TMP_Text>(true))
                text.font = style.RegularUiFontTmp;
            foreach (var text in selectable.GetComponentsInChildren<Text>(true))
                text.font = style.RegularUiFont;
        }

        public static void SetSelectableFontColor(this Selectable selectable, Color color)
        {
            foreach (var text in selectable.GetComponentsInChildren<TMP_Text>(true))
                text.color = color;
            foreach (var text in selectable.GetComponentsInChildren<Text>(true))
                text.color = color;
        }

        public static void SetButtonSprite(this Button button)
        {
            SetSprite(button, ActiveStyle.UiElements.ButtonFill);
        }

        private static void SetSelectableColors(Selectable selectable, IUiStyle style, SelectableStyle selectableStyle,
            params Graphic[] graphics)
        {
            var colors = GetColorBlock(style, selectableStyle);
            selectable.colors = colors;

            var tint = selectable.GetComponent<MultiGraphicsColorTintSelectable>();
            if (graphics.Length == 0 && (tint == null || tint.TintTargets == null))
                return;

            var contentColors = GetContentColorBlock(style, selectableStyle);
            if (graphics.Length == 0)
            {
                // Keeps the targets laid out in the prefab, recoloured.
                tint.TintTargets = tint.TintTargets
                    .Select(t => new TintTarget(t.Graphics, t.Graphics.Contains(selectable.targetGraphic) ? colors : contentColors))
                    .ToArray();
                return;
            }

            var targets = new List<TintTarget>();
            if (selectable.targetGraphic != null)
                targets.Add(new TintTarget(selectable.targetGraphic, colors));
            targets.Add(new TintTarget(graphics, contentColors));
            (tint != null ? tint : selectable.gameObject.AddComponent<MultiGraphicsColorTintSelectable>()).TintTargets = targets.ToArray();
        }

        private static SelectableStyle ToSelectableStyle(DropdownStyle dropdownStyle)
        {
            return dropdownStyle == DropdownStyle.Secondary ? SelectableStyle.Dark : SelectableStyle.Standard;
        }

        /// <summary>
        /// The background colours of each style.
        /// </summary>
        private static ColorBlock GetColorBlock(IUiStyle style, SelectableStyle selectableStyle)
        {
            switch (selectableStyle)
            {
                case SelectableStyle.Standard:
                    return Block(style.UiMedium, style.UiLight, style.UiActivePrimary, style.UiMedium);
                case SelectableStyle.Dark:
                    return Block(style.UiDark, style.UiMediumDark, style.UiActivePrimary, style.UiDark);
                case SelectableStyle.Icon:
                    return Block(style.IconColor, style.UiActivePrimary, style.UiActiveSecondary, style.IconColor);
                case SelectableStyle.ListItem:
                    return Block(Color.clear, style.UiMedium, style.UiActivePrimary, style.UiMediumDark);
                case SelectableStyle.Active:
                case SelectableStyle.Selected:
                case SelectableStyle.Highlight:
                case SelectableStyle.On:
                    return Block(style.UiActivePrimary, style.UiActiveSecondary, style.UiActiveSecondary, style.UiActivePrimary);
                case SelectableStyle.InvalidLink:
                    var dimmed = style.UiMainFontColor.Alpha(0.5f);
                    return Block(dimmed, dimmed, dimmed, dimmed);
                default:
                    return Block(style.UiMediumDark, style.UiMedium, style.UiActivePrimary, style.UiMediumDark);
            }
        }

        /// <summary>
        /// The colours of the icons and labels on a selectable of each style.
        /// </summary>
        private static ColorBlock GetContentColorBlock(IUiStyle style, SelectableStyle selectableStyle)
        {
            switch (selectableStyle)
            {
                case SelectableStyle.Icon:
                    return GetColorBlock(style, selectableStyle);
                case SelectableStyle.Active:
                case SelectableStyle.Selected:
                case SelectableStyle.Highlight:
                case SelectableStyle.On:
                    return Block(style.UiActiveFontColor, style.UiActiveFontColor, style.UiActiveFontColor, style.UiActiveFontColor);
                case SelectableStyle.Off:
                case SelectableStyle.InvalidLink:
                    var dimmed = style.UiMainFontColor.Alpha(0.5f);
                    return Block(dimmed, dimmed, dimmed, dimmed);
                default:
                    return Block(style.UiMainFontColor, style.UiMainFontColor, style.UiActiveFontColor, style.UiMainFontColor);
            }
        }

        /// <summary>
        /// A colour block with the given state colours; disabled is the normal colour at half
        /// alpha.
        /// </summary>
        private static ColorBlock Block(Color normal, Color highlighted, Color pressed, Color selected)
        {
            var block = ColorBlock.defaultColorBlock;
            block.normalColor = normal;
            block.highlightedColor = highlighted;
            block.pressedColor = pressed;
            block.selectedColor = selected;
            block.disabledColor = normal.Alpha(normal.a * 0.5f);
            return block;
        }

        private static void SetSprite(Selectable selectable, Sprite sprite)
        {
            if (selectable.image != null)
                selectable.image.sprite = sprite;
        }

        #endregion

        #region Inputs

        /// <summary>
        /// Text and placeholder in the regular font; with background set, the field also gets the
        /// input fill sprite and dark state colours.
        /// </summary>
        public static void StyleInputField(this TMP_InputField inputField, IUiStyle style, bool background = true)
        {
            if (inputField.textComponent != null)
                StyleTextKeepSize(inputField.textComponent, style);
            StylePlaceholder(inputField.placeholder, style);
            if (background)
                StyleInputBackground(inputField, style);
        }

        public static void StyleInputField(this InputField inputField, IUiStyle style, bool background = true)
        {
            if (inputField.textComponent != null)
            {
                inputField.textComponent.font = style.RegularUiFont;
                inputField.textComponent.color = style.UiMainFontColor;
            }
            StylePlaceholder(inputField.placeholder, style);
            if (background)
                StyleInputBackground(inputField, style);
        }

        public static void StyleDropdown(this TMP_Dropdown dropdown, IUiStyle style, DropdownStyle dropdownStyle = DropdownStyle.Regular)
        {
            dropdown.colors = GetColorBlock(style, ToSelectableStyle(dropdownStyle));
            SetSprite(dropdown, style.UiElements.InputElementFill);
            StyleChildTexts(dropdown, style);
        }

        public static void StyleDropdown(this Dropdown dropdown, IUiStyle style, DropdownStyle dropdownStyle = DropdownStyle.Regular)
        {
            dropdown.colors = GetColorBlock(style, ToSelectableStyle(dropdownStyle));
            SetSprite(dropdown, style.UiElements.InputElementFill);
            foreach (var text in dropdown.GetComponentsInChildren<Text>(true))
            {
                text.font = style.RegularUiFont;
                text.color = style.UiMainFontColor;
            }
        }

        /// <summary>
        /// Replaces the options and selects the given one; the value change is announced.
        /// </summary>
        public static void SetOptions(this TMP_Dropdown dropdown, IEnumerable<string> options, int value = 0)
        {
            dropdown.ClearOptions();
            dropdown.AddOptions(options.ToList());
            dropdown.value = value;
            dropdown.RefreshShownValue();
        }

        public static void SetOptions(this Dropdown dropdown, IEnumerable<string> options, int value = 0)
        {
            dropdown.ClearOptions();
            dropdown.AddOptions(options.ToList());
            dropdown.value = value;
            dropdown.RefreshShownValue();
        }

        /// <summary>
        /// A checkbox: dark box, checkmark in the active colour, labels in the regular font.
        /// </summary>
        public static void StyleToggle(this Toggle toggle, IUiStyle style)
        {
            toggle.colors = GetColorBlock(style, SelectableStyle.Dark);
            if (toggle.graphic != null)
                toggle.graphic.color = style.UiActivePrimary;
            StyleChildTexts(toggle, style);
        }

        /// <summary>
        /// A toggle drawn as icons. The on-graphic takes the active colour (the icon colour when
        /// highlightOn is off), the toggle's own graphic the icon colour when tintOff is set, and
        /// iconColors gives the toggle the Icon state colours.
        /// </summary>
        public static void StyleIconToggle(this Toggle toggle, IUiStyle style, bool highlightOn = true, bool tintOff = true,
            bool iconColors = true)
        {
            if (toggle.graphic != null)
                toggle.graphic.color = highlightOn ? style.UiActivePrimary : style.IconColor;
            if (tintOff && toggle.targetGraphic != null && toggle.targetGraphic != toggle.graphic)
                toggle.targetGraphic.color = style.IconColor;
            if (iconColors)
                toggle.colors = GetColorBlock(style, SelectableStyle.Icon);
        }

        /// <summary>
        /// The handle tints from the light colour toward the active colours.
        /// </summary>
        public static void StyleSlider(this Slider slider, IUiStyle style)
        {
            slider.colors = Block(style.UiLight, style.UiActivePrimary, style.UiActiveSecondary, style.UiLight);
        }

        /// <summary>
        /// A range slider, whatever its component: its handles tint like a slider's, its value
        /// texts and fields take the regular font.
        /// </summary>
        public static void StyleRangeSlider(this Component rangeSlider, IUiStyle style)
        {
            foreach (var selectable in rangeSlider.GetComponentsInChildren<Selectable>(true))
            {
                if (selectable is TMP_InputField inputField)
                    inputField.StyleInputField(style);
                else
                    selectable.colors = Block(style.UiLight, style.UiActivePrimary, style.UiActiveSecondary, style.UiLight);
            }
            StyleChildTexts(rangeSlider, style);
        }

        public static void StyleScrollRect(this ScrollRect scrollRect, IUiStyle style)
        {
            foreach (var scrollbar in scrollRect.GetComponentsInChildren<Scrollbar>(true))
                StyleScrollbar(scrollbar, style);
        }

        public static void StyleColorPicker(this ColorPicker colorPicker, IUiStyle style)
        {
            StyleChildTexts(colorPicker, style);
            foreach (var inputField in colorPicker.GetComponentsInChildren<TMP_InputField>(true))
                inputField.StyleInputField(style);
        }

        private static void StylePlaceholder(Graphic placeholder, IUiStyle style)
        {
            if (placeholder == null)
                return;
            if (placeholder is TMP_Text text)
                StyleTextKeepSize(text, style);
            placeholder.color = style.UiMainFontColor.Alpha(0.5f);
        }

        private static void StyleInputBackground(Selectable inputField, IUiStyle style)
        {
            inputField.colors = GetColorBlock(style, SelectableStyle.Dark);
            SetSprite(inputField, style.UiElements.InputElementFill);
        }

        /// <summary>
        /// The track in the medium-dark colour, the handle tinting from light to active.
        /// </summary>
        private static void StyleScrollbar(Scrollbar scrollbar, IUiStyle style)
        {
            scrollbar.colors = Block(style.UiLight, style.UiActiveSecondary, style.UiActivePrimary, style.UiLight);
            var track = scrollbar.GetComponent<Image>();
            if (track != null && track != scrollbar.targetGraphic)
                track.color = style.UiMediumDark;
        }

        #endregion

        #region Images, bars and tables

        public static void StyleIcon(this Image icon, IUiStyle style)
        {
            icon.color = style.IconColor;
        }

        public static void StyleIcons(this IEnumerable<Image> icons, IUiStyle style)
        {
            foreach (var icon in icons)
                icon.StyleIcon(style);
        }

        /// <summary>
        /// A border line in the border colour, or the given one.
        /// </summary>
        public static void StyleBorder(this Image border, IUiStyle style, Color? color = null)
        {
            border.color = color ?? style.UiBorderColor;
        }

        public static void StyleBorders(this IEnumerable<Image> borders, IUiStyle style, Color? color = null)
        {
            foreach (var border in borders)
                border.StyleBorder(style, color);
        }

        public static void StyleProgressBarMainColor(this UIManagerProgressBarLoop progressBar, IUiStyle style)
        {
            SetImageColors(progressBar, style.UiActivePrimary);
        }

        /// <summary>
        /// A loading bar that stays in the background: the light colour instead of the active one.
        /// </summary>
        public static void StyleProgressBarSubtile(this UIManagerProgressBarLoop progressBar, IUiStyle style)
        {
            SetImageColors(progressBar, style.UiLight);
        }

        public static void StyleProgressBar(this ProgressBar progressBar, IUiStyle style)
        {
            SetImageColors(progressBar, style.UiActivePrimary);
            StyleChildTexts(progressBar, style);
        }

        /// <summary>
        /// Rows striped in the medium and medium-dark colours, lighter under the pointer.
        /// </summary>
        public static void StyleTable(this Table table, IUiStyle style)
        {
            table.rowNormalColor = style.UiMedium;
            table.rowAltColor = style.UiMediumDark;
            table.rowHoverColor = style.UiLight;
            table.rowTextColor = style.UiMainFontColor;
            table.headerTextColor = style.UiMainFontColor;
            table.headerBorderColor = style.UiBorderColor;
        }

        public static void StyleTableScrollRectHandles(this Table table, IUiStyle style)
        {
            foreach (var scrollbar in table.GetComponentsInChildren<Scrollbar>(true))
                StyleScrollbar(scrollbar, style);
        }

        private static void SetImageColors(Component component, Color color)
        {
            foreach (var image in component.GetComponentsInChildren<Image>(true))
                image.color = color;
        }

        #endregion

        #region Arrows

        /// <summary>
        /// Turns an expand arrow to its open or closed angle (degrees about z), at once or in a
        /// short tween.
        /// </summary>
        public static void RotateArrowIcon(this RectTransform arrow, bool open, float openAngle = 0f, float closedAngle = 180f,
            bool tween = false)
        {
            var rotation = new Vector3(0f, 0f, open ? openAngle : closedAngle);
            if (tween)
                arrow.DOLocalRotate(rotation, ArrowRotationDuration);
            else
                arrow.localEulerAngles = rotation;
        }

        public static void TweenRotateArrowIcon(this RectTransform arrow, bool open, bool tween)
        {
            arrow.RotateArrowIcon(open, tween: tween);
        }

        /// <summary>
        /// A short bounce when a toggle-like item turns on: it grows by a tenth and back. Turning
        /// off eases it back to its normal size.
        /// </summary>
        public static void TweenTogglePop(this RectTransform rect, bool on)
        {
            if (on)
                rect.DOScale(1.1f, 0.08f).OnComplete(() => rect.DOScale(1f, 0.08f));
            else
                rect.DOScale(1f, 0.08f);
        }

        #endregion
    }
}
