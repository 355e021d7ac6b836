// Stand-in for AlmostEngine's Ultimate Screenshot Creator (AlmostEngine.Screenshot): the manager
// component and the resolutions it would capture, as plain values.
using System;
using UnityEngine;

namespace AlmostEngine.Screenshot
{
    public class ScreenshotManager : MonoBehaviour
    {
    }

    [Serializable]
    public class ScreenshotResolution
    {
        public string m_ResolutionName = "";
        public int m_Width;
        public int m_Height;
        public string m_Ratio = "";
        public bool m_Active = true;
    }
}
