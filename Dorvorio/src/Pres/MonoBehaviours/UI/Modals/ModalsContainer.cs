/*
 * Hosts every modal inside one shared frame, creating modals lazily from serialized prefabs, one
 * per exact type, and reusing them on later opens. Open hides all instances, fits the frame,
 * header and buttons to the chosen modal, records it in CurrentOpenModal and fades it in, while
 * CloseModal fades it out and clears it. Modals change the frame's header, size and documentation
 * link through this class, reaching it by the static reference set in Init, so Init must run
 * before any modal uses those helpers. Switching fullscreen animates the frame with DOTween over
 * 0.2 seconds.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ApplicationAreas;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using JetBrains.Annotations;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Button = UnityEngine.UI.Button;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
  public class ModalsContainer : MonoBehaviour
  {
    private const float BackgroundOpacity = 0.6f;
    private RectTransform _rectTr;

    [SerializeField] private Button _backgroundButton;
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private FadeableElement _fader;

    [Space]
    [SerializeField] private RectTransform _modalBase;
    [SerializeField] private RectTransform _modalsContainer;

    [Space]
    [SerializeField] private TMP_Text _modalLabel;
    [SerializeField] private TMP_Text _modalSubLabel;
    [SerializeField] private Button _fullscreenButton;
    [SerializeField] private Image _maximizeIcon;
    [SerializeField] private Image _minimizeIcon;
    [SerializeField] private Button _optionsButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _infoButton;
    [SerializeField] private Image _modalShape;

    [Header("Sprites")] 
    [SerializeField] private Sprite _roundedCorners;

    [Header("Prefabs")]
    [SerializeField] private ModalBase[] _prefabs;

    /// <summary>
    /// Created modals. There is at most one per exact type, because GetModal adds an instance only
    /// when none of that type exists.
    /// </summary>
    private readonly List<ModalBase> _instances = new();

    private OptionsPopup _optionsPopup;
    private string _url;

    /// <summary>
    /// Null when no modal is open; each change updates HasOpenModal through the handler added in
    /// Init.
    /// </summary>
    public readonly Watchable<ModalBase> CurrentOpenModal = new();
    public readonly BoolWatchable HasOpenModal = new();
    public readonly SWatchable<Color> BackgroundColor = new();
    
    public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
    private Vector2 ModalOffsetMin => new(10, 20);
    private Vector2 ModalOffsetMax => new(-10, -45);

    /// <summary>
    /// Current value of the fullscreen offset tween, reset to 1 before each run.
    /// </summary>
    private float _tweenRatio = 1;
    
    public void Init()
    {
      _backgroundButton.onClick.AddListener(TryCloseModalByBackground);
      _closeButton.onClick.AddListener(CloseModal);
      _infoButton.onClick.AddListener(OpenUrl);
      _optionsPopup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<OptionsPopup>();
      _optionsPopup.AddTrigger(_optionsButton.EnsureComponent<EventTrigger>(), OpenOptions);
      _fullscreenButton.onClick.AddListener(ToggleFullscreen);

      ModalBase.ModalsContainer = this;

      CurrentOpenModal.OnChanged += modal =>
      {
        HasOpenModal.Value = modal != null;
      };

      HideAll();
      // No modal is open yet, so this only resets the icons, the rounded shape sprite and the
      // centered anchors.
      SetFullscreen(false);
      _fader.HideImmediate();
      BackgroundColor.OnChanged += color =>
      {
        _backgroundImage.color = color;
      };
      
      SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
    }

    public void SetTheme(IUiStyle style)
    {
      _modalLabel.StyleText(TextType.Header3);
      _modalSubLabel.StyleText();
      _modalSubLabel.SetAlpha(0.5f);
      _closeButton.SetSelectableColors(SelectableStyle.Icon);
      _infoButton.SetSelectableColors(SelectableStyle.Icon);
      _optionsButton.SetSelectableColors(SelectableStyle.Icon);
      _fullscreenButton.SetSelectableColors(SelectableStyle.Icon, _maximizeIcon, _minimizeIcon);

      _modalShape.color = style.UiMedium;
      
      foreach (var instance in _instances)
      {
        instance.SetTheme(style);
      }
    }

    /// <summary>
    /// Matches the exact runtime type, so a prefab of a subclass is not returned for its base type.
    /// </summary>
    private TModal GetPrefab<TModal>() where TModal : ModalBase
      => _prefabs?.FirstOrDefault(p => typeof(TModal) == p.GetType()) as TModal;

    public TModal GetModalNullable<TModal>()
      where TModal : ModalBase
      => _instances.FirstOrDefault(p => typeof(TModal) == p?.GetType()) as TModal;

    public TModal GetModal<TModal>()
      where TModal : ModalBase
    {
      var instance = GetModalNullable<TModal>();

      // On the first request for this type, the prefab is instantiated under the container,
      // initialized, themed with the current style and stretched to fill its parent.
      if (instance == null)
      {
        var prefab = GetPrefab<TModal>();
        if (prefab == null)
          Debug.LogError($"Cannot find a modal prefab of type {typeof(TModal)}");

        instance = Instantiate(prefab, _modalsContainer);
        instance.Init();
        instance.SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
        instance.RectTr.localScale = Vector3.one;
        instance.RectTr.Stretch();
        _instances.Add(instance);
        _instances.TrimExcess();
      }

      return instance;
    }

    public TModal Open<TModal>()
      where TModal : ModalBase
    {
      HideAll();

      var modal = GetModal<TModal>();

      // The lightbox drops the rounded shape and the header row and fills the frame with zero
      // offsets. Other modals sit centered, inset 10 units at each side, 20 at the bottom and 45
      // at the top.
      var isLightbox = typeof(TModal) == typeof(LightboxModal);

      _modalShape.enabled = !isLightbox;
      _modalLabel.transform.parent.gameObject.SetActive(!isLightbox);

      _modalBase.Stretch();

      if (isLightbox)
      {
        _modalsContainer.SetOffset(0);
      }
      else
      {
        _modalBase.SetAnchors(Vector2.one * 0.5f);
        _modalsContainer.SetOffset(ModalOffsetMin, ModalOffsetMax);
      }
      
      _modalLabel.text = modal.ModalHeader;
      _modalSubLabel.text = modal.ModalSubHeader;
      _optionsButton.gameObject.SetActive(modal.Options.HasContent());
      _fullscreenButton.gameObject.SetActive(modal.AllowFullscreenStretch);
      _infoButton.gameObject.SetActive(modal.ContainsDocumentation);
      // Assigned before sizing so HasOpenModal is true for anything reacting to the change, and
      // the fullscreen state below is the new modal's.
      CurrentOpenModal.Value = modal;
      // Modals that can go fullscreen get their stored state back, other non-lightbox modals are
      // forced out of fullscreen, and a lightbox keeps whatever state the frame already had.
      if (modal.AllowFullscreenStretch)
      {
        SetFullscreen(modal.FullscreenOn);
      } else if (!isLightbox)
      {
        SetFullscreen(false);
      }
      _modalBase.sizeDelta = modal.ModalSize;
      modal.gameObject.SetActive(true);
      modal.IsOpen.Value = true;
      _fader.Show();

      // Transparent gives black at alpha 0.6 and SolidBlack gives alpha 1. BackgroundColor is set
      // afterwards, so its handler reapplies the same color and listeners receive it.
      var backgroundOpacity = modal.Background == ModalBase.BackgroundSetting.Transparent ? BackgroundOpacity : 1;
      _backgroundImage.color = Color.black.Alpha(backgroundOpacity);
      BackgroundColor.Value = _backgroundImage.color;
      
      // Gives the modal focus in the EventSystem.
      EventSystem.current.SetSelectedGameObject(modal.gameObject);

      return modal;
    }
    
    /// <summary>
    /// A background click closes the modal only when one is open and its CloseOnClickOutside allows
    /// it, which is true unless overridden.
    /// </summary>
    private void TryCloseModalByBackground()
    {
      if (HasOpenModal && CurrentOpenModal.Value.CloseOnClickOutside())
      {
        CloseModal();
      }
    }

    /// <summary>
    /// Expects an open modal. IsOpen is set to false while the modal is still current, so its
    /// OnFalse handlers run before CurrentOpenModal and HasOpenModal are cleared.
    /// </summary>
    public void CloseModal()
    {
      _fader.Hide();
      CurrentOpenModal.Value.IsOpen.Value = false;
      CurrentOpenModal.Value = null;
    }

    private void OpenOptions() => _optionsPopup.Init(CurrentOpenModal.Value.Options, Alignment.Bottom);
    private void OpenUrl() => Application.OpenURL(_url);
    /// <summary>
    /// With no open modal the comparison is null == false, which is false, so fullscreen stays off;
    /// otherwise this flips the modal's stored state.
    /// </summary>
    private void ToggleFullscreen() => SetFullscreen(CurrentOpenModal.Value?.FullscreenOn == false);

    private void SetFullscreen(bool fullscreen)
    {
      if (HasOpenModal) CurrentOpenModal.Value.FullscreenOn = fullscreen;

      _maximizeIcon.gameObject.SetActive(!fullscreen);
      _minimizeIcon.gameObject.SetActive(fullscreen);
      _fullscreenButton.SetSelectableColors(SelectableStyle.Icon);
      _modalShape.sprite = fullscreen ? null : _roundedCorners;

      // Both branches switch the anchors while keeping the current size, so the frame does not
      // jump before the animation starts.
      var startSize = _modalBase.rect.size;
      if (fullscreen)
      {
        _modalBase.SetAnchors(Vector2.zero, Vector2.one);
        _modalBase.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, startSize.x);
        _modalBase.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, startSize.y);

        _tweenRatio = 1;

        // Tweens the ratio from 1 to 0 over 0.2 seconds. Each update multiplies the current
        // offsets by the ratio, so they reach zero when the ratio does and the frame ends up
        // filling its parent.
        DOTween.To(() => _tweenRatio,
                   ratio =>
                   {
                     _modalBase.SetOffsetMinX(_modalBase.offsetMin.x * ratio);
                     _modalBase.SetOffsetMinY(_modalBase.offsetMin.y * ratio);
                     _modalBase.SetOffsetMaxX(_modalBase.offsetMax.x * ratio);
                     _modalBase.SetOffsetMaxY(_modalBase.offsetMax.y * ratio);
                     _tweenRatio = ratio;
                   },
                   0,
                   0.2f);
      }
      else
      {
        _modalBase.SetAnchors(Vector2.one * 0.5f);
        _modalBase.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, startSize.x);
        _modalBase.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, startSize.y);
        // Animates back to the open modal's ModalSize over 0.2 seconds; with no modal open, the
        // frame keeps its current size.
        if (HasOpenModal)
        {
          _modalBase.DOSizeDelta(CurrentOpenModal.Value.ModalSize, 0.2f);
        }
      }

      if (HasOpenModal)
      {
        CurrentOpenModal.Value.OnSetFullscreen(fullscreen);
      }
    }

    /// <summary>
    /// Picks the data modal that matches the map object's data type; types other than Prospect and
    /// ApplicationArea do nothing.
    /// </summary>
    public void OpenDataModal(MapObject mapObject, bool allowEdit)
    {
      if (mapObject.DataType == DataType.Prospect)
      {
        GetModal<ProspectDataModal>().OpenAndSetCurrent(mapObject, allowEdit);
      }
      
      if (mapObject.DataType == DataType.ApplicationArea)
      {
        GetModal<ApplicationAreaDataModal>().OpenAndSetCurrent(mapObject, allowEdit);
      }
    }

    private void HideAll()
    {
      foreach (var instance in _instances)
        instance.gameObject.SetActive(false);
    }

    public void SetHeader(string mainHeader)
    {
      _modalLabel.text = mainHeader;
    }

    /// <summary>
    /// The header fits when its width, the subheader's width (0 if blank) and 50 units kept for
    /// buttons add up to no more than the frame width. For example, 200 + 80 + 50 = 330 does not
    /// fit a 300-wide frame.
    /// </summary>
    public bool TrySetHeader(string mainHeader)
    {
      SetHeader(mainHeader);
      var mainWidth = TextSizeMeasurer.MeasureWidth(_modalLabel, mainHeader);
      var subWidth =  _modalSubLabel.text.IsNullOrWhitespace() ? 0 : TextSizeMeasurer.MeasureWidth(_modalSubLabel, _modalSubLabel.text);
      var buttonWidth = 50;
      var fits = mainWidth + subWidth + buttonWidth <= _modalBase.sizeDelta.x;

      if (fits)
      {
        SetHeader(mainHeader);
      }

      return fits;
    }

    /// <summary>
    /// A null or whitespace URL hides the info button; any other value shows it and is the address
    /// that button later opens.
    /// </summary>
    public void SetDocumentationUrl(string url)
    {
      _url = url;
      if (url.IsNullOrWhitespace())
      {
        _infoButton.gameObject.SetActive(false);
      }
      else
      {
        _infoButton.gameObject.SetActive(true);
      }
    }
    public void SetSize(Vector2 size, bool tween = false)
    {
      _modalBase.sizeDelta = size;
    }
  }
}
