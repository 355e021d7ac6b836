/*
 * A label string tagged with a LabelPairType such as Icon or Separator.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dorvorio.Core.Util
{
    public interface ILabelPair
    {
        string Label { get; }
        LabelPairType Type { get; }
    }
}
