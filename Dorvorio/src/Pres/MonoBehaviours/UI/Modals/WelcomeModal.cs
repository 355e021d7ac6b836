/*
 * A modal that holds a change-log container; its header and size have no initializers, so they
 * stay null and zero.
 */
using Dorvorio.Pres.Theme;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
  public class WelcomeModal : ModalBase
  {
    [SerializeField] private RectTransform _changeLogContainer;

    public override string ModalHeader { get; }
    public override Vector2 ModalSize { get; }
    public override void Init()
    {
    }

    public override void SetTheme(IUiStyle style)
    {
    }
  }
}
