/*
 * Draws a sprite point on the ground plane with a drop shadow. Init places the object at the 2D
 * position and sets the sprite and its tint. The sprite and shadow renderers are created lazily on
 * first access: a "Sprite" child holds the main SpriteRenderer, and a "Shadow" child under it
 * holds a half-transparent black copy. The Sprite setter writes to both renderers, so the shadow
 * always shows the same image.
 */
using UnityEngine;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    [RequireComponent(typeof(BoxCollider))]
    public class PointObject_Old : MonoBehaviour, IVisualizerObject
    {
        public Vector3 CenterPoint { get; private set; }

        private SpriteRenderer _spriteRenderer;
        private GameObject _spriteChild;

        private SpriteRenderer _shadowRenderer;

        /// <summary>
        /// The shadow sits slightly right of, below and behind the sprite in the sprite child's
        /// local space.
        /// </summary>
        private static Vector3 ShadowOffset => new Vector3(0.05f, -0.03f, 0.01f);

        private SpriteRenderer SpriteRenderer
        {
            get
            {
                if (_spriteRenderer == null)
                {
                    _spriteChild = transform.AddChildObject("Sprite");
                    _spriteChild.transform.localPosition = Vector3.zero;
                    _spriteRenderer = _spriteChild.AddComponent<SpriteRenderer>();
                }
                return _spriteRenderer;
            }
        }

        private SpriteRenderer ShadowRenderer
        {
            get
            {
                if (_shadowRenderer == null)
                {
                    // The shadow is parented to the sprite child rather than the root, so it moves
                    // with the sprite and keeps its offset.
                    _shadowRenderer = SpriteRenderer.AddChildObject("Shadow").AddComponent<SpriteRenderer>();
                    _shadowRenderer.color = new Color(0f, 0f, 0f, 0.5f);
                    _shadowRenderer.transform.localPosition = ShadowOffset;
                }
                return _shadowRenderer;
            }
        }

        private Sprite Sprite
        {
            get => SpriteRenderer.sprite;
            set
            {
                SpriteRenderer.sprite = value;
                ShadowRenderer.sprite = value;
            }
        }

        public void Init(Vector2 worldPosV2, Sprite sprite, Color spriteColor)
        {
            // The 2D y coordinate becomes world z, so for example (4, 7) is placed at (4, 0, 7).
            CenterPoint = new Vector3(worldPosV2.x, 0, worldPosV2.y);
            transform.localPosition = CenterPoint;
            Sprite = sprite;
            // Only the main sprite is tinted, so the shadow keeps its black colour.
            SpriteRenderer.color = spriteColor;
        }


        public void SetSelected(bool selected)
        {
        }
    }
}
