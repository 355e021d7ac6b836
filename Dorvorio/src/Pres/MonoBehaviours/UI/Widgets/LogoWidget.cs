/*
 * Displays a user-chosen logo image in a widget whose frame follows the image's proportions.
 * InitWidget loads the stored sprite and the size preference, and it reads the size again every
 * time the widget opens. SetImage and RefreshSizeFromPrefs both go through SetSize, which resizes
 * the frame around the image with fixed padding and then requests a bounds check.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.Serialization;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets
{
    public class LogoWidget : UiWidget
    {
        protected override bool HasSettings => true;
        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        [SerializeField]
        ImageFitter _imageFitter;
        
        [SerializeField]
        RectTransform _imagecontainer;
        
        [SerializeField]
        RectTransform _grabbable;

        protected override RectTransform[] GrabbableSurfaces => new[] { _grabbable };

        float Padding => 5f;

        /// <summary>
        /// A new dictionary is built on each access, so callers cannot change the shared widths. A
        /// size missing from it makes the indexer in SetSize throw.
        /// </summary>
        public static Dictionary<Core.Util.Size, float> Sizes => new()
        {
            {Core.Util.Size.Small, 100},
            {Core.Util.Size.Medium, 180},
            {Core.Util.Size.Large, 240},
        };

        protected override UiWidget InitWidget()
        {
            SetImage(ApplicationSettings.UserPreferences.LoadLogoWidget());
            RefreshSizeFromPrefs();
            OnOpen += RefreshSizeFromPrefs;
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
        }

        public void SetImage(Sprite sprite)
        {
            _imageFitter.Sprite = sprite;
            SetSize(ApplicationSettings.UserPreferences.LogoWidgetSize);
        }

        public void RefreshSizeFromPrefs()
        {
            SetSize(ApplicationSettings.UserPreferences.LogoWidgetSize);
        }

        public void SetSize(Core.Util.Size size)
        {
            var width = Sizes[size];
            _imageFitter.Width = width;
            // For example, Medium gives a width of 180, so the frame is AspectByWidth scaled by
            // 180, plus 10 on each axis from 5 of padding per side.
            RectTr.sizeDelta = _imageFitter.AspectByWidth * width + Vector2.one * Padding * 2;
            _imagecontainer.Stretch();
            _imagecontainer.SetOffset(Padding);
            _imageFitter.Image.RectTr().Stretch();
            
            DirtyKeepInBounds();
        }
    }
}
