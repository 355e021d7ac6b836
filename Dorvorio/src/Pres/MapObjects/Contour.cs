using System.Collections.Generic;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// One contour line: its points in map world space and the depth it follows.
    /// </summary>
    public class Contour
    {
        public List<Vector3> Positions { get; }
        public float Value { get; }

        public Contour(List<Vector3> positions, float value)
        {
            Positions = positions;
            Value = value;
        }
    }
}
