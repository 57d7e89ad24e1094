// Stand-in for Unity's rendering types (renderers, sprites, textures, materials, meshes, canvas, camera): they hold state, nothing is drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
        internal static readonly Material SpritesDefault = new Material((Shader)null) { name = "Sprites-Default" };
    }

    public class Texture2D : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;

        /// <summary>
        /// This stub ignores width, height, format and mipChain. SetPixel and Apply store nothing,
        /// whereas Unity keeps the pixels and uploads them on Apply.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }

        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Every argument is ignored and the sprite holds no texture, rect, pivot or size. In
        /// Unity, Create builds the sprite from that texture region.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        private Material shared;
        private bool ownsMaterial;

        public Material sharedMaterial { get => shared; set { shared = value; ownsMaterial = false; } }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!ownsMaterial && shared != null) { shared = new Material(shared); ownsMaterial = true; }
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteRenderer() { sharedMaterial = Material.SpritesDefault; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f;
        public bool useWorldSpace = true, loop;

        public int positionCount
        {
            get => points.Length;
            set { Vector3[] p = new Vector3[Math.Max(0, value)]; Array.Copy(points, p, Math.Min(points.Length, p.Length)); points = p; }
        }

        public void SetPosition(int index, Vector3 p) => points[index] = p;
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; Array.Copy(positions, points, positions.Length); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Renderer { }

    public class Canvas : Behaviour { }

    // Projection: a 1920x1080 screen showing orthographicSize world units above and below the camera position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 20f;
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (world.x - c.x) / (orthographicSize * aspect) * (Screen.width / 2f) + Screen.width / 2f,
                (world.y - c.y) / orthographicSize * (Screen.height / 2f) + Screen.height / 2f,
                world.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (screen.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect + c.x,
                (screen.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize + c.y,
                screen.z + c.z);
        }
    }
}
