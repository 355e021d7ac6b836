/*
 * Closable panel with a settable closed flag and a method that opens or closes it.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    public interface ICloseableUi
    {
        bool IsClosed { get; set; }
        void SetPanelOpen(bool open);
    }
}
