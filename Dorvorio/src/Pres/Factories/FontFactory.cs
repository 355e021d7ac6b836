/*
 * Loads fonts from Unity Resources by path, with OpenSansRegular as the public entry point. A
 * FontContainer is also looked up lazily from the first PrefabContainer found in the scene and
 * then kept in a static field.
 */
using Dorvorio.Pres.MonoBehaviours.Container;
using UnityEngine;

namespace Dorvorio.Pres.Factories
{
    public static class FontFactory
    {
        private static FontContainer _fontContainer;
        private static FontContainer FontContainer
        {
            get
            {
                if (_fontContainer == null)
                {
                    _fontContainer = Object.FindObjectOfType<PrefabContainer>().FontContainer;
                }
                return _fontContainer;
            }
        }

        public static Font OpenSansRegular() => LoadFont("Fonts/OpenSans-Regular");
        
        private static Font LoadFont(string path)
        {
            return Resources.Load<Font>(path);
        }
    }
}
