using System;

namespace Dorvorio.Shared.Models.Internal.Colors
{
    /// <summary>
    /// A colour as red, green and blue channels from 0 to 255.
    /// </summary>
    [Serializable]
    public struct RGB
    {
        public byte R;
        public byte G;
        public byte B;

        public RGB(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }
}
