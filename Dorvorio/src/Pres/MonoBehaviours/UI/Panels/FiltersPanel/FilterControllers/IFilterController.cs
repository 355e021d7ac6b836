/*
 * UI controller for one filter model, identified by Guid and data type, with visibility, an
 * always-active flag, a RectTransform, theming, a name-label refresh and a settable destroying
 * callback.
 */
using System;
using Dorvorio.Core.Filters;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    public interface IFilterController
    {
        Guid Id { get; }
        DataType DataType { get; }
        bool AlwaysActive { set; get; }
        void SetControllerVisible(bool visible);

        RectTransform RectTr { get; }
        IFilterModel Model { get; }
        Action OnDestroying { get; set; }

        void SetTheme(Theme.IUiStyle style);
        void UpdateNameLabel();
    }
}
