/*
 * Exposes an object's center point as a Vector3.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    public interface IVisualizerObject
    {
        Vector3 CenterPoint { get; }
    }
}
