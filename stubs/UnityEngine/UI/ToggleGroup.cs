// Plain stand-in for Unity UI's ToggleGroup: of the toggles in it (the scene fill puts them there, SceneFill.cs),
// one is on at a time; one switched on switches the others off, and the one on can't be switched off by itself
// (Toggle.cs).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
    }
}
