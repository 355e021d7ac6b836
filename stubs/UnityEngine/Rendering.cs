// Plain stand-in for the Unity engine: renderers, meshes and colliders as plain values holding what is set.
// Nothing is drawn; there is no physics.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;
        private readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public Material sharedMaterial { get; set; }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (_material == null && sharedMaterial != null) _material = sharedMaterial = new Material(sharedMaterial);
                return _material;
            }
            set => _material = sharedMaterial = value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(_block);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyFrom(properties ?? new MaterialPropertyBlock());
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => _values[name] = value;

        public void SetColor(string name, Color value) => _values[name] = value;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _values.Clear();
            foreach (var pair in other._values) _values[pair.Key] = pair.Value;
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        /// <summary>
        /// Replaces the array outright, so positionCount becomes the new array's length; Unity
        /// instead copies into the positionCount slots that were set beforehand.
        /// </summary>
        public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public LineTextureMode textureMode { get; set; }
    }

    public enum LineTextureMode
    {
        Stretch,
        Tile
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        /// <summary>
        /// With only UInt32 defined here, a new mesh reports UInt32, while Unity's default is
        /// UInt16.
        /// </summary>
        public IndexFormat indexFormat { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        /// <summary>
        /// These three arrays are stored and returned as is, so editing one that was read back
        /// edits the mesh; Unity hands out copies. Setting triangles also leaves bounds unchanged
        /// here, though Unity recalculates them.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; private set; }

        public void Clear()
        {
            _vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
        }

        /// <summary>
        /// Does nothing; in Unity this is only a hint about buffer usage, so mesh data behaves the
        /// same either way.
        /// </summary>
        public void MarkDynamic()
        {
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Vertex normals as the normalized sum of the face normals around each vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            var t = triangles;
            for (var i = 0; i + 2 < t.Length; i += 3)
            {
                var face = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
                n[t[i]] += face;
                n[t[i + 1]] += face;
                n[t[i + 2]] += face;
            }
            for (var i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World-space box around the collider's local shape.</summary>
        public Bounds bounds
        {
            // Ignores enabled, while Unity returns an empty box for a disabled collider or an
            // inactive game object.
            get
            {
                var local = LocalBounds;
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(local.min), Vector3.zero);
                for (var i = 1; i < 8; i++)
                {
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x,
                        (i & 2) == 0 ? local.min.y : local.max.y,
                        (i & 4) == 0 ? local.min.z : local.max.z)));
                }
                return b;
            }
        }

        internal virtual Bounds LocalBounds => default;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : default;
    }

    /// <summary>Physics body settings, held as values (nothing simulates them).</summary>
    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    /// <summary>No physics: casts hit nothing.</summary>
    public static class Physics
    {
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }

    public enum IndexFormat
    {
        UInt32
    }
}
