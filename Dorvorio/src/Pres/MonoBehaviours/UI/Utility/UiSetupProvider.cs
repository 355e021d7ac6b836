using System;
using Dorvorio.Pres.Utils;
using PrimitiveUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Builds UI objects in code: a GameObject with a RectTransform under a parent (kept at unit
    /// scale), carrying the requested components.
    /// </summary>
    public static class UiSetupProvider
    {
        public static RectTransform NewRectTransformObject(string name, RectTransform parent, params Type[] components)
        {
            var rectTr = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            if (parent) rectTr.SetParent(parent, false);
            rectTr.localScale = Vector3.one;
            if (components != null)
            {
                foreach (var component in components) rectTr.gameObject.AddComponent(component);
            }
            return rectTr;
        }

        public static T CreateUiElement<T>(string name, RectTransform parent) where T : Component =>
            NewRectTransformObject(name, parent).gameObject.AddComponent<T>();

        /// <summary>
        /// A null color gives white, so the sprite shows as it is.
        /// </summary>
        public static Image NewImageObject(string name, RectTransform parent, Color? color = null, Sprite sprite = null)
        {
            var image = CreateUiElement<Image>(name, parent);
            image.color = color ?? Color.white;
            image.sprite = sprite;
            return image;
        }

        public static TextMeshProUGUI NewTextObjectTMP(string name, RectTransform parent)
        {
            var text = CreateUiElement<TextMeshProUGUI>(name, parent);
            text.raycastTarget = false;
            return text;
        }

        /// <summary>
        /// An icon button: the image shows the sprite and is the button's target graphic.
        /// </summary>
        public static Button NewButtonObject(string name, RectTransform parent, Sprite sprite)
        {
            var image = NewImageObject(name, parent, null, sprite);
            image.preserveAspect = true;
            var button = image.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            return button;
        }

        /// <summary>
        /// A text button: a transparent background with the label stretched over it as the first
        /// child.
        /// </summary>
        public static Button NewButtonObject(string name, RectTransform parent, string text, float height)
        {
            var image = NewImageObject(name, parent, Color.clear);
            image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x, height);
            image.gameObject.AddComponent<LayoutElement>().preferredHeight = height;
            var button = image.gameObject.AddComponent<Button>();
            button.targetGraphic = image;

            var label = NewTextObjectTMP("Label", image.rectTransform);
            label.rectTransform.Stretch();
            label.text = text;
            return button;
        }

        /// <summary>
        /// A vertical layout group; settings left null in layoutSettings keep the group's defaults.
        /// A background sprite adds an image behind the content.
        /// </summary>
        public static RectTransform NewVerticalLayout(string name, RectTransform parent, Sprite background, LayoutSettings layoutSettings)
        {
            var rectTr = NewRectTransformObject(name, parent);
            if (background) NewImageObject("Background", rectTr, null, background).gameObject.AddComponent<LayoutElement>().ignoreLayout = true;

            var layout = rectTr.gameObject.AddComponent<VerticalLayoutGroup>();
            if (layoutSettings == null) return rectTr;
            layout.padding = layoutSettings.Padding;
            layout.childAlignment = layoutSettings.ChildAlignment;
            if (layoutSettings.Spacing.HasValue) layout.spacing = layoutSettings.Spacing.Value;
            if (layoutSettings.ChildControlsWidth.HasValue) layout.childControlWidth = layoutSettings.ChildControlsWidth.Value;
            if (layoutSettings.ChildControlsHeight.HasValue) layout.childControlHeight = layoutSettings.ChildControlsHeight.Value;
            if (layoutSettings.ChildForceWidth.HasValue) layout.childForceExpandWidth = layoutSettings.ChildForceWidth.Value;
            if (layoutSettings.ChildForceHeight.HasValue) layout.childForceExpandHeight = layoutSettings.ChildForceHeight.Value;
            return rectTr;
        }

        /// <summary>
        /// A scroll view with a stretched viewport that masks a content rect growing downwards from
        /// the top.
        /// </summary>
        public static ScrollRect NewScrollViewObject(string name, RectTransform parent)
        {
            var scrollRect = CreateUiElement<ScrollRect>(name, parent);
            var viewport = NewRectTransformObject("Viewport", scrollRect.RectTr(), typeof(RectMask2D)).Stretch();
            var content = NewRectTransformObject("Content", viewport);
            content.SetAnchors(Vector2.up, Vector2.one);
            content.pivot = new Vector2(0.5f, 1f);
            content.ResetOffset();

            scrollRect.viewport = viewport;
            scrollRect.content = content;
            return scrollRect;
        }

        /// <summary>
        /// A stretched drawing surface that lets the pointer through.
        /// </summary>
        public static PrimitiveCanvas CreatePrimitiveCanvas(string name, RectTransform parent)
        {
            var canvas = CreateUiElement<PrimitiveCanvas>(name, parent);
            canvas.raycastTarget = false;
            canvas.rectTransform.Stretch();
            return canvas;
        }

        /// <summary>
        /// Pins the header to the top at the given height and fills the rest with the content.
        /// </summary>
        public static void SetHeaderAndContentLayout(float headerHeight, RectTransform header, RectTransform content)
        {
            header.SetAnchors(Vector2.up, Vector2.one);
            header.pivot = new Vector2(0.5f, 1f);
            header.ResetOffset();
            header.sizeDelta = new Vector2(0, headerHeight);
            header.anchoredPosition = Vector2.zero;

            content.Stretch();
            content.offsetMax = new Vector2(0, -headerHeight);
        }
    }
}
