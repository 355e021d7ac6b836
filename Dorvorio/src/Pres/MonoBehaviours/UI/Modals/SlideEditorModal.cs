/*
 * Lets the user choose how a slide's background image fits, showing Fit, Fill and Padding previews
 * of that image. SetSlide moves the image and fit subscriptions from the previous slide to the new
 * one and writes the user's choice back to the slide's fit watchable, whose changes flow back into
 * the selection. Closing the modal calls SetSlide(null) to detach from the slide.
 * RefreshScreenSize sizes the previews to the screen's aspect ratio and runs on Init, on enable
 * and on every change to the rect's size.
 */
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Presentations;
using Dorvorio.Pres.Presentations;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
  public class SlideEditorModal : ModalBase
  {
    [SerializeField] private TMP_Text _slideNameLabel;
    [SerializeField] private SlideImageFitSelection _fitSelectionLayout;
    private Slide _currentSlide;
    
    public override string ModalHeader { get; } = "Image fit";
    public override Vector2 ModalSize { get; } = new (300, 400);
    
    /// <summary>
    /// Height of the modal without the three previews; RefreshScreenSize adds their heights to
    /// this.
    /// </summary>
    private float _modalBaseHeight = 160;

    public override void Init()
    {
      _fitSelectionLayout.SetSelectionType(ListSelectionInput.SelectionType.Single);
      _fitSelectionLayout.SetLayout(ImageFitSetting.Fit, ImageFitSetting.Fill, ImageFitSetting.Padding);
      IsOpen.OnFalse += () => SetSlide(null);
      RefreshScreenSize();
    }

    public override void SetTheme(IUiStyle style)
    {
      _slideNameLabel.StyleTextKeepSize();

      foreach (var layoutUiItem in _fitSelectionLayout.LayoutUiItems)
      {
        layoutUiItem.SetTheme(style);
      }
    }

    public void SetSlide(Slide slide)
    {
      // Unsubscribing first stops an old slide from updating the previews after a switch.
      if (_currentSlide != null)
      {
        _currentSlide.GraphicsOverlay.BackgroundImage.OnSpriteUpdated -= AssignImage;
        _currentSlide.GraphicsOverlay.WBackgroundImageFit.OnChanged -= AssignImageFit;
      }
      _currentSlide = slide;
      var slideDefined = slide != null;
      if (slideDefined)
      {
        slide.GraphicsOverlay.BackgroundImage.OnSpriteUpdated += AssignImage;
        slide.GraphicsOverlay.WBackgroundImageFit.OnChanged += AssignImageFit;
        slide.GraphicsOverlay.BackgroundImage.SetKeepSpriteLoaded(true);
      }
      
      _slideNameLabel.text = slideDefined ? slide.Name : "No slide";
      _slideNameLabel.fontStyle = slideDefined ? FontStyles.Normal : FontStyles.Italic;
      
      slide?.GraphicsOverlay.BackgroundImage.SetKeepSpriteLoaded(true);

      AssignImageFit(slide?.GraphicsOverlay.BackgroundImageFit ?? default);

      // Handlers from a previous slide are cleared before new ones are attached, so a selection
      // writes only to the current slide.
      _fitSelectionLayout.ClearEvents();
      _fitSelectionLayout.SetSelected(slide?.GraphicsOverlay.BackgroundImageFit ?? ImageFitSetting.Fit);
      
      if (!slideDefined)
      {
        return;
      }
      
      _fitSelectionLayout.OnSelectionChanged += selection =>
      {
        // An empty selection gives the enum's default value.
        var fit = selection.FirstOrDefault();
        slide.GraphicsOverlay.WBackgroundImageFit.Value = fit;
      };
    }

    /// <summary>
    /// Example: previews 280 wide on a 1920×1080 screen get a height of 280 / 1.78 = 157.5, the
    /// padding margin is 40 × 280/1920 ≈ 5.8, and the modal is resized to 160 + 3 × 157.5 = 632.5
    /// high.
    /// </summary>
    private void RefreshScreenSize()
    {
      var screenSize = new Vector2(Screen.width, Screen.height);
      var width = _fitSelectionLayout.RectTr.Width();
      var itemHeight = width / (screenSize.x / screenSize.y);
      var ratio = width / screenSize.x;
      
      foreach (var layoutUiItem in _fitSelectionLayout.LayoutUiItems)
      {
        layoutUiItem.Screen.sizeDelta = Vector2.up * itemHeight;
      }
      
      var minimumMarginSpace = 40 * ratio;

      if (_fitSelectionLayout.UiItems.TryGetValue(ImageFitSetting.Padding, out var paddingItem))
      {
        paddingItem.MarginContainer.SetOffset(minimumMarginSpace);
      }

      // Only an active modal resizes, because Resize changes the shared container frame.
      if (isActiveAndEnabled)
      {
        LayoutRebuilder.ForceRebuildLayoutImmediate(_fitSelectionLayout.RectTr);
        Resize(new Vector2(ModalSize.x, _modalBaseHeight + itemHeight * 3));
      }
    }

    private void AssignImage(Sprite sprite)
    {
      foreach (var layoutUiItem in _fitSelectionLayout.LayoutUiItems)
      {
        layoutUiItem.Image.Sprite= sprite;
      }
    }
    
    private void AssignImageFit(ImageFitSetting fit)
    {
      _fitSelectionLayout.SetSelected(fit);
    }

    [UsedImplicitly]
    private void OnEnable()
    {
      RefreshScreenSize();
    }

    [UsedImplicitly]
    private void OnRectTransformDimensionsChange()
    {
      RefreshScreenSize();
    }
  }
}
