/*
 * Holds Inspector references for the input controls of a shapefile import tab. These are a file
 * button, a validity indicator, texts for file details, and datum and UTM zone inputs with their
 * toggle and fader. The fields are protected and carry no logic here, so any use of them comes
 * from subclasses. The set matches the import-content group of ImportModalContent, except for
 * ProdProfileInputContent.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using TMPro;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.Tabs
{
    public class ImportShapefileTab: MonoBehaviour
    {
        [SerializeField]
        protected CanvasGroup _importContentInputGroup;
        [SerializeField]
        protected Button _importFileButton;
        [SerializeField]
        protected Image _fileValidIndicator;
        [SerializeField]
        protected TMP_Text _filePathText;
        [SerializeField]
        protected TMP_Text _numberOfEntriesText;
        [SerializeField]
        protected TMP_Text _geometryTypeText;
        [SerializeField]
        protected TMP_Text _coordinateSystemWktText;
        [SerializeField]
        protected TMP_Text _isUtmCoordinatesText;
        [SerializeField]
        protected RectTransform _coordinateIndicator;
        [SerializeField]
        protected RectTransform _utmInputContent;
        [SerializeField]
        protected LabeledElement _datumInput;
        [SerializeField]
        protected LabeledElement _utmZoneInput;
        [SerializeField]
        protected TextMeshProUGUI _latLongSummaryText;
        [SerializeField]
        protected Toggle _applyUtmInputToggle;
        [SerializeField]
        protected FadeableElement _utmInputFader;
    }
}
