/*
 * Keeps the user's presentations and their slides, loads them from and saves them to the cloud
 * content service, and plays slides back by applying each slide's stored scene state. Init mirrors
 * ActivePresentation into HasActivePresentation and starts the cloud load; each downloaded file
 * goes through ParsePresentation, which tries the current JSON format and then older ones, and is
 * added once per ContentId. Edits to the active presentation mark it dirty, and a named timer
 * saves it later. Slide activation runs in one coroutine at a time, while Update maps Home, End
 * and the arrow keys to slide stepping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using Dorvorio.Core.AuditInfo;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.Presentations;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Presentations;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Dorvorio.Core.Managers.ContentManagers {
	public class PresentationManager : AbstractManager {
		private static PresentationManager _instance;

		/// <summary>
		/// Setting this also updates HasActivePresentation through the handler added in Init.
		/// </summary>
		public readonly Watchable<Presentation> ActivePresentation = new Watchable<Presentation>();
		public readonly Watchable<Slide> LastActivatedSlide = new Watchable<Slide>();

		public readonly BoolWatchable HasActivePresentation = new BoolWatchable();
		public readonly BoolWatchable PresentationModeActive = new BoolWatchable();

		public System.Action OnPresentationsCollectionChanged;

		public System.Action OnLoadedPresentations;
		public System.Action OnLoadingFailed;

		/// <summary>
		/// Local list of known presentations, filled from cloud downloads and imports;
		/// ParseAndAddPresentation keeps ContentIds unique within it.
		/// </summary>
		private readonly List<Presentation> _all = new List<Presentation>();

		/// <summary>
		/// The running slide coroutine, kept so a newer ActivateSlide can stop it first.
		/// </summary>
		private Coroutine _slideCoroutine;
		public readonly BoolWatchable IsLoading = new BoolWatchable();
		/// <summary>
		/// The single presentation waiting for a deferred save; a different presentation getting
		/// dirty forces this one to save at once.
		/// </summary>
		private Presentation _dirtyPresentation;


		public Presentation CurrentActive => ActivePresentation.Value;

		public static PresentationManager Instance => GetInstance(ref _instance);

		private LightboxModal Lightbox => UiManager.Instance.Modals.GetModal<LightboxModal>();

		protected override void Init() {
			ActivePresentation.OnChanged += pres => { HasActivePresentation.Value = pres != null; };
			// The handler is added before loading so later activations keep HasActivePresentation
			// in step.
			LoadPresentationsFromCloud();
		}

		// -------------------------
		// BASIC V2 implementation
		// -------------------------

		public Presentation[] GetAll() => _all.ToArray();

		public void NewPresentation() {
			var presentation = Presentation.New;
			// The presentation is active locally at once, while the cloud record is created and
			// uploaded asynchronously.
			ActivatePresentation(presentation);
			CreateAndSavePresentationToCloud(presentation);
		}

		public void AddImportedPresentation(Presentation pres, bool saveToCloud) {
			ActivatePresentation(pres);
			// The reload below can download this same presentation again, but
			// ParseAndAddPresentation skips any ContentId already in _all, so it is not listed
			// twice.
			_all.Add(pres);
			if (saveToCloud) CreateAndSavePresentationToCloud(pres);
			OnPresentationsCollectionChanged?.Invoke();
			LoadPresentationsFromCloud();
		}

		public void ActivatePresentation(Presentation pres) {
			// Unloads the previous presentation before switching, then routes every change of the
			// new one into the deferred save.
			CurrentActive?.UnLoad();
			// This is an assignment, not an added handler, so it takes the place of whatever
			// OnAnyChange held, including the handler added in ParseAndAddPresentation.
			pres.OnAnyChange = () => { DirtyPresentation(pres); };
			ActivePresentation.Value = pres;

			// Always clear this when activating a new presentation
			LastActivatedSlide.Value = null;

			// Renumbers slides whenever their order changes in this presentation's collection.
			pres.SlideCollection.OnOrderChanged += UpdateIndex;
		}

		public void CreateNewBasicSlide() {
			// A basic slide records only the camera navigation state.
			CreateNewSlide(false, false, true, false, false);
		}

		public void CreateNewSlide(bool includeLayers, bool includeFilters, bool includeNavigation, bool includeUiLayout, bool includeAttributeTable) {
			// Without an active presentation one is created, activated and saved first, so
			// CurrentActive is set below.
			if (!HasActivePresentation) {
				NewPresentation();
			}

			Slide.State slideData = new Slide.State {
				AuditInfo = AuditInfoUtils.GetCurrent()
			};
			
			// The default name is the author followed by the creation date in short date form.
			slideData.Name = slideData.AuditInfo.Author + " " + slideData.AuditInfo.DateCreated.ToShortDateString();

			slideData.EnterSpeed = 4;
			// Numbers are 1-based, so with 3 slides the new one gets 4.
			slideData.SlideNumber = CurrentActive.SlideCount + 1;

			// In wellbore view the layer and UI layout state are not captured; filters and
			// navigation still are.
			bool inWellMode = CameraManager.Instance.CurrentViewType.Value == ViewType.Wellbore;

			if (includeLayers && !inWellMode) slideData.LayerSettings = LayerManager.Instance.GetActiveLayerSettings();
			if (includeFilters) slideData.FilterSettings = FilterManager.Instance.GetCurrentFilterSettings();
			if (includeNavigation) slideData.NavigationProperties = CameraManager.Instance.ActiveCamera.GetCurrentState();
			if (includeUiLayout && !inWellMode) slideData.UiLayoutSettings = UiLayoutSettings.Current;

			Slide newSlide = new Slide(slideData);

			// Generate a thumbnail for this slide
			ImageUtils.TakeScreenshot(ImageUtils.ThumbnailWidth, ImageUtils.ThumbnailHeight,
				tex => { newSlide.Thumbnail = tex; });

			// The screenshot callback sets the thumbnail on this same Slide object, so it may be
			// filled after the slide is already in the collection.
			AddSlide(newSlide);
		}

		private void AddSlide(Slide existingSlide, int index = -1) {
			// The default index of -1 appends at the end, and any index of zero or more inserts at
			// that position.
			if (index < 0) {
				CurrentActive.SlideCollection.Add(existingSlide, Order.Last);
			}
			else {
				CurrentActive.SlideCollection.Add(existingSlide, index);
			}
		}

		/// <summary>
		/// Sets each slide's displayed Number to its 1-based position, so the slide at index 2
		/// becomes number 3.
		/// </summary>
		public void UpdateIndex() {
			foreach (Slide slide in CurrentActive.SlideCollection) {
				slide.Number = CurrentActive.SlideCollection.IndexOf(slide) + 1;
			}
		}

		public void DuplicateSlide(int slideIndex) {
			DuplicateSlide(CurrentActive.SlideCollection[slideIndex]);
		}

		public void DuplicateSlide(Slide original) {
			int originalIndex = CurrentActive.SlideCollection.IndexOf(original);
			Slide dupe = new Slide(original.GetState());
			// The copy is built from the original's state and inserted right after it: with the
			// original at index 1 the copy goes to index 2 and later slides move up one.
			AddSlide(dupe, originalIndex + 1);
			UpdateIndex();
		}

		public void DeleteSlide(int slideIndex) {
			DeleteSlide(CurrentActive.SlideCollection[slideIndex]);
		}

		public void DeleteSlide(Slide slide) {
			CurrentActive.SlideCollection.Remove(slide);
		}

		public void ActivateFirstSlide() {
			ActivateSlide(CurrentActive?.Slides.FirstOrDefault());
		}

		public void ActivatePreviousSlide() {
			StepSlide(-1);
		}

		public void ActivateNextSlide() {
			StepSlide(1);
		}

		public void ActivateLastSlide() {
			ActivateSlide(CurrentActive?.Slides.LastOrDefault());
		}

		/// <summary>
		/// Moves by step from the last activated slide and wraps at both ends; with no slide
		/// activated yet, a backward step goes to the last slide and a forward step to the first.
		/// </summary>
		private void StepSlide(int step) {
			Debug.Log($"StepSlide {step}");

			// Presentation exists
			if (CurrentActive != null) {
				// Define the first/last indexes
				int firstIndex = 0;
				// With 5 slides the valid range is 0 to 4.
				int lastIndex = CurrentActive.SlideCount - 1;

				// Deal with activated slide being null
				int nextStep = 0;
				if (LastActivatedSlide.Value == null) {
					// For example stepping back with nothing activated gives lastIndex, 4 in a
					// five-slide presentation.
					nextStep = step < 0 ? lastIndex : firstIndex;
				}
				else {
					// Activated slide exists
					int currentIndex = LastActivatedSlide.Value != null ? CurrentActive.SlideCollection.IndexOf(LastActivatedSlide.Value) : firstIndex;
					// With 5 slides and the current slide at index 4, a step of 1 gives 5, which
					// is past lastIndex and wraps to 0; a step of -1 from 0 gives -1 and wraps to
					// 4.
					nextStep = currentIndex + step;

					// Check for loop back around
					if (nextStep < firstIndex) {
						nextStep = lastIndex;
					}

					if (nextStep > lastIndex) {
						nextStep = firstIndex;
					}
				}

				// Activate slide
				ActivateSlide(nextStep);
			}
		}

		public void ActivateSlide(int slideIndex) {
			ActivateSlide(CurrentActive.SlideCollection[slideIndex]);
		}

		/// <summary>
		/// Applies a slide's stored state over several frames; a null slide is ignored.
		/// </summary>
		public void ActivateSlide(Slide slide) {
			if (slide == null)
				return;
			
			// Stop any in-progress next slide
			// Avoids race conditions
			if (_slideCoroutine != null) StopCoroutine(_slideCoroutine);
			// StartCoroutine runs the routine up to its first yield before returning, so the rest
			// of the slide is applied over later frames.
			_slideCoroutine = StartCoroutine(SlideCoroutine());

			// ------------------------
			// Defined next routine
			// ------------------------
			IEnumerator SlideCoroutine() {
				// do not trust delegate invocation sequence
				bool inWellMode = slide.HasNavigationMeta && slide.NavigationProperties.ViewType == ViewType.Wellbore;

				// Each part is awaited before the next, so layers, filters, UI layout and widgets
				// are applied in this fixed order; in wellbore view layers, UI layout, widgets and
				// surface settings are skipped.
				if (slide.HasLayersMeta && !inWellMode) yield return LayerManager.Instance.SetLayerSettings(slide.LayerSettings);

				// Do not trust delegate invocation sequence
				if (slide.HasFiltersMeta) yield return FilterManager.Instance.SetFilterSettings(slide.FilterSettings);

				if (slide.HasUiLayoutMeta && !inWellMode) yield return UiManager.Instance.BuildLayout(slide.UiLayoutSettings);
				if (slide.HasUiWidgetsMeta && !inWellMode) yield return UiManager.Instance.UiContainer.Widgets.SetWidgetLayout(slide.UiWidgetsSettings);
				
				// Surface settings are applied directly, without waiting.
				if (slide.HasSurfaceSettingsMeta && !inWellMode) DataManagerFactory.GetSurfaceManager().SetSurfaceSettings(slide.SurfaceSettings);

				// Show this background image if it has a valid id, or if it's an old slides before image fix
				bool hasBackgroundImage = slide.GraphicsOverlay.BackgroundImage.HasValidId || slide.OldSlideImageFix;

				// Handle opening lightbox
				if (hasBackgroundImage) {
					// The lightbox shows the slide's background image: an empty URL means the
					// image is bundled in the presentation as one sprite, otherwise it is loaded
					// from the URL.
					Lightbox.SetOpen();

					if (slide.GraphicsOverlay.BackgroundImage.Url.IsNullOrWhitespace()) {
						// If is bundled in presentation, is an old image with single sprite
						Lightbox.SetSlideshow(new[] {slide.GraphicsOverlay.BackgroundImage.GetImage()});
					}
					else {
						// New pres image urls, use image slideshow
						var dynamicSlideshow = new ImageCollectionLoader(new[] {slide.GraphicsOverlay.BackgroundImage.Url}, UrlSprite.LoadType.Content);
						// The loader gets a one-item URL list, starts at index 0 and uses the
						// slide's stored fit mode.
						Lightbox.SetSlideshow(dynamicSlideshow, 0, slide.GraphicsOverlay.BackgroundImageFit);
					}

					// Give some time to coroutine to load image
					yield return new WaitForSeconds(.5f);
					// The half second and the end-of-frame wait let the image load before
					// navigation starts.
					yield return new WaitForEndOfFrame();
				}

				// If no background image, close the lightbox or keep it closed
				if (!hasBackgroundImage) {
					// The lightbox is closed only if it is open, and the wait then lets its
					// closing finish before the camera moves.
					if (Lightbox.IsOpen) {
						Lightbox.Close();

						// Give some time to coroutine to finish
						yield return new WaitForSeconds(.5f);
						yield return new WaitForEndOfFrame();
					}
				}

				// do not trust delegate invocation sequence
				if (slide.HasNavigationMeta) {
					// Camera navigation runs last, after the scene and lightbox are set, at the
					// slide's EnterSpeed.
					CameraManager.Instance.NavigateTo(slide.NavigationProperties, slide.EnterSpeed);

					// Do not trust the camera navigation implementation ended
					yield return new WaitForEndOfFrame();
				}
			}

			// Set right away, before the coroutine finishes, so StepSlide calls made meanwhile
			// step from this slide.
			LastActivatedSlide.Value = slide;
		}

		// -------------------------
		// LOAD/SAVING 
		// -------------------------
		private void LoadFromLocalStorage(string filePath) {
			// Should move content to Json serializable class improving clean up after
			string contentAsString = System.IO.File.ReadAllText(filePath);
			// Local files go through the same parsing and duplicate check as cloud downloads.
			ParseAndAddPresentation(contentAsString);
		}

		public void LoadPresentationsFromCloud() {
			IsLoading.Value = true;
			// IsLoading stays true until GotPresentationsAsContent is called back.
			SessionManager.Instance.WebClient.GetAllContentOfType(ContentTypeConstants.Presentation, GotPresentationsAsContent);
		}

		/// <summary>
		/// First lists presentation content items, then downloads each item's files one by one and
		/// parses each file as a presentation when it arrives.
		/// </summary>
		private void GotPresentationsAsContent(HTTPRequest req, HTTPResponse res) {
			IsLoading.Value = false;
			if (res != null && res.IsSuccess) {
				List<Content> possibleDownloads = new List<Content>();

				// The response wraps the list in a result field; each entry has an id and a list
				// of files.
				GetMultipleContentModel wrapper = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
				foreach (var r in wrapper.result) {
					Content c = new Content(r.id);

					// No presentation files present
					if (!r.files.Any())
						continue;
					// Every file of an item is queued, so an item with two files gives two
					// separate downloads and two parse attempts.
					foreach (var f in r.files) {
						string fileName = f.fileName;
						string url = f.url;

						c.Files.Add(new ContentFile(fileName, url));
					}

					possibleDownloads.Add(c);
				}

				Debug.Log($"{possibleDownloads.Count} presentations");

				// Now load all the data from the URLs we've been given the the presentation files from the user's library
				foreach (Content c in possibleDownloads) {
					foreach (ContentFile file in c.Files) {
						SessionManager.Instance.WebClient.GetContentFromUrl(file.Url, (rq, rs) => {
							if (rs != null && rs.IsSuccess) {
								// SUCCESS
								string responseText = rs.DataAsText;
								// Each successful download is parsed and added on its own, and
								// OnLoadedPresentations fires for each new presentation.
								ParseAndAddPresentation(responseText);
							}
							else {
								Debug.LogWarning("Failed loading single presentation\nFile: " + file.FileName + "\nurl: " + file.Url + "\n" + rs.FormatMessage());
							}
						});
					}
				}
			}
			else {
				Debug.LogError("Failed loading presentations: " + res.FormatMessage());
				OnLoadingFailed?.Invoke();
			}
		}

		private void ParseAndAddPresentation(string textData) {
			Presentation importedPresentation = ParsePresentation(textData);

			void SaveNewData() {
				SavePresentationToCloud(importedPresentation);
			}

			// Prevent adding duplicates, might happen if data got actual upgraded, format and timestamps might be different though
			if (!_all.HasAny(x => x.ContentId.Equals(importedPresentation.ContentId))) {
				// Save upgrades automatically
				importedPresentation.OnAnyChange += SaveNewData;
				_all.Add(importedPresentation);
				OnLoadedPresentations?.Invoke();
			}
		}

		/// <summary>
		/// Tries three readers in turn and returns the first that succeeds; if all three throw, the
		/// last exception is written to the console and rethrown to the caller.
		/// </summary>
		private Presentation ParsePresentation(string textData) {
			try {
				// A presentation in the current format deserializes here and its first slide
				// converts; a throw in either step moves on to the older format.
				PresentationJson presentationJson = JsonConvert.DeserializeObject<PresentationJson>(textData);

				// Deserialize the first slide to see if this older version of the presentations or not
				SlideJson slideJson = presentationJson.Slides.FirstOrDefault();

				// Implicit exception
				slideJson?.ToNiceObject();

				// If fails, we think it's a current version
				return presentationJson.ToNiceObject();
			}
			catch (Exception) {
				// Catch when Deserialization to PresentationJson fails and assert this as an older presentation
				try {
					// Second attempt reads the older JSON model and converts it to the current
					// Presentation.
					return JsonConvert.DeserializeObject<Dorvorio.Models.Presentations.Old.PresentationJsonOld>(textData).ToPresentationNew();
				}
				catch (Exception) {
					try {
						// Last attempt uses PresentationJson.ParseDebug on the same text.
						return PresentationJson.ParseDebug(textData).ToNiceObject();
					}
					catch (Exception e) {
						Console.WriteLine(e);
						throw;
					}
				}
			}
		}

		private void DirtyPresentation(Presentation presentation) {
			// If dirty presentation is different from the one changed, save the old one
			if (_dirtyPresentation != null && !ReferenceEquals(_dirtyPresentation, presentation)) {
				SaveDirtyPresentation();
			}

			_dirtyPresentation = presentation;

			// Might be to much, would rather do it at exit or go back, but don't trust scene references to be the same then
			InputHandler.Instance.CallTimerId("presentations-save", 5, SaveDirtyPresentation);
		}

		private void SaveDirtyPresentation() {
			if (_dirtyPresentation == null)
				return;

			SavePresentationToCloud(_dirtyPresentation);
			// Cleared after saving, so a later timer call with nothing dirty returns at once.
			_dirtyPresentation = null;
		}

		public void SavePresentationToPath(Presentation presentation, string path) {
			// A null presentation falls back to the active one.
			PresentationJson presentationJson = new PresentationJson(presentation ?? CurrentActive);
			string fileContent = JsonConvert.SerializeObject(presentationJson);
			
			System.IO.File.WriteAllText(path, fileContent);
		}

		public void CreateAndSavePresentationToCloud(Presentation presentation) {
			Debug.Log(presentation.Name);
			Debug.Log(presentation.ContentId.ToString());
			// The content record is created first, and the file is uploaded only after that
			// request succeeds.
			SessionManager.Instance.WebClient.CreateContent(presentation.ContentId, presentation.ContentType, (req, res) => {
				PresentationCreated(req, res);

				// Save it to cloud now
				if (res != null && res.IsSuccess) SavePresentationToCloud(presentation);
			});
		}

		private void PresentationCreated(HTTPRequest req, HTTPResponse res) {
			if (res == null) {
				Debug.LogError("Presentation creation failed with no response.");
				return;
			}

			Debug.Log(string.Format("Presentation Created with a result of {0} {1}.", res.StatusCode, res.Message));

			if (!res.IsSuccess) Debug.LogError("Presentation creation failed: " + res.FormatMessage());
		}

		public void SavePresentationToCloud(Presentation presentation) {
			
			PresentationJson presentationJson = new PresentationJson(presentation);

			string fileContent = JsonConvert.SerializeObject(presentationJson);
			byte[] presAsBytes = Encoding.UTF8.GetBytes(fileContent);

			Guid id = presentation.ContentId;

			// The upload is named after the ContentId, for example "<guid>_presentation.json", and
			// is sent as UTF-8 JSON bytes.
			SaveAsContent(id, presAsBytes, $"{presentation.ContentId}_presentation.json");
		}

		private void SaveAsContent(Guid id, byte[] presAsBytes, string fileName) {
			SessionManager.Instance.WebClient.Upload(id, presAsBytes, fileName, PresentationSaved);
		}

		private void SaveAsCosmosItem(Guid id, byte[] presAsBytes, string fileName) {
			// Stores the same bytes through AddToCosmos, reporting to the same upload log
			// callback.
			SessionManager.Instance.WebClient.AddToCosmos(id, fileName, presAsBytes, PresentationSaved);
		}

		private void PresentationSaved(HTTPRequest req, HTTPResponse res) {
			// The null-conditional reads let the log show an empty status when there is no
			// response.
			Debug.Log(string.Format("Presentation Uploaded with a result of {0} {1}.", res?.StatusCode, res?.Message));
		}

		public void SavePresentationAsImages(string path) {
			StartCoroutine(SaveSlidesAsImages(CurrentActive, path));
		}

		/// <summary>
		/// Saves the slides' thumbnails, not fresh renders; the 0-based index starts each file
		/// name, so the third slide named Intro gives "2 Intro".
		/// </summary>
		private IEnumerator SaveSlidesAsImages(Presentation presentation, string path) {
			for (int i = 0; i < presentation.SlideCollection.Count; i++) {
				Slide slide = presentation.SlideCollection[i];
				int index = i;

				// An imported slide may have no thumbnail, so there is no image of it to save.
				if (slide.Thumbnail == null) continue;

				// Hack: first frame it takes is sometimes not loaded in, so give it some extra time
				yield return new WaitForSeconds(2.5f);

				// Save it to disk
				ImageUtils.SaveToDisk(slide.Thumbnail, path, $"{index} {slide.Name}");
			}
		}

		public void DeletePresentation(Presentation presentation) {
			// The local list and its listeners are updated right away, without waiting for the
			// delete request to finish.
			_all.Remove(presentation);

			Guid id = presentation.ContentId;

			SessionManager.Instance.WebClient.DeleteContent(id, OnPresentationDeleted);

			OnPresentationsCollectionChanged?.Invoke();
		}

		private void OnPresentationDeleted(HTTPRequest req, HTTPResponse res) {
			Debug.Log(string.Format("Presentation Deleted with a result of {0} {1}.", res.StatusCode,
				res.Message));
		}

		private bool IsPresentationMode() {
			// Reads HasActivePresentation, so slide keys work whenever any presentation is active.
			return HasActivePresentation.Value;
		}

		public void ExportPresentationAsImagesWithFileBrowser() {
			UploadManager.Instance.OpenFolderInFileBrowser((cancelled, path) => {
				if (cancelled) {
					Debug.Log("File save was canceled.");
					return;
				}

				SavePresentationAsImages(path);
				UploadManager.Instance.SaveLastUsedPath(path);
			});
		}

		public void ImportPresentationWithFileBrowser() {
			string[] extensions = new[] {"json"};
			// Starts in the last used folder, passing "json" as the only extension.
			FileBrowser.OpenFilePanel("Import presentation", UploadManager.Instance.GetLastUsedPath(), extensions, "Import", (cancelled, path) => {
				if (!cancelled) {
					string textData = System.IO.File.ReadAllText(path);
					// Unlike cloud loading, this reads only the current format and has none of
					// ParsePresentation's fallbacks.
					PresentationJson presentationJson = JsonConvert.DeserializeObject<PresentationJson>(textData);

					Presentation presentation = presentationJson.ToNiceObject();
					
					// An imported presentation is always created and saved in the cloud and then
					// activated.
					AddImportedPresentation(presentation, true);
				}
			});
		}

		public void ExportPresentationAsFileWithFileBrowser() {
			UploadManager.Instance.OpenFolderInFileBrowser((cancelled, path) => {
				if (!cancelled) {
					UploadManager.Instance.SaveLastUsedPath(path);
				}
			});
		}

		[UsedImplicitly]
		public void Update() {
			// Until scene initialization finishes no shortcut is handled.
			if (!SceneInitBase.InitializationFinished)
				return;

			// Input field might be selected, so we don't want to trample keyboard control
			GameObject selectedObject = EventSystem.current?.currentSelectedGameObject;
			// Keys are ignored while a legacy or TextMeshPro input field has focus, so typing
			// arrows or Home and End does not change slides.
			if (selectedObject != null && (selectedObject.HasComponent<InputField>() || selectedObject.HasComponent<TMP_InputField>())) return;
			// Don't allow slide shortcuts while asset preview is open
			if (LightboxModal.IsLightboxOpen) return;

			// In presentation mode
			if (IsPresentationMode()) {
				// GetKeyUp fires once on release, so holding a key moves only one slide.
				if (Input.GetKeyUp(KeyCode.Home)) ActivateFirstSlide();
				if (Input.GetKeyUp(KeyCode.LeftArrow)) ActivatePreviousSlide();
				if (Input.GetKeyUp(KeyCode.RightArrow)) ActivateNextSlide();
				if (Input.GetKeyUp(KeyCode.End)) ActivateLastSlide();
			}
		}
	}
}
