using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Helpers on game objects and their components: get-or-add, remove, children, and a few
    /// value shortcuts on UI components.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object's component of type T, added first if it has none.
        /// </summary>
        public static T EnsureComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A texture of its own holding just the sprite's part of its sprite sheet.
        /// </summary>
        public static Texture2D GenerateSubTextureFromSpriteSheet(Sprite sprite)
        {
            var rect = sprite.rect;
            var texture = new Texture2D((int)rect.width, (int)rect.height);
            texture.SetPixels(sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
            texture.Apply();
            return texture;
        }

        public static T EnsureComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.EnsureComponent<T>();
        }

        public static bool HasComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() != null;
        }

        /// <summary>
        /// Destroys the object's component of type T if it has one; returns whether it had.
        /// </summary>
        public static bool TryRemoveComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null)
                return false;

            Object.Destroy(component);
            return true;
        }

        public static bool TryRemoveComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.TryRemoveComponent<T>();
        }

        /// <summary>
        /// A new empty game object with the given name, placed under this one at its origin.
        /// </summary>
        public static GameObject AddChildObject(this Component parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Index of the Unity object with the same instance id as item, or -1.
        /// </summary>
        public static int FindInstanceID<T>(this List<T> list, T item) where T : Object
        {
            var id = item.GetInstanceID();
            return list.FindIndex(x => x != null && x.GetInstanceID() == id);
        }

        /// <summary>
        /// The direct children, in sibling order.
        /// </summary>
        public static IEnumerable<Transform> Children(this Transform transform)
        {
            return Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToArray();
        }

        public static void ResetLocalPositionY(this Transform transform)
        {
            var position = transform.localPosition;
            transform.localPosition = new Vector3(position.x, 0f, position.z);
        }

        /// <summary>
        /// A sprite showing the whole texture, pivot in the centre; null when there is no texture.
        /// </summary>
        public static Sprite GetSprite(this Texture2D texture)
        {
            if (texture == null)
                return null;
            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// The slider's span, minValue to maxValue.
        /// </summary>
        public static FloatRange Range(this Slider slider)
        {
            return new FloatRange(slider.minValue, slider.maxValue);
        }

        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            graphic.color = graphic.color.Alpha(alpha);
        }
    }
}
