/*
 * Chooses whether a tool action begins on press or on release.
 */
using Dorvorio.Pres.Input;

namespace Dorvorio.Pres.Input.Tools
{
    public enum StartActionInput
    {
        OnPress,
        OnRelease
    }
}
