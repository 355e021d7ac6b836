/*
 * Declares an empty class that has only a parameterless constructor.
 */
using UnityEngine;

namespace Dorvorio.IO.utils
{
    public class MyInterpolation
    {
        public MyInterpolation()
        {
        
        }
    }
}
