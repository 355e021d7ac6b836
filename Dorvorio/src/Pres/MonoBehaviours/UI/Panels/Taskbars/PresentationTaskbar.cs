/*
 * Keeps the presentation bar in step with PresentationManager. Init wires the buttons straight to
 * the manager and subscribes to its load, collection, active-presentation and last-activated-slide
 * events. RefreshPresentations rebuilds the dropdown. OnActivePresentationChanged moves the
 * slide-collection subscription to the newly active presentation and redraws. RefreshSlides reuses
 * a growing pool of slide buttons.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.Presentations;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    /// <summary>
    /// The presentation bar under the menu: pick or start a presentation, add slides from the
    /// current view, import a presentation file or save the slides as images, and click a slide to
    /// show it.
    /// </summary>
    public class PresentationTaskbar : TaskbarBase
    {
        [SerializeField] private TMP_Dropdown _presentationDropdown;
        [SerializeField] private Button _newPresentationButton;
        [SerializeField] private Button _newSlideButton;
        [SerializeField] private Button _importButton;
        [SerializeField] private Button _exportImagesButton;
        [SerializeField] private RectTransform _slidesContainer;
        [SerializeField] private Button _slideButtonPrefab;
        [SerializeField] private TMP_Text[] _text;

        /// <summary>
        /// The pool grows to the largest slide count seen so far. Buttons beyond the current count
        /// are hidden, not destroyed.
        /// </summary>
        private readonly List<Button> _slideButtons = new List<Button>();
        /// <summary>
        /// Dropdown option i stands for _listedPresentations[i].
        /// </summary>
        private Presentation[] _listedPresentations = new Presentation[0];
        /// <summary>
        /// This is the presentation whose slide collection is subscribed, kept so it can be
        /// unsubscribed when the active presentation changes.
        /// </summary>
        private Presentation _trackedPresentation;

        public override float BaseHeight => 64;

        public void Init()
        {
            var presMan = PresentationManager.Instance;
            _newPresentationButton.onClick.AddListener(presMan.NewPresentation);
            _newSlideButton.onClick.AddListener(presMan.CreateNewBasicSlide);
            _importButton.onClick.AddListener(presMan.ImportPresentationWithFileBrowser);
            _exportImagesButton.onClick.AddListener(presMan.ExportPresentationAsImagesWithFileBrowser);
            _presentationDropdown.onValueChanged.AddListener(index =>
            {
                // Indices outside the listed array are ignored.
                if (index >= 0 && index < _listedPresentations.Length)
                    presMan.ActivatePresentation(_listedPresentations[index]);
            });

            presMan.OnLoadedPresentations += RefreshPresentations;
            presMan.OnPresentationsCollectionChanged += RefreshPresentations;
            presMan.ActivePresentation.OnChanged += OnActivePresentationChanged;
            presMan.LastActivatedSlide.OnValueChanged += RefreshSlides;

            RefreshPresentations();
            // The handler runs once for the presentation already active at Init, subscribing to
            // its slides and drawing them.
            OnActivePresentationChanged(presMan.CurrentActive);
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var button in new[] { _newPresentationButton, _newSlideButton, _importButton, _exportImagesButton })
            {
                button.StyleButton(style);
            }

            _text.StyleText();
            RefreshSlides();
        }

        private void RefreshPresentations()
        {
            var presMan = PresentationManager.Instance;
            _listedPresentations = presMan.GetAll();
            var active = presMan.CurrentActive;
            // An active presentation that GetAll does not return is appended, so the dropdown can
            // still show and select it.
            if (active != null && !_listedPresentations.Contains(active))
                _listedPresentations = _listedPresentations.Append(active).ToArray();

            _presentationDropdown.SetOptions(_listedPresentations.Select(p => p.Name));
            // Setting the value without notify avoids calling ActivatePresentation again. With no
            // active presentation, IndexOf gives -1.
            _presentationDropdown.SetValueWithoutNotify(System.Array.IndexOf(_listedPresentations, active));
        }

        private void OnActivePresentationChanged(Presentation presentation)
        {
            // The old presentation is unsubscribed first, so its slide changes no longer redraw
            // the bar and handlers do not pile up.
            if (_trackedPresentation != null)
                _trackedPresentation.SlideCollection.OnAnyChange -= RefreshSlides;

            _trackedPresentation = presentation;
            if (_trackedPresentation != null)
                _trackedPresentation.SlideCollection.OnAnyChange += RefreshSlides;

            // The presentation list is refreshed too, so the dropdown selects the new active
            // presentation and includes it.
            RefreshPresentations();
            RefreshSlides();
        }

        /// <summary>
        /// One button per slide, labelled with its number and name; the slide last shown is not
        /// clickable.
        /// </summary>
        private void RefreshSlides()
        {
            // With no tracked presentation there are no slides, and every pooled button is hidden.
            var slides = _trackedPresentation?.Slides.ToArray() ?? new Slide[0];
            while (_slideButtons.Count < slides.Length)
                _slideButtons.Add(Instantiate(_slideButtonPrefab, _slidesContainer));

            for (var i = 0; i < _slideButtons.Count; i++)
            {
                var button = _slideButtons[i];
                var hasSlide = i < slides.Length;
                button.gameObject.SetActive(hasSlide);
                // Listeners are cleared on every button, because a reused button would otherwise
                // still activate the slide it showed before.
                button.onClick.RemoveAllListeners();
                if (!hasSlide) continue;

                var slide = slides[i];
                // For example, slide 3 named "Intro" is labelled "3 Intro".
                button.GetComponentInChildren<TMP_Text>().text = $"{slide.Number} {slide.Name}";
                // This compares against LastActivatedSlide, which is why Init also redraws the
                // slides whenever that value changes.
                button.interactable = slide != PresentationManager.Instance.LastActivatedSlide.Value;
                button.onClick.AddListener(slide.Activate);
            }
        }
    }
}
