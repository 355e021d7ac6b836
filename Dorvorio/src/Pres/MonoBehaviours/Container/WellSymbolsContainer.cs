using System;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    /// <summary>
    /// The wellbore symbols, one per symbol id, and the sprite used for ids without one.
    /// </summary>
    public class WellSymbolsContainer : MonoBehaviour
    {
        [Serializable]
        public class WellSymbol
        {
            public int Id;
            public Sprite Symbol;
        }

        public WellSymbol[] NewSymbols;
        public Sprite Fallback;
    }
}
