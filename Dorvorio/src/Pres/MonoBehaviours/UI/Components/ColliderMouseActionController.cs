/*
 * Reports mouse hover over this object's collider: Start makes sure a BoxCollider exists so Unity
 * sends mouse enter and exit messages. OnHover fires every frame while hovered, OnHoverExit fires
 * once on exit, and entering raises no callback of its own.
 */
using System;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
	public class ColliderMouseActionController : MonoBehaviour
	{
		public bool IsHovered { get; private set; }
		public Action OnHover;
		public Action OnHoverExit;

		[UsedImplicitly]
		private void Start()
		{
			gameObject.EnsureComponent<BoxCollider>();
		}

		[UsedImplicitly]
		private void OnMouseEnter()
		{
			IsHovered = true;
		}
		
		[UsedImplicitly]
		private void OnMouseExit()
		{
			IsHovered = false;
			OnHoverExit?.Invoke();
		}

		[UsedImplicitly]
		private void Update()
		{
			if (!IsHovered) return;
			
			OnHover?.Invoke();
		}
	}
}
