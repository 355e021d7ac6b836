using Dorvorio.Pres.Theme;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class CanvasBase : MonoBehaviour
    {
        /// <summary>
        /// Each canvas supplies its own styling; it is protected so only the canvas applies it.
        /// </summary>
        protected abstract void SetTheme(IUiStyle style);

        /// <summary>
        /// Will destroy the UI object - not the canvas since singleton
        /// </summary>
        protected void DestroyCanvas() => Destroy(transform.gameObject);
    }
}
