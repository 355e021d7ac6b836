using System;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Layers
{
    // Settings/parameters for labels
    public interface ILabelSettings
    {
        public Action OnChanged { get; set; }

        public bool IsEnabled { get; set; }
        /// <summary>
        /// Labels appear only while the zoom level is inside ZoomRange.
        /// </summary>
        public FloatRange ZoomRange { get; set; }
        public Size Size { get; set; }
        public CornerAlignment PivotAlignment { get; set; }
        public Vector2 Offset { get; set; }

        // Change this settings object to be the same as the provided one
        public void ChangeTo(ILabelSettings settings);

    }
}
