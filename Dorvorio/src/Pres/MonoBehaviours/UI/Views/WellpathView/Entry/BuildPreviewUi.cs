/*
 * Preview entry for a saved well-view build. It is a button showing the build name, an author/date
 * line and one pooled row per wellbore, with counts of that wellbore's log graphs, scatter plots
 * and pie charts. BaseInit must run first to supply the shared pool and wire the button to
 * OnBuild. SetPreview then returns earlier rows to the pool and fills new ones. Theming gathers
 * the labels and every row's graphics as the button's colour targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Startup;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Entry {
    public class BuildPreviewUi : MonoBehaviour {
        [SerializeField] private Button _buildButton;
        [Space]
        [SerializeField] private TMP_Text _buildNameLabel;
        [SerializeField] private RectTransform _wellsLayout;
        [SerializeField] private TMP_Text _auditText;

        [SerializeField] private RectTransform _poolContainer;

        [Header("Prefabs")]
        [SerializeField] private WellPreviewUi _wellPreviewPrefab;
        [SerializeField] private PlotTypeIcon _plotTypeIconPrefab;

        private Pool<WellPreviewUi> _wellPreviewPool;
        private bool _baseInited;

        public Action OnBuild;
        
        public void SetPreview(WellViewBuildModel wellView) {
            // Earlier rows go back to the pool first, so repeated previews don't pile up rows.
            ClearWellPreviews();
            
            // A blank name hides the label, but its text is still assigned.
            _buildNameLabel.gameObject.SetActive(!wellView.BuildName.IsNullOrWhitespace());
            _buildNameLabel.text = wellView.BuildName;

            AuditInfo audit = wellView.Audit;
            // The audit line shows when there is an author with visible text, a valid update date,
            // or both.
            bool hasAudit = audit != null && (!audit.Author.IsNullOrWhitespace() || audit.DateUpdated.IsValid());
            _auditText.gameObject.SetActive(hasAudit);

            if (hasAudit) {
                var auth = audit.Author?.Trim() ?? string.Empty;
                var date = audit.DateUpdated.IsValid() ? audit.DateUpdated.FormatDate() : string.Empty;
                // Trim drops the joining space when one part is empty: author only gives just the
                // author, and date only gives just the date.
                var text = ($"{auth} {date}").Trim();
                _auditText.text = text;
            }
            
            for (var i = 0; i < wellView.WellBuild.WellboreIdentifiers.Length; i++) {
                var wellId = wellView.WellBuild.WellboreIdentifiers[i];
                // Items belong to a wellbore when their WellboreId equals the identifier's
                // ContentId.
                var numLogGraphs = wellView.WellBuild.Logs.LogGraphs.Count(p => p.WellboreId.Equals(wellId.ContentId));
                var numScatterPlots = wellView.WellBuild.Logs.ScatterPlots.Count(p => p.WellboreId.Equals(wellId.ContentId));
                var numPieCharts = wellView.WellBuild.Logs.PieCharts.Count(p => p.WellboreId.Equals(wellId.ContentId));
                
                var preview = _wellPreviewPool.Get();
                _activeWellPreviews.Add(preview);
                preview.transform.SetParent(_wellsLayout);
                // Appending each row last keeps rows in the order of WellboreIdentifiers.
                preview.transform.SetAsLastSibling();
                preview.Init(wellId.NameRef, numLogGraphs, numScatterPlots, numPieCharts);
                preview.gameObject.SetActive(true);
            }
            
            // The theme is applied after the rows exist, so new rows are coloured and included
            // among the button's graphics.
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style) {
            // GetGraphics runs at call time, so it covers only the rows active now.
            _buildButton.SetSelectableColors(SelectableStyle.ListItem, GetGraphics().ToArray());

            _buildNameLabel.StyleText();
            _auditText.StyleText();
            _auditText.SetAlpha(.75f);
            
            foreach (var preview in _activeWellPreviews) {
                preview.SetTheme(style);
            }
        }

        public BuildPreviewUi BaseInit(Pool<WellPreviewUi> wellPreviewPool) {
            if (_baseInited) return this;
            _baseInited = true;
            
            _wellPreviewPool = wellPreviewPool;
            // The guard adds this listener once. OnBuild is read at click time, so it can be
            // reassigned later.
            _buildButton.onClick.AddListener(() => OnBuild?.Invoke());
            return this;
        }

        private readonly List<WellPreviewUi> _activeWellPreviews = new List<WellPreviewUi>();
        
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());
        private RectTransform _rectTr;

        public void ClearWellPreviews() {
            _activeWellPreviews.ReturnToPoolAndClear(_wellPreviewPool);
        }

        private IEnumerable<Graphic> GetGraphics() {
            yield return _buildNameLabel;
            yield return _auditText;
            foreach (var wellPreviewUi in _activeWellPreviews) {
                foreach (var graphic in wellPreviewUi.GetGraphics()) {
                    yield return graphic;
                }
            }
        } 
    }
}
