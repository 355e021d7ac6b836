/*
 * Preferences category with a name and a RectTransform, plus an Init call and theme application.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences
{
    public interface IPreferencesCategory
    {
        string Name { get; }
        RectTransform RectTransform { get; }

        void Init();
        void SetTheme(Theme.IUiStyle style);
    }
}
