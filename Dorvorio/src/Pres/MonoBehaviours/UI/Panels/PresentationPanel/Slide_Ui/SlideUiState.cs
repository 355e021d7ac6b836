/*
 * Slide UI modes: idle, duplicating and deleting.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.PresentationPanel.Slide_Ui
{
    public enum SlideUiState
    {
        Idle,
        Duplicate,
        Delete
    }
}
