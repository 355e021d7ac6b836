/*
 * Holds scene references for the import content pages: home and tab buttons, tab roots, a sidebar
 * preview, progress bars, sprites, styling arrays, prefabs and the controls of each tab, all
 * assigned in the Inspector. Its only logic is MapContainer, so code reading these fields depends
 * on them being set.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import
{
    public class ImportModalContent : MonoBehaviour
    {
        /// <summary>
        /// Returns the content of AttrScrollRect, so anything parented to MapContainer lands inside
        /// the attribute-mapping scroll view; reading it while AttrScrollRect is unassigned throws.
        /// </summary>
        public RectTransform MapContainer
        {
            get { return AttrScrollRect.content; }
        }
        public         Button           HomeButton;
        public         Graphic          TabButtonsBg;
        public         RectTransform    TabsContainer;
        /// <summary>
        /// Two faders, one for the tab button strip and one for the tab content.
        /// </summary>
        public         FadeableElement  TabsButtonsFader;
        public         FadeableElement  TabsContentFader;
        /// <summary>
        /// The six tab buttons are declared in the same order as the six content rects under Tabs:
        /// import, attribute map, asset, profile, layer and summary.
        /// </summary>
        [Header("Tab buttons")]
        public         Button           ImportTabButton;
        public         Button           AttributeMapTabButton;
        public         Button           AssignToAssetTabButton;
        public         Button           ProfileTabButton;
        public         Button           LayerTabButton;
        public         Button           SummaryTabButton;
        [Header("Tabs")]
        [SerializeField] 
        public         RectTransform    ImportContent;
        public         RectTransform    AttributeMapContent;
        public         RectTransform    AssignAssetContent;
        public         RectTransform    ProfileContent;
        public         RectTransform    LayerContent;
        public         RectTransform    SummaryContent;
        /// <summary>
        /// FeaturePreviewUi here is a scene instance, while FeaturePreviewUiPrefab below is a
        /// template of the same type.
        /// </summary>
        [Header("Sidebar preview")]
        [SerializeField]
        public         RectTransform    SidePanel;
        public         Image            PanelLine;
        public         FeaturePreviewLayout FeaturePreviewLayout;
        public         FeaturePreviewUi FeaturePreviewUi;
        public         CanvasGroup      PreviewCanvasGroup;
        public         Image            DataSourceIcon;
        public         Image            SubLayerIcon;
        public         Image            DataTypeCounterIcon;
        public         Image            SelectedAssetIcon;
        
        /// <summary>
        /// Each label follows the order of the icons above: data source, sub layer, data type
        /// counter.
        /// </summary>
        public         TMP_Text         DataSourceLabel;
        public         TMP_Text         SubLayerLabel;
        public         TMP_Text         DataTypeCounter;
        public         TMP_Text         ProfileSetLabel;
        public         TMP_Text         FilenameLabel;
        public         RectTransform    ProfileInfoHeader;
        public         RectTransform    CreateButtonSpaceOccupant; 
        public         RectTransform    SubLayerBorder;
        public         Button           CreateButton;
        public         Button           NextButton;
        [Space]
        public         TMP_Text         AssetLabel;
        public         MapObjectActionLayout MapObjectActionLayout;
        public         Button           GoToPositionButton;
        public         Button           GoToInfoPanelButton;
        public LayerInputButton LayerInputButtonPrefab;

        [Header("Upload status")]
        [SerializeField]
        public UIManagerProgressBarLoop LoopingLoadingBar;
        public ProgressBar ProgressLoadingBar;

        public TMP_Text   ProgressText;
        public TMP_Text   SuccessCountText;
        public TMP_Text   FailedCountText;

        public Image      FailedIcon;

        /// <summary>
        /// Two sprite pairs: valid and invalid, locked and unlocked.
        /// </summary>
        [Header("Sprites")]
        [SerializeField]
        public Sprite     ValidSprite;
        [SerializeField]
        public Sprite     InvalidSprite;
        public Sprite     LockedSprite;
        public Sprite     UnlockedSprite;
        
        /// <summary>
        /// Lengths are set in the Inspector; the arrays group texts, icons, data-type icons and
        /// light borders by the styling each receives.
        /// </summary>
        [Header("Stylables")]
        public         TMP_Text[]       TextTmp;
        public         Image[]          Icons;
        public         Image[]          DataTypeIcons;
        public         Image[]          LightBorders;
        [Header("Prefabs")]
        public         AttributeMapItem AttributeMapItemPrefab;
        public         FeaturePreviewUi FeaturePreviewUiPrefab;
        /// <summary>
        /// The fifteen controls from ImportContentInputGroup through UtmInputFader match the
        /// protected fields of ImportShapefileTab; ProdProfileInputContent is the one extra entry
        /// in this group.
        /// </summary>
        [Header("Import content")]
        [Space(5)]
        public         CanvasGroup      ImportContentInputGroup;
        public         Button           ImportFileButton;
        public         Image            FileValidIndicator;
        public         TMP_Text         FilePathText;
        public         TMP_Text         NumberOfEntriesText;
        public         TMP_Text         GeometryTypeText;
        public         TMP_Text         CoordinateSystemWktText;
        public         TMP_Text         IsUtmCoordinatesText;
        public         RectTransform    CoordinateIndicator;
        public         RectTransform    UtmInputContent;
        public         LabeledElement   DatumInput;
        public         LabeledElement   UtmZoneInput;
        public         TextMeshProUGUI  LatLongSummaryText;
        public         Toggle           ApplyUtmInputToggle;
        public         FadeableElement  UtmInputFader;
        public         RectTransform    ProdProfileInputContent;
        [Header("Set profile")]
        public         AttachmentProductionLayout ProfileLayout;
        public         NewProfileDrawer ProfileDrawer;
        public         TMP_InputField   ProfileItemInputFieldSearch;
        public         ScrollRect       ProfileSetScrollRect;
        public         UIManagerProgressBarLoop ProfileSetLoadingBar;
        /// <summary>
        /// Asset picking uses a MapObjectList with a search field, a clear button and its own
        /// looping loading bar.
        /// </summary>
        [Header("Asset loader")]
        public         MapObjectList    MapObjectList;
        public         TMP_InputField   ItemInputFieldSearch;
        public         Button           ClearSearchButton;
        public         Image            ListBackground;
        public         TMP_Text         SearchText;
        public         UIManagerProgressBarLoop AssetLoadingBar;
        [Header("Map attributes content")]
        [SerializeField]
        public         LabeledElement   ImportDataType;
        public         TMP_Text         MappingStatusText;
        public         TMP_Text         MappingErrorText;
        /// <summary>
        /// Also the source of MapContainer above.
        /// </summary>
        public         ScrollRect       AttrScrollRect;
        public         FadeableElement  MapFader;
        public         Toggle           LockMappingToggle;
        public         TMP_Text         LockMappingText;
        public         Image            LockMappingIcon;
        public         Button           AttributesHintButton;
        public         FadeableElement  AttributesHint;
        public         LabeledElement   DepthUnitDropdown;
        public         TMP_Text         ErrorTextTmp;
        public         ScrollRect       ErrorMessageScrollView;
        [Header("Layer content")]
        public         LayersLayout     LayerInput;
        /// <summary>
        /// The fourth looping bar in this class, after those for upload, profile set and asset
        /// loading.
        /// </summary>
        public UIManagerProgressBarLoop LoadingBar;
    }
}
