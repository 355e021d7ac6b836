/*
 * Defines what every modal provides to the shared ModalsContainer: header text, size, background,
 * options, fullscreen and documentation flags that the container reads when opening it, plus the
 * Init and SetTheme hooks it calls once when the modal is created. The protected helpers forward
 * to the static ModalsContainer reference, which the container assigns in its own Init, so they
 * work only after that has run.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
  public abstract class ModalBase : MonoBehaviour
  {
    /// <summary>
    /// Read by ModalsContainer.Open: Transparent dims the screen behind the modal with black at
    /// alpha 0.6, and SolidBlack covers it with opaque black.
    /// </summary>
    public enum BackgroundSetting
    {
      Transparent,
      SolidBlack
    }

    public enum TaskbarSettings
    {
        Behind,
        Above,
        GoingToFront,
        OverlayOnMouseMove
    }

    private RectTransform _rectTr;
    /// <summary>
    /// Shared by all modals, and null until ModalsContainer.Init assigns it.
    /// </summary>
    public static ModalsContainer ModalsContainer;

    private static MainCanvas _mainCanvas;


    public abstract string ModalHeader { get; }
    public abstract Vector2 ModalSize { get; }
    public virtual string ModalSubHeader { get; } = string.Empty;
    public virtual TaskbarSettings Taskbar { get; } = TaskbarSettings.Above;
    
    public abstract void Init();
    public abstract void SetTheme(IUiStyle style);
    /// <summary>
    /// Null unless overridden; the container shows its options button only when this has content.
    /// </summary>
    public virtual IMenuRow[] Options { get; }
    public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

    public virtual BackgroundSetting Background => BackgroundSetting.Transparent;
    public virtual bool AllowFullscreenStretch => false;
    public virtual bool ContainsDocumentation { get; set; }
    /// <summary>
    /// Kept on each modal so that Open can restore the modal's last fullscreen state.
    /// </summary>
    public bool FullscreenOn { get; set; }

    public static MainCanvas MainCanvas => _mainCanvas ?? (_mainCanvas = UiManager.Instance.Canvases.MainCanvas);
    public readonly BoolWatchable IsOpen = new();

    public void Close() => ModalsContainer.CloseModal();
    protected void Resize(Vector2 newSize, bool tween = true) => ModalsContainer.SetSize(newSize, tween);
    protected void SetHeader(string header) => ModalsContainer.SetHeader(header);
    protected bool TrySetHeader(string header) => ModalsContainer.TrySetHeader(header);
    protected void SetDocumentationUrl(string url = null) => ModalsContainer.SetDocumentationUrl(url);

    public virtual bool CloseOnClickOutside() => true;
    
    /// <summary>
    /// Called when the fullscreen setting has been changed.
    /// </summary>
    public virtual void OnSetFullscreen(bool fullscreenOn) { }
  }
}
