using System;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.ScriptableViewModels
{
    /// <summary>
    /// An info panel kept in an asset, for places that are no map object (custom pins): a name,
    /// a data type and one list of labelled values, with an optional image.
    /// </summary>
    [CreateAssetMenu(menuName = "Dorvorio/Custom/InfoPanelViewModel")]
    public class ScriptableInfoPanelViewModel : ScriptableObject
    {
        public string Name;
        public DataType DataType;
        public Row[] Rows;
        public string ImageUrl;

        [Serializable]
        public class Row
        {
            public string Label;
            public string Value;
        }
    }
}
