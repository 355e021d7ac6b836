/*
 * Forwards a UI element's pointer enter and exit to UnityEvents, which can be set in the Inspector
 * or subscribed from code through C# events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.Utils
{
	public class PointerMovementEvents : MonoBehaviour,
		IPointerEnterHandler,
		IPointerExitHandler
	{
		[SerializeField]
		private UnityEvent _onPointerEnter = new UnityEvent();

		[SerializeField]
		private UnityEvent _onPointerExit = new UnityEvent();

		/// <summary>
		/// A code subscription becomes a runtime listener on the same UnityEvent that holds the
		/// Inspector listeners, so one Invoke reaches both.
		/// </summary>
		public event UnityAction PointerEnter
		{
			add => OnPointerEnter.AddListener(value);
			remove => OnPointerEnter.RemoveListener(value);
		}

		public event UnityAction PointerExit
		{
			add => OnPointerExit.AddListener(value);
			remove => OnPointerExit.RemoveListener(value);
		}

		private UnityEvent OnPointerEnter => _onPointerEnter;

		private UnityEvent OnPointerExit => _onPointerExit;

		#region Implementation of IPointerEnterHandler
		/// <summary>
		/// The explicit implementation keeps the handler off the public API, while the EventSystem
		/// still calls it through the interface.
		/// </summary>
		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			OnPointerEnter.Invoke();
		}
		#endregion

		#region Implementation of IPointerExitHandler
		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			OnPointerExit.Invoke();
		}
		#endregion
	}
}
