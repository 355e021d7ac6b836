/*
 * What a single-asset overview view supplies: an icon sprite, a header text and its tabs.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.SingleAssetOverview.Views
{
    public interface ISingleOverviewView
    {
        Sprite Icon { get; }
        string Header {get;}
        ITabView[] Tabs {get;}
    }
}
