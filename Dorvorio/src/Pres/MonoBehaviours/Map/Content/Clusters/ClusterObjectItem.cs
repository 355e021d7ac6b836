/*
 * Bundles what is known about one object in a cluster: its scene object, name, symbol sprite, map
 * object, rectangle bounds and a child count. All of these are get-only properties set once by the
 * constructor.
 */
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters
{
	public class ClusterObjectItem
	{
		public GameObject GameObject { get; }
		public string Name { get; }
		public Sprite Symbol { get; }
		public MapObject MapObject { get; }
		public Rect Bounds { get; }
		public int TotalChildCount { get; }

		public ClusterObjectItem(GameObject gameObject, string name, Sprite symbol, MapObject mapObject, Rect bounds, int totalChildCount)
		{
			GameObject = gameObject;
			Name = name;
			Symbol = symbol;
			MapObject = mapObject;
			Bounds = bounds;
			TotalChildCount = totalChildCount;
		}
	}
}
