/*
 * Confirmation popup for deleting either a whole data source or a single layer, together with
 * their objects. The caller picks one of the two Init methods. Each one wires the buttons once,
 * then sets the message and the delete action for this showing. Delete runs the stored action and
 * then hides the popup; Cancel only hides it.
 */
using System;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Core.Util;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    /// <summary>
    /// Asks to confirm deleting a data source or one of its layers, with all the objects in it,
    /// from the cloud.
    /// </summary>
    public class DeleteContentPopup : PopupPanel
    {
        [SerializeField] private TMP_Text _message;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _deleteButton;

        /// <summary>
        /// Replaced by every Init call, so the popup can be reused for another target; the Delete
        /// listener reads it at click time.
        /// </summary>
        private Action _onDelete;
        private bool _baseInited;

        private void InitBase()
        {
            // Guard so that reusing the popup doesn't add the button listeners again, which would
            // run the delete several times per click.
            if (_baseInited) return;
            _baseInited = true;
            PreferredAlignment = Alignment.Right;
            _cancelButton.onClick.AddListener(HideImmediate);
            _deleteButton.onClick.AddListener(() =>
            {
                _onDelete?.Invoke();
                HideImmediate();
            });
        }

        public void InitDataSource(IEditableDataSource dataSource)
        {
            InitBase();
            _message.text = $"Delete the data source \"{dataSource.Name}\" with its {dataSource.SubLayerCount} layers and all their objects?";
            _onDelete = () => Singleton<DataManager>.Instance.DeleteDataSourceAndAllContent(dataSource);
        }

        public void InitLayer(IEditableDataSource dataSource, IEditableSublayer layer)
        {
            InitBase();
            _message.text = $"Delete the layer \"{layer.Name}\" with its {layer.NumberOfObjects} objects?";
            // The completion callback is empty, so the popup hides without waiting for the layer
            // deletion to finish.
            _onDelete = () => Singleton<DataManager>.Instance.DeleteSubLayerAndObjects(dataSource, layer, () => { });
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _message.StyleText();
            _cancelButton.StyleSelectable(style, DropdownStyle.Secondary);
            _deleteButton.StyleSelectable(style, DropdownStyle.Regular);
        }
    }
}
