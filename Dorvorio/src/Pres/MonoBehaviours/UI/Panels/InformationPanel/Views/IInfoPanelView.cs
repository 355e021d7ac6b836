/*
 * Information panel view for a data type, with a general tab, disposable named tabs that supply
 * their content, an inspect action and its own Dispose.
 */
using System;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views
{
    public interface IInfoPanelView
    {
        string Name { get; }
        DataType DataType { get; }
        ITabView[] Tabs { get; }
        RectTransform GeneralTab { get; }
        Action InspectView { get; }
        
        void Dispose();
    }
    
    public interface ITabView: IDisposable
    {
        string Name { get; }
        RectTransform GetContent();
    }
}
