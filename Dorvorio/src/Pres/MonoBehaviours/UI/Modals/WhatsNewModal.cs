/*
 * Fills the What's new modal from the updater's change log. Init finds the UpdaterController,
 * subscribes to its change log event and then requests the log. Each delivered log adds the newest
 * entries twice: as text items in one scroll view and as version buttons in another.
 */
using System.Linq;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TormeNia.Updater.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class WhatsNewModal : ModalBase
    {
        [SerializeField]
        [Space]
        private ScrollRect _changeLogScrollRect;
        [SerializeField] private ScrollRect _changeLogHeadersScrollRect;

        [SerializeField] private ChangeLogItemPrefab _changeLogItemPrefab;
        [SerializeField] private ChangeLogVersionButtonPrefab _changeLogVersionButtonPrefab;

        public override string ModalHeader => "What's new";
        public override Vector2 ModalSize => new Vector2(640, 480);

        public override void Init()
        {
            var updater = FindObjectOfType<UpdaterController>();
            // Subscribing before the request means a log delivered during GetChangeLog still
            // reaches SetChangeLog.
            updater.ChangeLogUpdateable += SetChangeLog;
            updater.GetChangeLog();
        }

        public override void SetTheme(IUiStyle style)
        {
            _changeLogScrollRect.StyleScrollRect(style);
            _changeLogHeadersScrollRect.StyleScrollRect(style);
        }

        private void SetChangeLog(ChangeLog log)
        {
            // Sorts newest first and keeps at most 20 entries; a shorter history just yields fewer
            // rows.
            foreach (var item in log.History.OrderByDescending(x => x.Date).Take(20))
            {
                // Each entry adds one item and one button in the same order, so position i in both
                // lists is the same version.
                Instantiate(_changeLogItemPrefab, _changeLogScrollRect.content.transform).Init(item);
                Instantiate(_changeLogVersionButtonPrefab, _changeLogHeadersScrollRect.content.transform).Init(item);
            }
        }
    }
}
