/*
 * Shows the actions for one data type in the selection, inside a collapsible drawer. Init may run
 * many times as the selection changes. Each run retitles the drawer, replaces the options with the
 * multi-object actions for the current objects and recomputes the height. IsExpanded mirrors the
 * drawer's open state.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.Theme;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector
{
    /// <summary>
    /// A drawer, titled by a data type and a count, holding the actions that apply to all the given
    /// objects of that type at once (e.g. the selected wells).
    /// </summary>
    public class DataTypeOptionsDrawer : MonoBehaviour
    {
        [SerializeField] private DrawerRect _drawer;
        [SerializeField] private OptionsLayout _options;

        /// <summary>
        /// Updated from the drawer's IsOpen changes, which are subscribed in the first Init.
        /// </summary>
        public readonly BoolWatchable IsExpanded = new BoolWatchable();

        private bool _inited;

        public void Init(DataType dataType, IEnumerable<MapObject> mapObjects)
        {
            // The objects are materialised once because both the title count and the actions use
            // them.
            var objects = mapObjects.ToArray();
            // The guard subscribes to IsOpen only on the first Init, so repeated Init calls do not
            // stack handlers.
            if (!_inited)
            {
                _inited = true;
                _drawer.IsOpen.OnChanged += open => IsExpanded.Value = open;
            }

            // The title is the type's name for that count, followed by the count in brackets. For
            // example, three objects give a title ending in "(3)".
            _drawer.Init($"{dataType.Name(true, objects.Length)} ({objects.Length})", _options.RectTr, dataType.Sprite());
            _options.InitOptions(DataTypeExtensions.GetDataTypeMultiObjectActions(dataType, objects));
            // The height is recomputed after the options are replaced, since the number of actions
            // may have changed.
            _drawer.RefreshHeight();
        }

        public void OpenDrawer() => _drawer.SetOpen(true);

        public void CloseDrawer() => _drawer.SetOpen(false, false);

        public void SetTheme(IUiStyle style)
        {
            _drawer.SetTheme(style);
            _options.SetTheme(style);
        }
    }
}
