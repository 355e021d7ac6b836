/*
 * Read-only navigation tuning: pan and rotation speed factors, plus a DOTween Ease mode for
 * animated moves.
 */
using DG.Tweening;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    public interface INavigationHandlerSettings
    {
        float PanSpeedMultiplier { get; }
        float HorizontalRotationSpeed { get; }
        float VerticalRotationSpeed { get; }
        float RotationSpeed { get; }
        Ease EaseMode { get; }
    }
}
