/*
 * Creates marker spheres and UI squares for visual debugging, and logs Stopwatch timings. The New
 * methods always create a fresh object. The Update methods look an object up by name and reuse it
 * or create it, then apply position and colour. DrawMapDebugSpheres marks the four corners and the
 * centre of the map manager's world bounds.
 */
using System.Diagnostics;
using Dorvorio.Pres.Utils;
using Dorvorio.Core.Managers;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.Managers
{
	public static class DebugUtils
	{
		
		public static GameObject NewDebugSphere(Vector3 position, string name = "", Transform parent = null)
		{
			return NewDebugSphere(position, Color.magenta, name, parent);
		}
		public static GameObject NewDebugSphere(Vector3 position, Color color, string name = "", Transform parent = null)
		{
			// An empty name falls back to a default, so every marker has a searchable name.
			if (name == "")
				name = "DebugSphere";
            
			var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			go.name = name;
			go.transform.SetParent(parent);
			// The position is local to the parent; with a null parent it is effectively world
			// space.
			go.transform.localPosition = position;
			// The sphere scales with Camera.main's orthographic size, so an orthographic size of
			// 40 gives a diameter of 1; a main camera must exist.
			go.transform.localScale = Vector3.one * 0.025f * Camera.main.orthographicSize;
			var renderer = go.GetComponent<MeshRenderer>();
			renderer.material.color = color;
			return go;
		}

		public static RectTransform NewDebugImage(Vector2 position, Color color, string name = "")
		{
			if (name == "")
				name = "DebugImage";
            

			var go = new GameObject(name, typeof(RectTransform), typeof(Image));
			var image = go.GetComponent<Image>();
			image.color = color;
			image.raycastTarget = false;
			var rectTr = go.RectTr();
			rectTr.anchoredPosition = position;
			// This makes a 10×10 square parented to the main canvas.
			rectTr.sizeDelta = Vector2.one * 10;
			rectTr.SetParent(AppManagers.UiManager.Instance.Canvases.MainCanvas.RectTr());
			// Layer 5 is Unity's built-in UI layer.
			go.layer = 5;
			return go.GetComponent<RectTransform>();
		}
		

		public static GameObject UpdateDebugSphere(string name, Vector3 position, Color color)
		{
			// GameObject.Find matches active objects by name, so an existing marker with this name
			// is moved instead of duplicated.
			var obj = GameObject.Find(name);
			if (!obj)
			{
				obj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				obj.name = name;
			}
			// Unlike NewDebugSphere, this sets the world position, and the sphere has no parent.
			obj.transform.position = position;
			var renderer = obj.GetComponent<MeshRenderer>();
			renderer.material.color = color;
			return obj;
		}

		public static GameObject UpdateDebugImage(string name, Vector2 position, Color color)
		{
			var obj = GameObject.Find(name) ?? NewDebugImage(position, color, name).gameObject;
			
			obj.transform.position = position;
			obj.GetComponent<Image>().color = color;
			return obj;
		}

		public static void DrawMapDebugSpheres()
		{
			var bounds = AppManagers.MapManager.Instance.WorldBounds;
			var yMax = bounds.Top;
			var xMin = bounds.Left;
			var xMax = bounds.Right;
			var yMin = bounds.Bottom;

			// The map lies on the x/z plane, so the bounds' top and bottom become z values.
			var topLeft = new Vector3(xMin, 0, yMax);
			var topRight = new Vector3(xMax, 0, yMax);
			var bottomLeft = new Vector3(xMin, 0, yMin);
			var bottomRight = new Vector3(xMax, 0, yMin);
			
			NewDebugSphere(topLeft, "map_topLeft");
			NewDebugSphere(topRight, "map_topRight");
			NewDebugSphere(bottomLeft, "map_bottomLeft");
			NewDebugSphere(bottomRight, "map_bottomRight");
			
			NewDebugSphere(AppManagers.MapManager.Instance.MapCenterAsUnityCoordinate, "map_center");
		}
		
		public static void Print(this Stopwatch w)
		{
			w.Print("");
		}
		
		public static void Print(this Stopwatch w, string msg)
		{
			// The log reads "msg: elapsedMs"; with the empty message from the parameterless
			// overload it starts with ": ".
			UnityEngine.Debug.Log($"{msg}: {w.ElapsedMilliseconds}");
		}
	}
}
