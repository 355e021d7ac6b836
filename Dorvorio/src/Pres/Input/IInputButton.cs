/*
 * Per-button state flags for pressed, just pressed, just released and double actions.
 */
namespace Dorvorio.Pres.Input
{
    public interface IInputButton
    {
        bool IsJustPressed { get; }
        bool IsPressed { get; }
        bool IsJustReleased { get; }
        bool IsJustDoubleReleased { get; }
        bool IsJustDoubleClicked { get; }
    }
}
