/*
 * Pointer interaction callbacks for hover, long press, click, double click and zoom, plus a
 * settable destroying callback.
 */
using System;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    public interface IClickable
    {
        Action OnDestroying { get; set; }

        void HoverEnter();
        void HoverExit();
        void Hover();
        void LongPress();

        void Click();
        void DoubleClick();
        void ZoomToCommand();
    }
}
