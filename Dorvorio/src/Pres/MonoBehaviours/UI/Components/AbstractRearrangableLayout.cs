/*
 * Shows a RearrangableList as pooled UI rows inside a horizontal or vertical layout group, and
 * lets the user reorder them with up/down buttons or by dragging. Init subscribes to the list's
 * events. Collection changes run SyncList, which adds or removes pooled rows and then orders the
 * siblings. Order changes run SyncOrderTween, which turns off the layout group, tweens rows to
 * their computed positions, and then hands control back to the layout group. While a row is
 * grabbed, Update compares the pointer with each row's center every frame and moves the dragged
 * item in the list. That move comes back here as an order change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
	/// <summary>
	/// Subclasses supply InitUi to fill a pooled row with an item's data; every other part of the
	/// syncing, pooling and dragging lives here.
	/// </summary>
	public abstract class AbstractRearrangableLayout<TItem, TItemUi> : MonoBehaviour
		where TItemUi : MonoBehaviour, IRearrangableItem
	{
		private RectTransform _rectTr;
		private RearrangableList<TItem> _list;
		[SerializeField] private TItemUi _prefab;
		[SerializeField] private HorizontalOrVerticalLayoutGroup _layout;
		[SerializeField] private RectTransform _layoutRectTr;

		/// <summary>
		/// Holds rows for reuse; while an item is in the list, its row is registered in UiItems.
		/// </summary>
		private Pool<TItemUi> _itemPool;
		private TItem _currentDragged;
		private TItemUi _currentDraggedUi;

		public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

		public readonly Dictionary<TItem, TItemUi> UiItems = new Dictionary<TItem, TItemUi>();
		public System.Action<TItem, TItemUi> OnItemAdded;
		public System.Action<TItem, TItemUi> OnItemRemoved;
		public System.Action OnTransformOrderChanged;
		public System.Action OnRearrangableListRefresh;
		private bool _isBuildingLayout = false;

		public IEnumerable<TItem> LayoutItems => UiItems.Keys;
		public IEnumerable<TItemUi> LayoutUiItems => UiItems.Values;
		private readonly List<Tweener> _tweeners = new List<Tweener>();
		public AlignmentAxis Alignment { get; private set; }
		private bool HasContent => _list != null;
		private bool IsDraggingItem => _currentDraggedUi != null;
		private readonly float _moveTransition = 0.1f;
		/// <summary>
		/// Per-index centers along the layout axis, sized to the list count in SyncList and filled
		/// by CalculateCenters during a drag.
		/// </summary>
		private float[] _centers = Array.Empty<float>();

		protected abstract TItemUi InitUi(TItemUi ui, TItem item);

		private void InitBase()
		{
			// The pool doubles as the "already initialised" flag, so this body runs once even
			// though every Init call reaches it.
			if (_itemPool != null) return;

			Alignment = _layout is VerticalLayoutGroup ? AlignmentAxis.Vertical : AlignmentAxis.Horizontal;
			_layoutRectTr = _layout.RectTr();
			_itemPool = new Pool<TItemUi>(
				() => Instantiate(_prefab, _layout.transform),
				i =>
				{
					i.RectTr.SetParent(_layout.transform);
					i.RectTr.localScale = Vector3.one;
				},
				i => i.OnReturnedToPool()
			);

			// Releasing the pointer anywhere ends a drag, not only a release over the grabbed row.
			InputHandler.OnPointerUp += OnDropped;
		}

		public AbstractRearrangableLayout<TItem, TItemUi> Init(RearrangableList<TItem> list)
		{
			InitBase();

			// The old list is unsubscribed first, so its events no longer drive this layout once a
			// new list is set.
			if (_list != null)
			{
				_list.OnOrderChanged -= SyncOrderTween;
				_list.OnCollectionChanged -= SyncList;
			}

			_list = list;

			if (_list != null)
			{
				_list.OnOrderChanged += SyncOrderTween;
				_list.OnCollectionChanged += SyncList;
			}

			SyncList();
			return this;
		}

		private void SyncList()
		{
			_centers = new float[_list?.Count ?? 0];
			// While this is set, SyncOrderImmediate returns early; sibling order is fixed once at
			// the end of the sync.
			_isBuildingLayout = true;
			_list.SyncCollection(LayoutItems,
				item =>
				{
					var ui = _itemPool.Get();

					if (ui.MoveDownButton != null && ui.MoveUpButton != null)
					{
						ui.MoveUpButton.onClick.RemoveAllListeners();
						ui.MoveUpButton.onClick.AddListener(() => _list.MoveUp(item));

						ui.MoveDownButton.onClick.RemoveAllListeners();
						ui.MoveDownButton.onClick.AddListener(() => _list.MoveDown(item));
					}

					// Pooled rows keep their listeners, so old handlers are cleared before
					// closures for the new item are bound.
					ui.GrabTrigger.RemoveAllTriggerEvents();
					ui.GrabTrigger.SetDragEvents(() => OnGrabbed(ui), OnDropped);

					InitUi(ui, item);

					UiItems.Add(item, ui);

					// The top-edge pivots match the targets in SyncOrderTween, which are measured
					// down and right from the top padding.
					switch (Alignment)
					{
						case AlignmentAxis.Horizontal:
							ui.RectTr.pivot = Vector2.up;
							break;
						case AlignmentAxis.Vertical:
							ui.RectTr.pivot = new Vector2(.5f, 1f);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					ui.gameObject.SetActive(true);
					OnItemAdded?.Invoke(item, ui);
				},
				item =>
				{
					if (UiItems.TryGetValue(item, out var ui))
					{
						_itemPool.Return(ui);

						// In Unity a destroyed object compares equal to null, so in that case only
						// the dictionary entry is dropped.
						if (ui == null)
						{
							UiItems.Remove(item);
							return;
						}

						ui.gameObject.SetActive(false);

						if (ui.MoveDownButton != null && ui.MoveUpButton != null)
						{
							ui.MoveUpButton.onClick.RemoveAllListeners();
							ui.MoveDownButton.onClick.RemoveAllListeners();
						}
					}

					UiItems.Remove(item);
					OnItemRemoved?.Invoke(item, ui);
				}
			);
			_isBuildingLayout = false;
			SyncOrderImmediate();
		}

		private void SyncOrderImmediate()
		{
			// Moving each row to last sibling in list order leaves the transform order equal to
			// the list order.
			if (!HasContent || _isBuildingLayout) return;

			foreach (var item in _list)
			{
				var ui = UiItems[item];
				ui.RectTr.SetAsLastSibling();
			}

			OnTransformOrderChanged?.Invoke();
			OnRearrangableListRefresh?.Invoke();
		}

		/// <summary>
		/// True while any tween from the last reorder is still playing; Update uses it to hold off
		/// drag checks.
		/// </summary>
		private bool TweenActive => _tweeners.FirstOrDefault(t => t.IsPlaying()) != null;

		private void SyncOrderTween()
		{
			_tweeners.Clear();

			// Targets are laid out from the padding, adding each row's size plus spacing. Vertical
			// example: top padding 10, spacing 5, heights 30 and 40 give targets -10 and -45.
			float nextPosition = Alignment == AlignmentAxis.Vertical
				? -_layout.padding.top
				: _layout.padding.left;

			for (var i = 0; i < _list.Count; i++)
			{
				var ui = UiItems[_list[i]];

				// If it's the first one, or it's already in place, just update the nextPosition and continue
				if (Math.Abs(ui.RectTr.anchoredPosition.FromAxis(Alignment) - nextPosition) < .001f)
				{
					UpdateNextPosition(ui);
					continue;
				}

				// Only rows that are out of place get a tween; if every row is in place the method
				// returns before the layout group is touched.
				var newTween = GetTween(ui);
				_tweeners.Add(newTween);

				UpdateNextPosition(ui);
			}

			var newTweener = _tweeners.FirstOrDefault();
			if (newTweener == null) return;

			// The layout group is off during tweens so it does not snap rows back; the dragged row
			// is drawn last, on top.
			_layout.enabled = false;
			_currentDraggedUi?.RectTr.SetAsLastSibling();
			OnOrderChanged();
			// All tweens share _moveTransition and start together, so completion is hooked on the
			// first one only.
			newTweener.OnComplete(OnAllTweensCompleted);

			void UpdateNextPosition(IRearrangableItem ui)
			{
				switch (Alignment)
				{
					case AlignmentAxis.Horizontal:
						nextPosition += ui.RectTr.sizeDelta.FromAxis(Alignment) + _layout.spacing;
						break;
					case AlignmentAxis.Vertical:
						nextPosition -= ui.RectTr.sizeDelta.FromAxis(Alignment) + _layout.spacing;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			Tweener GetTween(TItemUi ui)
			{
				switch (Alignment)
				{
					case AlignmentAxis.Horizontal:
						return ui.RectTr.DOAnchorPosX(nextPosition, _moveTransition);
					case AlignmentAxis.Vertical:
						return ui.RectTr.DOAnchorPosY(nextPosition, _moveTransition);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			void OnAllTweensCompleted()
			{
				SyncOrderImmediate();
				// Sibling order is fixed before the layout group comes back on, so the rebuild
				// puts rows at the same spots the tweens reached.
				_layout.enabled = true;
				LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRectTr);
			}
		}

		public RearrangableList<TItem> GetRearrangableList()
		{
			return _list;
		}

		private void OnOrderChanged()
		{
			var firstItem = true;
			for (var i = 0; i < _list.Count; i++)
			{
				var item = _list[i];
				var ui = UiItems[item];

				// The loop stops at the first row without an up button, so rows are assumed to
				// share the same controls.
				if (ui.MoveUpButton == null) break; // no up/down controls

				// With three items, only the first has Up disabled and only the last has Down
				// disabled.
				var canMoveUp = !firstItem;
				var canMoveDown = i < _list.Count - 1;
				ui.MoveUpButton.interactable = canMoveUp;
				ui.MoveDownButton.interactable = canMoveDown;

				firstItem = false;
			}

			OnTransformOrderChanged?.Invoke();
		}

		private void OnGrabbed(TItemUi ui)
		{
			// Any earlier drag is released first, so at most one row shows grabbed visuals.
			OnDropped();

			ui.SetIsGrabbedVisuals(true);
			_currentDraggedUi = ui;
			// The item is found from its row by a linear search through UiItems.
			_currentDragged = UiItems.FirstOrDefault(i => i.Value == ui).Key;
		}

		private void OnDropped()
		{
			if (_currentDraggedUi == null) return;

			_currentDraggedUi.SetIsGrabbedVisuals(false);
			_currentDraggedUi = null;
		}

		[UsedImplicitly]
		private void Update()
		{
			// Drag checks wait until tweens finish, so the centers are read from rows that have
			// settled.
			if (!IsDraggingItem || TweenActive) return;

			CalculateCenters();

			var currentIndex = _list.IndexOf(_currentDragged);
			var indexTarget = GetIndexTarget(currentIndex);
			if (currentIndex != indexTarget) _list.MoveItem(currentIndex, indexTarget);
		}

		private void CalculateCenters()
		{
			var aa = string.Empty;
			for (var i = 0; i < _list.Count; i++)
			{
				var item = _list[i];
				var ui = UiItems[item];
				var uiTr = (Vector2)ui.RectTr.position;
				switch (Alignment)
				{
					case AlignmentAxis.Horizontal:
						// The horizontal pivot is the top-left corner, so the center is x plus
						// half the width; the vertical pivot is top-center, so it is y minus half
						// the height.
						_centers[i] = uiTr.x + ui.RectTr.Width() / 2f;
						break;
					case AlignmentAxis.Vertical:
						_centers[i] = uiTr.y - ui.RectTr.Height() / 2f;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				aa += $"{ui.RectTr.name}: {_centers[i]}\n";
			}
		}

		/// <summary>
		/// Horizontal example: centers 50, 150 and 250, dragging index 2, mouse x 120. Since 120
		/// &lt; 250, the scan runs from index 0; 120 &lt; 150 at index 1, so 1 is returned.
		/// Vertical compares the other way because y grows upward while the list runs downward.
		/// </summary>
		private int GetIndexTarget(int currentIndex)
		{
			var listCount = _list.Count;
			var mousePos = UnityEngine.Input.mousePosition.FromAxis(Alignment);
			var currentIndexCenter = _centers[currentIndex];

			int GetIndex()
			{
				switch (Alignment)
				{
					case AlignmentAxis.Horizontal:
						if (mousePos < currentIndexCenter)
						{
							for (var position = 0; position < currentIndex; ++position)
							{
								var elementCenter = _centers[position];
								if (mousePos < elementCenter)
									return position;
							}
						}
						else
						{
							for (var position = listCount - 1; position > currentIndex; --position)
							{
								var elementCenter = _centers[position];
								if (mousePos > elementCenter)
									return position;
							}
						}

						break;
					case AlignmentAxis.Vertical:
						if (mousePos > currentIndexCenter)
						{
							for (var position = 0; position < currentIndex; ++position)
							{
								var elementCenter = _centers[position];
								if (mousePos > elementCenter)
									return position;
							}
						}
						else
						{
							for (var position = listCount - 1; position > currentIndex; --position)
							{
								var elementCenter = _centers[position];
								if (mousePos < elementCenter)
									return position;
							}
						}

						break;
				}

				// The item stays put if the pointer has not passed any neighbour's center.
				return currentIndex;
			}

			return GetIndex();
		}

		public void Clear()
		{
			OnDropped();
			Init(null);
		}
	}
}
