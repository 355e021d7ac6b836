/*
 * Shows one map cluster marker as world-anchored UI: a sized circle with the number of its
 * children that are active by layer, plus an animated web of lines from the cluster centre to each
 * child. InitReferences must run first to set the static canvas and controller that every marker
 * shares. Init then wires the theme, edit-mode and cluster-change events. SetVisualizer binds an
 * element and a child provider, which later calls re-query each time. OnDestroy runs the
 * unsubscribe actions collected in OnDestroying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Startup;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using PrimitiveUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters
{
	public class ClusterVisualizer : WorldBasedUi
	{
		[SerializeField] private Image _fill;
		[SerializeField] private Outline _outline;
		[SerializeField] private TMP_Text _text;
		[SerializeField] private HoverActionController _hoverController;
		[SerializeField] private CanvasGroup _canvasGroup;

		[Header("Selected")]
		[SerializeField] private Image[] _selectedImages;
		
		private ClusterElement _clusterElement;
		/// <summary>
		/// Static, so one canvas and one controller serve every marker; InitReferences must set
		/// them before Init's hover callback fires and before any web is drawn.
		/// </summary>
		private static PrimitiveCanvas _clusterCanvas;
		private static ClusterController _clusterController;

		private bool IsOpen => _clusterController?.CurrentCluster == _clusterElement;
		private Vector3 _parentPosition;
		private Rect Bounds { get; set; }
		private Vector3 ClusterWorldPosition => Bounds.center.ToVector3x0y();
		private Func<IEnumerable<ClusterObjectItem>> _getChildren;
		private ObjectLabel _label;
		/// <summary>
		/// Web colour and grow progress (0 to 1) are static as well, so a tween started by one
		/// marker changes the value that every marker draws with.
		/// </summary>
		private static Color _clusterWebColor;
		private static float _clusterWebSize;
		private PointerMovementEvents _childListEvents;
		
		private static int WebMaxChildren => 2000;
		private static float ClusterWebSizeSpeed => 0.25f;
		public Action OnDestroying;

		public static void InitReferences(PrimitiveCanvas clusterCanvas, ClusterController controller)
		{
			_clusterCanvas = clusterCanvas;
			_clusterController = controller;
		}

		[UsedImplicitly]
		private void Awake()
		{
			DisableGetVisibleByCamera = true;
		}

		private static float _minSize => 20f;

		private bool _fullWebSize;
		private float _visibleAlpha;
		private bool _isInteractible;

		public ClusterVisualizer Init()
		{
			// These subscriptions are made on every call to Init. Each one is removed in
			// OnDestroying.
			EditableSubLayerSettings.OnAnyClusterChange += UpdateContent;

			AppManagers.ToolsManager.Instance.IsInEditMode.OnChanged += OnEditModeChanged;
			OnDestroying += () =>
			{
				EditableSubLayerSettings.OnAnyClusterChange -= UpdateContent;
				AppManagers.ToolsManager.Instance.IsInEditMode.OnChanged -= OnEditModeChanged;
			};
			SetInteractible(true);

			// Hovering reports this marker's element to the controller; the field is read when the
			// hover fires, so it follows later SetVisualizer calls.
			_hoverController.Init(() => _clusterController.SetUser(_clusterElement), null);


			Action<ITheme> setThemeAction = SetTheme;
			ApplicationSettings.OnSetTheme += setThemeAction;
			OnDestroying += () =>
			{
				ApplicationSettings.OnSetTheme -= setThemeAction;
			};
			SetTheme(ApplicationSettings.Theme);

			return this;
		}
		public void SetVisualizer(ClusterElement clusterElement, Func<IEnumerable<ClusterObjectItem>> getChildren)
		{
			if (_clusterElement != null)
			{
				_clusterElement.IsScattered.OnChanged -= VisualizeScattered;
			}
			if (clusterElement != null)
			{
				clusterElement.IsScattered.OnChanged += VisualizeScattered;
			}
			
			_clusterElement = clusterElement;
			
			Bounds = clusterElement.Bounds;
			WorldPosition = ClusterWorldPosition;

			_getChildren = getChildren;

			UpdateContent();

			// Binding resets the element to unscattered and applies that look with zero duration,
			// so a reused marker does not animate out of its previous state.
			clusterElement.IsScattered.Value = false;
			VisualizeScattered(clusterElement.IsScattered.Value, false);

			SetInteractible(!AppManagers.ToolsManager.Instance.IsInEditMode);
		}

		private void SetTheme(ITheme theme)
		{
			_text.StyleText(TextType.Menu, null);
			_text.font = theme.MapStyle.RegularLabelFont;
			_text.color = theme.MapStyle.ClusterLabelColor;
			_fill.color = theme.MapStyle.ClusterFillColor;
			_outline.effectColor = theme.MapStyle.ClusterOutlineColor;
			
			_clusterWebColor = theme.UiStyle.UiActivePrimary;
			// An open cluster's web is redrawn so its lines take the new colour; the canvas check
			// skips markers themed before InitReferences has run.
			if (_clusterCanvas && IsOpen)
			{
				DrawClusterWeb();
			}

			foreach (var selectedImage in _selectedImages)
			{
				selectedImage.color = ColorTools.Alpha(Color.Lerp(theme.UiStyle.IconColor, theme.UiStyle.UiActivePrimary, 0.5f), 0.5f);
			}
		}

		/// <summary>
		/// Only children active by layer are counted. Below 10, the marker stays at the 20-unit
		/// minimum. From 10 up, RemapValue maps the count from 0..600 onto 5..20, and the result is
		/// added to that minimum. E.g. 7 active children give a 20 by 20 rect labelled 7.
		/// </summary>
		private void UpdateContent()
		{
			var count = _getChildren().Count(c => c.MapObject.IsActiveByLayer);
			var sizeNum = count >= 10 ? FloatRange.RemapValue(new FloatRange(0, 600), new FloatRange(5, 20), count) : 0;
			RectTr.sizeDelta = Vector2.one * (_minSize + sizeNum);
			_text.text = count.ToString();
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			HideClusterListPanel();
		}

		private void HideClusterListPanel()
		{
			StopAllCoroutines();
		}
		
		
		public void EnableClusterWeb()
		{
			if (_getChildren().Count() > WebMaxChildren)
			{
				return;
			}
			// Growth restarts from zero on each call, so the lines always animate outward from the
			// centre.
			_clusterWebSize = 0f;
			TweenClusterSize(true);
		}

		public void DisableClusterWeb()
		{
			TweenClusterSize(false);
		}

		private void TweenClusterSize(bool full)
		{
			// Tweens the shared progress to 1 or 0 over 0.25 seconds, redrawing on every update
			// and once more on completion so the last frame matches the end value.
			DOTween.To(() => _clusterWebSize, (x) => _clusterWebSize = x, full ? 1 : 0, ClusterWebSizeSpeed)
				.OnUpdate(DrawClusterWeb)
				.OnComplete(DrawClusterWeb);
		}

		private void DrawClusterWeb()
		{
			// Clearing happens before the early returns, so a disabled or childless marker leaves
			// the canvas empty.
			_clusterCanvas.Clear();
			if (isActiveAndEnabled == false)
			{
				return;
			}

			if (_getChildren == null)
			{
				return;
			}

			if (_getChildren().Any() == false)
			{
				return;
			}

			var camera = CameraManager.Instance.Camera;
			var size = _clusterCanvas.rectTransform.rect.size;
			// Screen points are divided by the canvas rect size before being passed to DrawPath;
			// e.g. (960, 540) on a 1920 by 1080 canvas becomes (0.5, 0.5).
			Func<Vector2, Vector2> normalizePoint = (pos) => new Vector2(pos.x / size.x, pos.y / size.y);
			var currentScreenPoint = ((Vector2) camera.WorldToScreenPoint(WorldPosition));
			var currentNormalizedPoint = normalizePoint(currentScreenPoint);
			foreach (var childPosition in 
				_getChildren().Select(m => m.MapObject.BoundingBox.CenterWorld))
			{
				var point = (Vector2) camera.WorldToScreenPoint(childPosition);
				var normalizedPoint = new Vector2(point.x / size.x, point.y / size.y);
				// Each line runs from the cluster centre toward its child and is cut at the
				// current progress, so at 0.5 it reaches halfway.
				_clusterCanvas.DrawPath(new []{currentNormalizedPoint, Vector2.Lerp(currentNormalizedPoint, normalizedPoint, _clusterWebSize)}, new StrokeStyle(_clusterWebColor, 1.0f, StrokeScaleMode.Absolute));
			}
		}

		private void VisualizeScattered(bool isScattered)
		{
			VisualizeScattered(isScattered, true);
		}

		private void VisualizeScattered(bool isScattered, bool tween = true)
		{
			// A scattered marker fades to 0.25 alpha and 75% scale. Otherwise it returns to full
			// scale and to _visibleAlpha, which is 0.25 in edit mode and 1 outside it.
			var duration = tween ? 0.2f : 0f;
			_canvasGroup.DOFade(isScattered ? 0.25f : _visibleAlpha, duration);
			RectTr.DOScale(isScattered ? 0.75f : 1f, duration);
		}

		private void OnEditModeChanged(bool isEditing)
		{
			SetInteractible(!isEditing);
		}

		private void SetInteractible(bool interactible)
		{
			// _isInteractible starts false, so Init's first SetInteractible(true) takes effect; a
			// repeated call with the same value does nothing.
			if (_isInteractible == interactible)
			{
				return;
			}

			_isInteractible = interactible;

			_hoverController.enabled = interactible;
			
			_canvasGroup.interactable = interactible;
			_canvasGroup.blocksRaycasts = interactible;
			_visibleAlpha = interactible ? 1f : 0.25f;
			_canvasGroup.alpha = _visibleAlpha;
		}

		public void OnDestroy()
		{
			// If the UiManager instance is gone, the method returns before stopping coroutines or
			// invoking OnDestroying.
			if (AppManagers.UiManager.Instance == false)
			{
				return;
			}
			HideClusterListPanel();
			
			OnDestroying?.Invoke();
		}




		
	}
}
