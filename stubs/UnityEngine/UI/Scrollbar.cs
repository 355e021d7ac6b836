// Plain stand-in for Unity UI's Scrollbar: the control, named by the project's fields.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
    }
}
