/*
 * Layer categories with explicit values; MapObject is 0 and therefore the default.
 */
using UnityEngine;

namespace Dorvorio.Pres.Layers
{
    public enum LayerType
    {
        MapObject = 0,
        Tools = 1
    }
}
