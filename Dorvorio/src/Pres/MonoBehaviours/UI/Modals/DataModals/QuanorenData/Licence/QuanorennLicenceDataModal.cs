/*
 * Shows one licence record in a modal and can export the same record as a spreadsheet.
 * OpenLicenceModel is the entry point: it passes the model to SetLicence, then opens the modal.
 * SetLicence fills the labels, the ownership doughnut, pooled rows for prospect names and
 * pre-drill volumes, and "Data missing" placeholders. It then calls SetTheme and finally
 * highlights the current status. The pools that SetLicence uses are created in Init, so Init has
 * to have run first. ExportExcel writes whatever model SetLicence last stored. _dataMissingText
 * and the cached NPD graph fields carry state from one SetLicence call to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.Utils.WebGlUtils;
using Dorvorio.Startup;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using Dorvorio.Shared.Models.JALLATOR;
using Object = UnityEngine.Object;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Licence
{
    public class QuanorennLicenceDataModal : ModalBase
    {
        /// <summary>
        /// Returned as the modal sub-header for every licence.
        /// </summary>
        public const string JallatorName = "JALLATOR BD Book";
        
        [SerializeField] private TMP_Text _nameLabel;
        /// <summary>
        /// Holds one text per status. SetTheme dims all of them to half alpha, and SetLicence then
        /// highlights the one that matches the model's status.
        /// </summary>
        [SerializeField] private StatusElements _status;
        
        [Space, SerializeField] private TMP_Text _ownershipHeader;
        [SerializeField] private WMG_GraphRenderer _JallatorOwnershipGraph;
        [SerializeField] private RectTransform _npdOwnershipGraphContainer;
        [SerializeField] private TabsController _ownershipGraphTabs;

        [Space, SerializeField] private LabeledElement _awardRound;
        [SerializeField] private LabeledElement _validDate;
        [SerializeField] private LabeledElement _drillDate;
        [SerializeField] private LabeledScrollableText _recentWellDrilled;
        [SerializeField] private LabeledScrollableText _rig;
        [SerializeField] private LabeledScrollableText _wellType;
        [SerializeField] private LabeledScrollableText _blocks;
        [SerializeField] private LabeledScrollableText _areaSection;
        [SerializeField] private LabeledScrollableText _region;

        [Space, SerializeField] private TMP_Text _prospectOrDiscoveryHeader;
        [SerializeField] private RectTransform _prospectOrDiscoveryLayout;
        [SerializeField] private TMP_Text _prospectOrDiscoveryDataMissing;
        [SerializeField] private CanvasGroup _prospectOrDiscoveryCg;

        [Space, SerializeField] private TMP_Text _preDrillVolumesMainHeader;
        [SerializeField] private RectTransform _preDrillVolumesLayout;
        [SerializeField] private TMP_Text _preDrillVolumesDataMissing;
        [SerializeField] private CanvasGroup _preDrillVolumesCg;

        [Space, SerializeField] private TMP_Text _recentUpdateHeader;
        [SerializeField] private TMP_Text _recentUpdateDate;
        [SerializeField] private TMP_Text _recentUpdateInfo;
        [SerializeField] private ScrollRect _recentUpdateScrollRect;
        [SerializeField] private TMP_Text _recentUpdateDataMissing;
        [SerializeField] private CanvasGroup _recentUpdateCg;

        [Space, SerializeField] private Button _sourceButton;
        [SerializeField] private TMP_Text _pageNumberText;
        
        [Space, SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _mboe;
        [SerializeField] private TMP_Text _cos;
        
        [Space, SerializeField] private QuanorennAttribution _quanorennAttribution;
        [SerializeField] private TMP_Text _sourceLink;

        /// <summary>
        /// The arrays in this group are only read by SetTheme, which restyles every element in
        /// them.
        /// </summary>
        [Header("Stylables"), SerializeField] private TMP_Text[] _text;
        [SerializeField] private ScrollRect[] _scrollRects;
        [SerializeField] private Image[] _borders;
        [SerializeField] private Image[] _scrollIndicators;
        [SerializeField] private LabeledScrollableText[] _scrollableText;

        /// <summary>
        /// After new content is set, these layouts are force-rebuilt at once and again on a later
        /// frame.
        /// </summary>
        [Space, SerializeField] private RectTransform[] _rebuildLayouts;

        [Header("Prefabs"), SerializeField] private PreDrillVolumeRowUi _preDrillVolumeItemPrefab;
        [SerializeField] private ProspectOrDiscoveryItemUi _prospectRefItemPrefab;

        [Header("Sprites")]
        [SerializeField] private Sprite _exportSprite;

        /// <summary>
        /// Created in Init. New instances are parented under the matching layout, activated when
        /// taken and deactivated when returned.
        /// </summary>
        private Pool<PreDrillVolumeRowUi> _preDrillUiPool;
        private Pool<ProspectOrDiscoveryItemUi> _prospectRefPool;

        /// <summary>
        /// These lists track the items taken from the pools, so that the next SetLicence can return
        /// them before building new rows.
        /// </summary>
        private readonly List<PreDrillVolumeRowUi> _activePreDrillUi = new List<PreDrillVolumeRowUi>();
        private readonly List<ProspectOrDiscoveryItemUi> _activeProspectRefUi = new List<ProspectOrDiscoveryItemUi>();
        /// <summary>
        /// Holds the text elements that currently show the placeholder. SetTheme italicises and
        /// dims them, and SetLicence resets their font style and clears the list before filling it
        /// again.
        /// </summary>
        private readonly List<TMP_Text> _dataMissingText = new List<TMP_Text>();

        private string[] _statuses = new[]
        {
            "In progress", "Firm", "Decided", "Planned", "Undecided", "Unknown", "Part of Field", "Add award",
            "Relinq'd"
        };

        private string _contactMail;
        private string _websiteUrl;
        private string _bdBookUrl;
        private string _bdBookDisclaimer;
        private QuanorennLicenceModel _model;
        /// <summary>
        /// Records which DorvorioId the graph in the NPD container belongs to. It is only set once
        /// a pie tab has actually been reparented, and it is reset when that graph is destroyed.
        /// </summary>
        private Guid _npdOwnershipGraphId;
        private GameObject _npdOwnershipGraph;

        [System.Serializable]
        private struct StatusElements
        {
            public TMP_Text InProgress;
            public TMP_Text Firm;
            public TMP_Text Decided;
            public TMP_Text Planned;
            public TMP_Text Undecided;
            public TMP_Text Unknown;
            public TMP_Text PartOfField;
            public TMP_Text AddAward;
            public TMP_Text Relinqd;

            /// <summary>
            /// Builds a new array on every access, always in the same fixed order.
            /// </summary>
            public TMP_Text[] All =>
                new[]
                {
                    InProgress,
                    Firm,
                    Decided,
                    Planned,
                    Undecided,
                    Unknown,
                    PartOfField,
                    AddAward,
                    Relinqd,
                };

            /// <summary>
            /// Matching is case-insensitive because the status is lowercased first, so "Firm" and
            /// "FIRM" both return Firm. Any other string returns null. The status must not be null,
            /// since ToLower is called on it.
            /// </summary>
            public TMP_Text GetStatusText(string status)
            {
                switch (status.ToLower())
                {
                    case "in progress":
                        return InProgress;
                    case "firm":
                        return Firm;
                    case "decided":
                        return Decided;
                    case "planned":
                        return Planned;
                    case "undecided":
                        return Undecided;
                    case "unknown":
                        return Unknown;
                    case "part of field":
                        return PartOfField;
                    case "add award":
                        return AddAward;
                    case "relinq'd":
                        return Relinqd;
                }

                return null;
            }
        }

        /// <summary>
        /// Falls back to an empty header while no model has been set.
        /// </summary>
        public override string ModalHeader => _model?.Licence ?? "";
        public override string ModalSubHeader => JallatorName;
        public override Vector2 ModalSize => new Vector2(610, 480);
        /// <summary>
        /// Offers a single Export entry that runs ExportExcel on the current model.
        /// </summary>
        public override IMenuRow[] Options => new[] { new LabeledAction("Export", _exportSprite, ExportExcel) };

        /// <summary>
        /// Colours are built from 0–255 channels. _wBlue is used for labels and section headers,
        /// and _wGreen marks the current status.
        /// </summary>
        private Color _wBlue => ColorTools.ToUnityColor(21, 176, 213);
        private Color _wGreen => ColorTools.ToUnityColor(134, 179, 68);

        public override void Init()
        {
            _preDrillUiPool = new Pool<PreDrillVolumeRowUi>(
                () => Object.Instantiate(_preDrillVolumeItemPrefab, _preDrillVolumesLayout),
                i => i.gameObject.SetActive(true),
                i => i.gameObject.SetActive(false));

            _prospectRefPool = new Pool<ProspectOrDiscoveryItemUi>(
                () => Object.Instantiate(_prospectRefItemPrefab, _prospectOrDiscoveryLayout),
                i => i.gameObject.SetActive(true),
                i => i.gameObject.SetActive(false));

            _quanorennAttribution.InitBase(false);

            // The source button stays disabled until the JALLATOR properties load; on failure it
            // remains disabled and the attribution links are never set.
            _sourceButton.interactable = false;
            DataManagerFactory.GetJallatorLicenceManager().GetJallatorProperties((properties, success) =>
            {
                _sourceButton.interactable = success;
                if (!success)
                    return;

                _bdBookUrl = properties.LicenceBdBookUrl;
                _bdBookDisclaimer = properties.ModalDisclaimer;
                _contactMail = properties.ContactEmail;
                _websiteUrl = properties.WebsiteUrl;
                // The attribution links and the source button URL are only set once the properties
                // have loaded successfully.
                _quanorennAttribution.InitLinks(_websiteUrl, _bdBookDisclaimer, _contactMail);
                _sourceButton.OpenURLOnClick(_bdBookUrl);
            });
        }

        /// <summary>
        /// Restyles every element. SetLicence calls this after each content change, so pooled rows
        /// and placeholder texts added during that call are styled as well. All status texts are
        /// reset to half alpha here, which is why the status highlight has to be applied after this
        /// method runs.
        /// </summary>
        public override void SetTheme(IUiStyle style)
        {
            foreach (var field in _status.All)
            {
                field.StyleText();
                field.SetAlpha(0.5f);
            }

            foreach (var scrollableLabel in _scrollableText)
            {
                scrollableLabel.SetTheme(style);
                scrollableLabel.LabelElement.color = _wBlue;
                // This depends on the child order of the scrollable-text prefab: the third and
                // fourth children under its second child are coloured UiMedium.
                scrollableLabel.transform.GetChild(1).GetChild(2).GetComponent<Image>().color = style.UiMedium;
                scrollableLabel.transform.GetChild(1).GetChild(3).GetComponent<Image>().color = style.UiMedium;
            }

            foreach (var labeledElement in new[] {_awardRound, _validDate, _drillDate})
            {
                labeledElement.SetTheme(style);
                labeledElement.LabelElement.color = _wBlue;
            }

            new []
            {
                _prospectOrDiscoveryHeader,
                _preDrillVolumesMainHeader,
                _ownershipHeader,
                _recentUpdateHeader,
                _recentUpdateDate,
                _recentUpdateInfo,
            }.StyleText(TextType.Menu);

            // The three section placeholders are always shown in italics at half alpha.
            foreach (var missingData in new[]
                     {
                         _prospectOrDiscoveryDataMissing,
                         _preDrillVolumesDataMissing,
                         _recentUpdateDataMissing,
                     })
            {
                missingData.StyleText();
                missingData.fontStyle = FontStyles.Italic;
                missingData.SetAlpha(0.5f);
            }

            // Only the pooled items currently in use are restyled. Items sitting in the pool are
            // picked up on the next call.
            foreach (var refUi in _activeProspectRefUi)
            {
                refUi.SetTheme(style);
            }

            foreach (var preDrillUi in _activePreDrillUi)
            {
                preDrillUi.SetTheme(style);
            }
            
            // These colours are assigned after the Menu styling above, so blue is the final colour
            // whatever that styling sets.
            _ownershipHeader.color = _wBlue;
            _prospectOrDiscoveryHeader.color = _wBlue;
            _preDrillVolumesMainHeader.color = _wBlue;
            _recentUpdateHeader.color = _wBlue;
            _sourceButton.StyleLink(_sourceButton.GetComponent<TMP_Text>(), style);
            _sourceButton.StyleSubElements(style);
            _pageNumberText.StyleText();
            _pageNumberText.SetAlpha(0.6f);
            
            _name.StyleText();
            _mboe.StyleText();
            _cos.StyleText();
            
            _sourceLink.StyleText();

            _quanorennAttribution.SetTheme(style);
            _text.StyleTextKeepSize();
            foreach (var scroll in _scrollRects)
            {
                scroll.StyleScrollRect(style);
            }

            foreach (var border in _borders)
            {
                border.color = style.Button;
            }

            foreach (var scrollIndicator in _scrollIndicators)
            {
                scrollIndicator.color = style.UiMedium;
            }

            // This list was filled by SetLicence just before it called this method, so only fields
            // showing "Data missing" turn italic.
            foreach (var tmp in _dataMissingText)
            {
                tmp.fontStyle = FontStyles.Italic;
                tmp.SetAlpha(0.5f);
            }
            
            _ownershipGraphTabs.SetTheme(style);
            // The date is dimmed after its Menu styling above, so the styling does not override
            // the reduced alpha.
            _recentUpdateDate.SetAlpha(0.75f);
        }

        /// <summary>
        /// The licence is set before Open, so the content is already in place when the modal
        /// appears.
        /// </summary>
        public static void OpenLicenceModel(QuanorennLicenceModel model)
        {
            var modalsContainer = UiManager.Instance.Canvases.MainCanvas.ModalsContainer;
            modalsContainer.GetModal<QuanorennLicenceDataModal>().SetLicence(model);
            modalsContainer.Open<QuanorennLicenceDataModal>();
        }

        /// <summary>
        /// A colour that prints the same as the fallback gray means the company has no colour of
        /// its own. In that case a random grey is returned, which can differ on each call.
        /// </summary>
        private Color GetColor(string company)
        {
            var rgb = ColorManager.Instance.GetLicenceeColor(company);
            return rgb.ToString() != ColorManager.FallbackGrayColor.ToString() ? rgb.ToUnityColor(1f) : ColorTools.RandomGrey();
        }

        /// <summary>
        /// The file name comes from the licence: a licence "PL001" gives "jallator_PL001.xlsx". The
        /// workbook is only built when the dialog was not cancelled, and only written when a path
        /// was returned.
        /// </summary>
        private void ExportExcel()
        {
            var fileName = $"jallator_{_model.Licence}.xlsx";
           
            PlatformSpecificCodeSwitcher.ExportExcelFile(fileName, (cancelled, path) =>
            {
                if (!cancelled)
                {
                    // There are 18 headers, and they line up column by column with the 18 cells
                    // written below. A new column must be added at the same position in both
                    // places.
                    string[] headers = new string[]
                    {
                        "Licence", "Ownership", "Award round", "Valid date", "Status", "Drill date",
                        "Prospect/discovery name", "Pre drill Volumes and CoS", "Recent Well Drilled", "Rig", "NpdId",
                        "Block numbers", "Area section", "Region", "Page number ", "Date Updated", "Update Info",
                        "WellType"
                    };

                    
                    IWorkbook workbook = new XSSFWorkbook();
                    ISheet excelSheet = workbook.CreateSheet("JALLATOR Licence Data");

                    IRow headerRow = excelSheet.CreateRow(0);
                    for (int i = 0; i < headers.Length; i++)
                    {
                        headerRow.CreateCell(i).SetCellValue(headers[i]);
                    }
                    
                    IRow row = excelSheet.CreateRow(1);

                    // The post-increment gives each cell the next column index, starting at 0.
                    int num = 0;
                    row.CreateCell(num++).SetCellValue(_model.Licence);
                    // Each owner is written as its NPD name and share text, and the owners are
                    // separated by commas.
                    string ownershipText = string.Join(", ", _model.CompanyOwnership.Select(ownership => ownership.NpdName + " " + ownership.CompanyShareAsText));
                    row.CreateCell(num++).SetCellValue(ownershipText);
                    row.CreateCell(num++).SetCellValue(_model.AwardRound);
                    row.CreateCell(num++).SetCellValue(_model.ValidDate);
                    row.CreateCell(num++).SetCellValue(_model.Status);
                    row.CreateCell(num++).SetCellValue(_model.DrillDate);
                    string prospectRefName = string.Join(", ", _model.ProspectOrDiscoveryName);
                    row.CreateCell(num++).SetCellValue(prospectRefName);
                    // Entries are separated by "; " because each entry already uses spaces between
                    // its name, mboe and cos.
                    string preDrillVolume = string.Join("; ", _model.PreDrillVolumesCos.Select(preDrill => preDrill.Name + " " + preDrill.Mboe + " " + preDrill.Cos));
                    row.CreateCell(num++).SetCellValue(preDrillVolume);
                    row.CreateCell(num++).SetCellValue(_model.RecentWellDrilled);
                    row.CreateCell(num++).SetCellValue(_model.Rig);
                    row.CreateCell(num++).SetCellValue(_model.NpdId);
                    // Missing blocks become an empty cell rather than failing the join.
                    string blocks = _model.Blocks != null ? string.Join(", ", _model.Blocks) : string.Empty;
                    row.CreateCell(num++).SetCellValue(blocks);
                    row.CreateCell(num++).SetCellValue(_model.AreaSection);
                    row.CreateCell(num++).SetCellValue(_model.Region);
                    // The page number is written as stored, even when it is negative, whereas the
                    // modal shows the placeholder for that case.
                    row.CreateCell(num++).SetCellValue(_model.PageNumber);
                    row.CreateCell(num++).SetCellValue(_model.DateUpdated);
                    row.CreateCell(num++).SetCellValue(_model.UpdateInfo);
                    row.CreateCell(num++).SetCellValue(_model.WellType);
                    if (path != null)
                    {
                        // FileMode.Create overwrites any existing file at the chosen path.
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            workbook.Write(fileStream);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Steps run in this order: fill the content, apply the theme, highlight the status,
        /// rebuild the layouts, then fetch the NPD graph if needed.
        /// </summary>
        private void SetLicence(QuanorennLicenceModel model)
        {
            _model = model;
            SetHeader(model.Licence);
            _nameLabel.text = model.Licence;
            _nameLabel.StyleText();
            // Each licence opens on the first ownership tab.
            _ownershipGraphTabs.SetTab(0);
            // One doughnut slice per ownership entry, labelled with the Quanorenn name but
            // coloured by the NPD name, so a company keeps the same colour as elsewhere in the
            // app.
            var pieItems = new PieGraphModel.PieItem[model.CompanyOwnership.Length];
            for (int i = 0; i < model.CompanyOwnership.Length; i++)
            {
                JallatorOwnership ownership = model.CompanyOwnership[i];
                // The share is cast to float for the pie item.
                pieItems[i] = new PieGraphModel.PieItem(ownership.QuanorenName, (float)ownership.CompanyShare, GetColor(ownership.NpdName));
            }

            _JallatorOwnershipGraph.InitPieGraph(new PieGraphModel(SerializablePieGraphModel.PieType.Doughnut, pieItems), true, true);

            // The previous licence's rows go back to their pools before the new rows are taken.
            _activePreDrillUi.ReturnToPoolAndClear(_preDrillUiPool);
            _activeProspectRefUi.ReturnToPoolAndClear(_prospectRefPool);

            // Only the first name is tested. For example, [" ", "X"] is treated as missing, while
            // ["X", " "] shows both names, including the blank one.
            var hasProspectOrDiscoveryName = model.ProspectOrDiscoveryName.Length != 0 && !model.ProspectOrDiscoveryName.GetFirst().IsNullOrWhitespace(); 
            _prospectOrDiscoveryDataMissing.gameObject.SetActive(!hasProspectOrDiscoveryName);
            // A section without data is dimmed to 0.4 alpha and shows its placeholder.
            _prospectOrDiscoveryCg.alpha = hasProspectOrDiscoveryName ? 1 : 0.4f;
            if (hasProspectOrDiscoveryName)
            {
                foreach (var prospectRefName in model.ProspectOrDiscoveryName)
                {
                    var ui = _prospectRefPool.Get().Init(prospectRefName);
                    _activeProspectRefUi.Add(ui);
                }
            }
            
            // As with the prospect names, only the first entry's HasData decides whether the whole
            // section is shown.
            var hasPreDrillVolumesCos = model.PreDrillVolumesCos.Length != 0 && model.PreDrillVolumesCos.GetFirst().HasData;
            _preDrillVolumesDataMissing.gameObject.SetActive(!hasPreDrillVolumesCos);
            _preDrillVolumesCg.alpha = hasPreDrillVolumesCos ?  1 : 0.4f;
            if (hasPreDrillVolumesCos)
            {
                foreach (var preDrill in model.PreDrillVolumesCos)
                {
                    var ui = _preDrillUiPool.Get().Init(preDrill);
                    _activePreDrillUi.Add(ui);
                }
            }

            // The recent update section depends on UpdateInfo alone. The date is still shown when
            // it is present.
            var hasRecentUpdate = !model.UpdateInfo.IsNullOrWhitespace();
            _recentUpdateDataMissing.gameObject.SetActive(!hasRecentUpdate);
            _recentUpdateCg.alpha = hasRecentUpdate ? 1 : 0.4f;
            
            // The previous placeholders are switched back to normal style before the list is
            // cleared, because the same elements may now receive real text.
            foreach (var tmp in _dataMissingText)
            {
                tmp.fontStyle = FontStyles.Normal;
            }
            _dataMissingText.Clear();

            string dataMissingText = "Data missing";
            // A null or whitespace value shows "Data missing" and registers the element so that
            // SetTheme italicises and dims it.
            void SetAndRegisterText(TMP_Text textElement, string text)
            {
                var hasText = !text.IsNullOrWhitespace();
                textElement.text = hasText ? text : dataMissingText;
                if (!hasText)
                    _dataMissingText.Add(textElement);
            }
            
            SetAndRegisterText(_awardRound.Text, model.AwardRound);
            SetAndRegisterText(_validDate.Text, model.ValidDate);
            SetAndRegisterText(_drillDate.Text, model.DrillDate);
            SetAndRegisterText(_recentWellDrilled.TextElement, model.RecentWellDrilled);
            SetAndRegisterText(_rig.TextElement, model.Rig);
            SetAndRegisterText(_blocks.TextElement, model.Blocks != null ? string.Join(", ", model.Blocks) : string.Empty);
            SetAndRegisterText(_areaSection.TextElement, model.AreaSection);
            // The region code is expanded before the blank check. Unknown codes pass through
            // unchanged, and null still becomes the placeholder.
            SetAndRegisterText(_region.TextElement, GetRegionName(model.Region));
            SetAndRegisterText(_recentUpdateInfo, model.UpdateInfo);
            // Well type gets no placeholder. The row is simply hidden when the code is blank.
            _wellType.ContentText = GetWellType(model.WellType);
            _wellType.gameObject.SetActive(!model.WellType.IsNullOrWhitespace());
            _recentUpdateDate.text = model.DateUpdated ?? "";
            // A negative page number shows the placeholder, but it is not added to
            // _dataMissingText, so it is not italicised.
            _pageNumberText.text = model.PageNumber >= 0 ? $"Page: {model.PageNumber}" : dataMissingText;
            // The theme is applied after the placeholders have been registered, and before the
            // status highlight, which it would otherwise reset.
            SetTheme(ApplicationSettings.Theme.UiStyle);

            var statusText =_status.GetStatusText(model.Status);
            // This relies on Unity's implicit bool conversion, so an unmatched status (null) gets
            // no highlight.
            if (statusText)
            {
                statusText.StyleText(TextType.Header3);
                statusText.color = _wGreen;
            }
                
            foreach (var layout in _rebuildLayouts)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layout);
                // The lambda captures the foreach variable, which C# makes fresh on each
                // iteration, so each deferred call rebuilds its own layout.
                InputHandler.Instance.CallNextFrame(() => LayoutRebuilder.ForceRebuildLayoutImmediate(layout), 1);
            }

            // The NPD ownership graph is fetched once per DorvorioId; reopening the same licence
            // keeps the graph already reparented into the container, and a different id destroys
            // it before a new fetch.
            var npdGraphHasChanged = !_npdOwnershipGraphId.Equals(model.DorvorioId);
            // Unity's bool conversion also treats a graph that was already destroyed as absent.
            if (_npdOwnershipGraph && npdGraphHasChanged)
            {
                Destroy(_npdOwnershipGraph);
                _npdOwnershipGraphId = Guid.Empty;
                _npdOwnershipGraph = null;
            }
            
            if (npdGraphHasChanged)
            {
                // The NPD tab stays disabled until the callback finds a pie tab. If none is found,
                // the id is not recorded, so the next SetLicence for this licence fetches again.
                _ownershipGraphTabs.Tabs[1].Button.interactable = false;
                MapObject.GetInfoPanelView(model.DorvorioId, ip =>
                {
                    // Only pie graph tab content is kept and moved into the NPD container. The
                    // content of every other tab is destroyed.
                    foreach (var tab in ip.Tabs)
                    {
                        var content = tab.GetContent();
                        if (tab is GenericPieGraphTabView)
                        {
                            _ownershipGraphTabs.Tabs[1].Button.interactable = true;
                            content.SetParent(_npdOwnershipGraphContainer);
                            content.Stretch();
                            content.transform.localScale = Vector3.one;
                            _npdOwnershipGraphId = model.DorvorioId;
                            _npdOwnershipGraph = content.gameObject;
                        }
                        else
                        {
                            Destroy(content.gameObject);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Expands "W" and "A". The match is case-sensitive, and any other value, including null,
        /// is returned unchanged.
        /// </summary>
        private string GetWellType(string typeShort)
        {
            switch (typeShort)
            {
                case "W":
                    return "Wildcat";
                case "A":
                    return "Appraisal";
            }

            return typeShort;
        }
        
        /// <summary>
        /// Expands the four known region codes. Any other value is returned as given, and
        /// SetLicence then shows it or the placeholder.
        /// </summary>
        private string GetRegionName(string shortName)
        {
            switch (shortName)
            {
                case "NWS":
                    return "Norwegian Sea";
                case "NNS":
                    return "Northern North Sea";
                case "CNS":
                    return "Central North Sea";
                case "BS":
                    return "Barents Sea";
            }

            return shortName;
        }
    }
}
