/*
 * Returns a well sprite for a symbol character and an integer angle offset.
 */
using UnityEngine;

namespace Dorvorio.Pres.Styling
{
    public interface IWellboresStyle
    {
        Sprite WellSprite(char wellSymbol, int angleOffset);
    }
}
