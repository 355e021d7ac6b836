using System;
using Dorvorio.Pres.Theme;
using Mapbox.Unity.Map;
using UnityEngine;

namespace Dorvorio.Assets.Pres.MonoBehaviours.Map
{
	/// <summary>
	/// A scene object holding one Mapbox map. MapManager calls Init on each map and waits for
	/// Initialized from all of them before it finishes its own set-up.
	/// </summary>
	public abstract class MapboxMapBase : MonoBehaviour
	{
		[SerializeField]
		protected AbstractMap _map;

		public event Action Initialized;

		public bool IsInitialized { get; private set; }

		public AbstractMap Map => _map;

		/// <summary>
		/// Sets the map's style and starts it. Implementations subscribe InitializationFinished to
		/// the map's OnInitialized before initializing it.
		/// </summary>
		public abstract void Init(IUiStyle uiStyle, IMapStyle mapStyle);

		protected void InitializationFinished()
		{
			_map.OnInitialized -= InitializationFinished;
			IsInitialized = true;
			Initialized?.Invoke();
		}
	}
}
