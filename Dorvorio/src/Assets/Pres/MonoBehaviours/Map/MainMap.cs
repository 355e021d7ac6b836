using Dorvorio.Pres.Theme;
using Mapbox.Utils;

namespace Dorvorio.Assets.Pres.MonoBehaviours.Map
{
	/// <summary>
	/// The flat 2D map. It is centred on (0, 0) with its scale fixed at InitialZoom; afterwards
	/// MapManager only changes its zoom, so world positions keep their geo positions.
	/// </summary>
	public class MainMap : MapboxMapBase
	{
		private const int InitialZoom = 4;

		public override void Init(IUiStyle uiStyle, IMapStyle mapStyle)
		{
			_map.OnInitialized += InitializationFinished;
			_map.ImageLayer.SetLayerSource(mapStyle.ThemeMapSetup.MainMapImageSource);
			_map.Initialize(Vector2d.zero, InitialZoom);
		}
	}
}
