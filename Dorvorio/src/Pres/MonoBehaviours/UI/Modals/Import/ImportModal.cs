/*
 * Runs the import modal as a small state machine over ImportType. It has one button page (None)
 * and four import pages, each a content object, and SetContainerActive keeps exactly one of them
 * visible. Button clicks and Options menu rows call SetImport, which sets the header, the
 * documentation URL and the visible page, and can start a file import. The active type is a static
 * field, read again whenever the modal opens, closes or is clicked outside. Init wires the
 * content, buttons, open and close handlers and theme, and must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.DocumentImport;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.SurfaceImport;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import
{
    public class ImportModal : ModalBase
    {
        /// <summary>
        /// None means the button page; each other value maps to one content object.
        /// </summary>
        public enum ImportType
        {
            None,
            Shape,
            Surface,
            Attachments,
            ProductionProfile
        }

        /// <summary>
        /// Size returned by ModalSize for every page, 656 by 492.
        /// </summary>
        public static readonly Vector2 BaseSize = new Vector2(656, 492);
        /// <summary>
        /// Backs ModalHeader; UpdateHeader keeps it equal to the header shown.
        /// </summary>
        private        string          _header  = "Import";

        [Header("Buttons")]
        [SerializeField]
        private RectTransform _buttonContainer;
        [SerializeField]
        private TMP_Text _mapObjectsHeader;
        [SerializeField]
        private ImportButtonUi _shapeImportButton;
        [SerializeField]
        private ImportButtonUi _surfaceImportButton;
        [SerializeField]
        private TMP_Text _metaDataHeader;
        [SerializeField]
        private ImportButtonUi _documentImportButton;
        [SerializeField]
        private ImportButtonUi _productionProfileImportButton;
        [Header("Content")]
        [SerializeField]
        private ShapeImportUi _shapeImport;
        [SerializeField]
        private SurfaceImportUi _surfaceImport;
        [SerializeField]
        private DocumentImportUi _documentImport;
        [SerializeField]
        private ProductionProfileImportUi _productionProfileImport;
        /// <summary>
        /// Static, so every ImportModal instance shares it and it survives a close and reopen.
        /// OnSetOpen, OnSetClose, CloseOnClickOutside, RestartCurrentImport and GetOptions all
        /// branch on it.
        /// </summary>
        private static ImportType _activeImportType;

        /// <summary>
        /// Builds a fresh five-element array on each read: the button page first, then the four
        /// import contents.
        /// </summary>
        private GameObject[] AllContent
        {
            get
            {
                return new GameObject[]
                {
                    _buttonContainer.gameObject, _shapeImport.gameObject, _surfaceImport.gameObject,
                    _documentImport.gameObject, _productionProfileImport.gameObject,
                };
            }
        }

        public ShapeImportUi ShapeImport => _shapeImport;
        public SurfaceImportUi SurfaceImport => _surfaceImport;

        public override bool ContainsDocumentation => true;
        public override string ModalHeader => _header;
        public override Vector2 ModalSize => BaseSize;
        public override IMenuRow[] Options => GetOptions();

        /// <summary>
        /// Order matters. Contents and buttons are initialised before the click delegates are
        /// assigned, and SetMainPage runs before theming, so the modal starts on the button page
        /// with None active.
        /// </summary>
        public override void Init ()
        {
            _shapeImport.Init();
            _surfaceImport.Init();
            _documentImport.Init();
            _productionProfileImport.Init();

            _shapeImportButton.InitButton();
            _surfaceImportButton.InitButton();
            _documentImportButton.InitButton();
            _productionProfileImportButton.InitButton();

            _shapeImportButton.OnClick = () => { SetImport(ImportType.Shape); };
            _surfaceImportButton.OnClick = () => { SetImport(ImportType.Surface); };
            _documentImportButton.OnClick = () => { SetImport(ImportType.Attachments); };
            _productionProfileImportButton.OnClick = () => { SetImport(ImportType.ProductionProfile); };

            // From here on, each open and close runs the reopen and cleanup logic below.
            IsOpen.OnTrue += OnSetOpen;
            IsOpen.OnFalse += OnSetClose;
            SetMainPage();

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        /// <summary>
        /// Styles the choice buttons, tints both section headers with the style's blue, then themes
        /// each import content.
        /// </summary>
        public override void SetTheme (IUiStyle style)
        {
            ImportButtonUi[] buttons =
            {
                _shapeImportButton, _surfaceImportButton, _documentImportButton, _productionProfileImportButton,
                _documentImportButton,
            };

            foreach (ImportButtonUi button in buttons)
            {
                button.SetTheme(style);
            }

            // StyleText runs before the color is set, so the blue assigned next overrides whatever
            // color it applied.
            ComponentStyling.StyleText(_mapObjectsHeader);
            _mapObjectsHeader.color = style.UiBlue;
            ComponentStyling.StyleText(_metaDataHeader);
            _metaDataHeader.color = style.UiBlue;

            _shapeImport.SetTheme(style);
            _surfaceImport.SetTheme(style);
            _documentImport.SetTheme(style);
            _productionProfileImport.SetTheme(style);
        }

        /// <summary>
        /// Clears the predefined-asset flag only when the production profile page was active, so
        /// the flag does not carry into the next open.
        /// </summary>
        private void OnSetClose ()
        {
            if (_activeImportType == ImportType.ProductionProfile)
                _productionProfileImport.ImportWithPredifinedAsset = false;
        }

        /// <summary>
        /// On reopen, the stored type decides the page. If a content's state has reached
        /// ImportCompleted or any later enum value, the modal returns to the button page; an
        /// unfinished import stays where it was. For example, a surface import left at
        /// ImportCompleted reopens on the buttons. FixInvisibleTabButtons runs before that check.
        /// </summary>
        private void OnSetOpen ()
        {
            switch (_activeImportType)
            {
                case ImportType.None:
                    SetDocumentationUrl();

                    break;
                case ImportType.Shape:
                    _shapeImport.FixInvisibleTabButtons();

                    // The >= compares enum values by declaration order, so states declared after
                    // ImportCompleted also count as finished.
                    if (_shapeImport.ImportState.Value >= ShapeImportUi.State.ImportCompleted)
                        SetMainPage();

                    break;
                case ImportType.Surface:
                    _surfaceImport.FixInvisibleTabButtons();

                    if (_surfaceImport.ImportState.Value >= SurfaceImportUi.State.ImportCompleted)
                        SetMainPage();

                    break;
                case ImportType.Attachments:
                    _documentImport.FixInvisibleTabButtons();

                    if (_documentImport.ImportState.Value >= DocumentImportUi.State.ImportCompleted)
                        SetMainPage();

                    break;
                case ImportType.ProductionProfile:
                    _productionProfileImport.FixInvisibleTabButtons();

                    if (_productionProfileImport.ImportState.Value >=
                        ProductionProfileImportUi.State.ImportCompleted)
                        SetMainPage();

                    break;
                default:
                    // Reached only for a value outside the declared enum members.
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Static entry point. It opens ImportModal through the main canvas modals container, then
        /// forces the button page; the Home menu row uses it.
        /// </summary>
        public static void SetStartPage ()
        {
            var modalsContainer = AppManagers.UiManager.Instance.Canvases.MainCanvas.ModalsContainer;
            ImportModal m = modalsContainer.Open<ImportModal>();
            m.SetMainPage();
        }

        /// <summary>
        /// Resets the header and active type, shows only the button container and sets the
        /// documentation URL with no argument.
        /// </summary>
        public void SetMainPage ()
        {

            UpdateHeader("Import");
            _activeImportType = ImportType.None;
            SetContainerActive(_buttonContainer.gameObject);
            SetDocumentationUrl();
        }

        /// <summary>
        /// Re-selecting the page already active returns early, so a repeated click does not restart
        /// its file import. None always passes, and a non-null mapObject forces the call through.
        /// Example: with Shape active, SetImport(Shape) returns at once, while
        /// SetImport(ProductionProfile, true, obj) with ProductionProfile active still runs and
        /// calls OpenAndInitFileImport(obj).
        /// </summary>
        public void SetImport (ImportType type, bool initImport = true, MapObject mapObject = null)
        {
            if (type != ImportType.None && type == _activeImportType && mapObject == null)
                return;

            // Stored before the switch so the reopen, close and menu logic see the new page.
            _activeImportType = type;

            switch (type)
            {
                case ImportType.None:
                    SetMainPage();

                    break;
                case ImportType.Shape:
                    UpdateHeader("Import shape");

                    // With initImport false the page is shown without starting a new file import.
                    if (initImport)
                        _shapeImport.OpenAndInitFileImport();

                    SetContainerActive(_shapeImport.gameObject);
                    SetDocumentationUrl(_shapeImport.DocumentationUrl);

                    break;
                case ImportType.Surface:
                    UpdateHeader("Import surface");

                    if (initImport)
                        _surfaceImport.OpenAndInitFileImport();

                    SetContainerActive(_surfaceImport.gameObject);
                    SetDocumentationUrl(_surfaceImport.DocumentationUrl);


                    break;
                case ImportType.Attachments:
                    UpdateHeader("Import documents");

                    if (initImport)
                        _documentImport.OpenAndInitFileImport();

                    SetContainerActive(_documentImport.gameObject);
                    SetDocumentationUrl(_documentImport.DocumentationUrl);

                    break;
                case ImportType.ProductionProfile:
                    UpdateHeader("Import production profile");

                    // Only this case uses mapObject; the other cases ignore it.
                    if (initImport)
                        _productionProfileImport.OpenAndInitFileImport(mapObject);

                    SetContainerActive(_productionProfileImport.gameObject);
                    SetDocumentationUrl(_productionProfileImport.DocumentationUrl);

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Keeps _header, which ModalHeader returns, in step with the header set on the base.
        /// </summary>
        private void UpdateHeader (string header)
        {
            _header = header;
            SetHeader(header);
        }

        /// <summary>
        /// Resets only the active content and does nothing on the button page. The "Reset import
        /// progress" row, which GetOptions offers only away from the button page, calls it.
        /// </summary>
        private void RestartCurrentImport ()
        {
            switch (_activeImportType)
            {
                case ImportType.None:
                    break;
                case ImportType.Shape:
                    _shapeImport.Reset();

                    break;
                case ImportType.Surface:
                    _surfaceImport.Reset();

                    break;
                case ImportType.Attachments:
                    _documentImport.Reset();

                    break;
                case ImportType.ProductionProfile:
                    _productionProfileImport.Reset();

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Activates the entry equal to import and deactivates every other entry. An object not in
        /// AllContent leaves all five hidden.
        /// </summary>
        private void SetContainerActive (GameObject import)
        {
            foreach (GameObject go in AllContent)
            {
                go.SetActive(go == import);
            }
        }

        /// <summary>
        /// Blocks closing while the active shape, surface or document content has popups open. The
        /// button page allows it, and the production profile page always allows it but first clears
        /// the predefined-asset flag.
        /// </summary>
        public override bool CloseOnClickOutside ()
        {
            switch (_activeImportType)
            {
                case ImportType.None:
                    return true;
                case ImportType.Shape:
                    return !_shapeImport.HasOpenPopups;
                case ImportType.Surface:
                    return !_surfaceImport.HasOpenPopups;
                case ImportType.Attachments:
                    return !_documentImport.HasOpenPopups;
                case ImportType.ProductionProfile:
                    _productionProfileImport.ImportWithPredifinedAsset = false;

                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reused across calls so each read of Options fills the same list.
        /// </summary>
        private readonly List<IMenuRow> _optionsCache = new List<IMenuRow>();

        /// <summary>
        /// Rebuilt on each read of Options, so the reset row follows the current page: five rows on
        /// the button page, seven elsewhere (five actions, a separator and the reset action).
        /// ToArray returns a copy, so the next Clear does not alter an array already handed out.
        /// </summary>
        private IMenuRow[] GetOptions ()
        {
            _optionsCache.Clear();
            _optionsCache.Add(new LabeledAction("Home", SetStartPage));
            _optionsCache.Add(new LabeledAction("Import shape", () => { SetImport(ImportType.Shape); }));
            _optionsCache.Add(new LabeledAction("Import surface", () => { SetImport(ImportType.Surface); }));
            _optionsCache.Add(new LabeledAction("Import document", () => { SetImport(ImportType.Attachments); }));
            _optionsCache.Add(new LabeledAction("Import production profile", () => {SetImport(ImportType.ProductionProfile);}));

            if (_activeImportType != ImportType.None)
            {
                 _optionsCache.Add(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine));
                _optionsCache.Add(new LabeledAction("Reset import progress", RestartCurrentImport)); 
            }

            return _optionsCache.ToArray();
        }
    }
}
