using Dorvorio.Pres.Theme;
using Mapbox.Utils;

namespace Dorvorio.Assets.Pres.MonoBehaviours.Map
{
	/// <summary>
	/// The map laid on the globe, a sphere of Terrain.EarthRadius around the world origin. It uses
	/// the main map's style.
	/// </summary>
	public class GlobeMap : MapboxMapBase
	{
		private const int InitialZoom = 2;

		public override void Init(IUiStyle uiStyle, IMapStyle mapStyle)
		{
			_map.OnInitialized += InitializationFinished;
			_map.ImageLayer.SetLayerSource(mapStyle.ThemeMapSetup.MainMapImageSource);
			_map.Initialize(Vector2d.zero, InitialZoom);
		}
	}
}
