/*
 * Describes what a tooltip shows and where it points. Each static factory picks one target type:
 * following the pointer, a RectTransform, a screen position, or a world position read through a
 * delegate. Every state starts in text mode; SetRows switches it to rows mode and returns the same
 * instance so it can be chained after a factory. Text and Alignment stay writable, and Tooltip
 * reads Text every frame and Alignment for placement, while the target fields are set only in the
 * constructors.
 */
using System;
using Dorvorio.Core.Util;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    
	public class TooltipState
	{
		public string Text { get; set; }
		public ILabelPair[] TooltipRows { get; private set; }
		public TooltipDrawingType DrawingType { get; private set; }
		
		/// <summary>
		/// Tooltip reads Alignment on refresh to choose the arrow and pivot, and every frame for
		/// the placement offset.
		/// </summary>
		public Alignment Alignment;
		public readonly TooltipTargetType TargetType;
		public readonly RectTransform ArrowTarget;
		public readonly Func<Vector2> GetScreenPosition;
		public readonly Func<Vector3> GetWorldPosition;
		
		public bool HideArrow { get; set; }

		/// <summary>
		/// The default alignment of None means a pointer tooltip shows no arrow.
		/// </summary>
		public static TooltipState FollowPointer(string text, Alignment alignment = Alignment.None) 
			=> new TooltipState(text, alignment);
		public static TooltipState PointToRectTransform(string text, RectTransform arrowTarget, Alignment alignment = Alignment.Top)
			=> new TooltipState(text, arrowTarget, alignment);
		public static TooltipState PointToScreenPosition(string text, Func<Vector2> getScreenPosition, Alignment alignment = Alignment.Top)
			=> new TooltipState(text, getScreenPosition, alignment);
		public static TooltipState PointToWorldPosition(string text, Func<Vector3> getWorldPosition, Alignment alignment = Alignment.Top)
			=> new TooltipState(text, getWorldPosition, alignment);

		/// <summary>
		/// The shared constructor runs first to set text, rows and alignment; this one then adds
		/// the target.
		/// </summary>
		private TooltipState(string text, Func<Vector2> screenPosition, Alignment alignment) : this(text, alignment)
		{
			TargetType = TooltipTargetType.ScreenPosition;
			GetScreenPosition = screenPosition;
		}
		
		private TooltipState(string text, Func<Vector3> worldPosition, Alignment alignment) : this(text, alignment)
		{
			TargetType = TooltipTargetType.WorldPosition;
			GetWorldPosition = worldPosition;
		}
		
		private TooltipState(string text, RectTransform arrowTarget, Alignment alignment) : this(text, alignment)
		{
			TargetType = TooltipTargetType.RectTransform;
			ArrowTarget = arrowTarget;
		}
		
		private TooltipState(string text, Alignment alignment)
		{
			// Text mode still gets a single row holding the text with a null icon.
			TooltipRows = new ILabelPair[] { new IconLabelPair(text, null) };
			Text =  text;
			Alignment = alignment;
			DrawingType = TooltipDrawingType.Text;
		}

		/// <summary>
		/// Replaces the single text row and makes Tooltip draw rows instead of text from then on.
		/// </summary>
		public TooltipState SetRows(ILabelPair[] rows)
		{
			TooltipRows = rows;
			DrawingType = TooltipDrawingType.Rows;
			return this;
		}
	}
}
