using System.Linq;
using UnityEngine;

namespace CustomCards.Effects
{
    /// <summary>Shared visual helpers: things the game can't do out of the box, drawn with plain Unity renderers.</summary>
    internal static class VisualUtils
    {
        private static Material spriteMaterial;
        private static Sprite softCircle;
        private static Sprite square;

        /// <summary>The game's own sprite material (borrowed from an existing sprite renderer), so our shapes don't
        /// bring their own shader.</summary>
        public static Material SpriteMaterial
        {
            get
            {
                // Unity's == null is also true once the cached material is destroyed, so it is
                // fetched again then.
                if (spriteMaterial == null)
                {
                    // A fresh SpriteRenderer comes with the default sprite material;
                    // sharedMaterial reads it without making a per-renderer copy.
                    GameObject probe = new GameObject("CustomCards_MaterialProbe");
                    SpriteRenderer sr = probe.AddComponent<SpriteRenderer>();
                    spriteMaterial = sr.sharedMaterial;
                    // Destroy is deferred to the end of the frame; the material reference outlives
                    // the probe.
                    Object.Destroy(probe);
                }
                return spriteMaterial;
            }
        }

        /// <summary>A soft, white, round sprite with a falloff at the edge.</summary>
        public static Sprite SoftCircle
        {
            get
            {
                if (softCircle == null)
                {
                    Texture2D tex = new Texture2D(64, 64, TextureFormat.RGBA32, false);
                    float center = 32f;
                    for (int y = 0; y < 64; y++)
                    {
                        for (int x = 0; x < 64; x++)
                        {
                            // Distance from the pixel's centre to the texture's centre, as a
                            // fraction of the 32-pixel radius.
                            float d = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(center, center)) / center;
                            // Alpha falls from near 1 in the middle to 0 at the edge: d = 0.5
                            // gives 0.5^1.5 ≈ 0.35, and corners past the radius clamp to 0.
                            float a = Mathf.Pow(Mathf.Clamp01(1f - d), 1.5f);
                            tex.SetPixel(x, y, new Color(1f, 1f, 1f, a));
                        }
                    }
                    // Apply uploads the SetPixel changes; without it the sprite shows the
                    // texture's initial contents.
                    tex.Apply();
                    // 64 pixels per unit makes the sprite one world unit across, so NewBlob's size
                    // is its diameter.
                    softCircle = Sprite.Create(tex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 64f);
                }
                return softCircle;
            }
        }

        /// <summary>A single line drawn with the game's sprite material, in the scene's own 2D space.</summary>
        public static LineRenderer NewLine(Transform parent, Color color, float width)
        {
            GameObject line = new GameObject("CustomCards_Line");
            if (parent) line.transform.SetParent(parent, false);
            LineRenderer lr = line.AddComponent<LineRenderer>();
            lr.material = SpriteMaterial;
            lr.startColor = lr.endColor = color;
            lr.startWidth = lr.endWidth = width;
            // Positions set later are scene coordinates and don't move with the parent.
            lr.useWorldSpace = true;
            // Order 50 draws above renderers with a lower order on the same layer.
            lr.sortingOrder = 50;
            return lr;
        }

        /// <summary>A small plain white square, for placing coloured squares.</summary>
        public static Sprite Square
        {
            get
            {
                if (square == null)
                {
                    Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    for (int y = 0; y < 4; y++)
                        for (int x = 0; x < 4; x++)
                            tex.SetPixel(x, y, Color.white);
                    // Point filtering keeps the scaled-up square's edges hard.
                    tex.filterMode = FilterMode.Point;
                    tex.Apply();
                    // 4 pixels per unit makes it one unit wide, so NewSquare's localScale equals
                    // the size in units.
                    square = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4f);
                }
                return square;
            }
        }

        /// <summary>A small coloured square, drawn with a sprite renderer so it shows in the scene.</summary>
        public static SpriteRenderer NewSquare(Transform parent, Vector2 localPos, Vector2 size, Color color, int order = 50)
        {
            GameObject sq = new GameObject("CustomCards_Square");
            sq.transform.SetParent(parent, false);
            sq.transform.localPosition = localPos;
            sq.transform.localScale = new Vector3(size.x, size.y, 1f);
            SpriteRenderer sr = sq.AddComponent<SpriteRenderer>();
            sr.sprite = Square;
            sr.color = color;
            sr.sortingOrder = order;
            return sr;
        }

        /// <summary>A thin circle (line) around a centre, for showing a radius.</summary>
        public static LineRenderer NewRing(Transform parent, Vector3 center, float radius, Color color, float width)
        {
            LineRenderer lr = NewLine(parent, color, width);
            // 48 points with loop on close the circle; they are fixed in world space, so the ring
            // stays put if the parent moves.
            lr.positionCount = 48;
            lr.loop = true;
            for (int i = 0; i < 48; i++)
            {
                float a = i * Mathf.PI * 2f / 48f;
                lr.SetPosition(i, center + new Vector3(Mathf.Cos(a), Mathf.Sin(a)) * radius);
            }
            return lr;
        }

        /// <summary>A drifting, fading blob of colour, to be read as smoke or a cloud.</summary>
        public static void Puff(Vector3 position, Vector2 velocity, Color color, float size, float lifetime)
        {
            SpriteRenderer sr = NewBlob(position, color, size);
            // PuffMotion's Awake looks up the SpriteRenderer, so the renderer has to exist before
            // this AddComponent.
            PuffMotion motion = sr.gameObject.AddComponent<PuffMotion>();
            motion.velocity = velocity;
            motion.lifetime = lifetime;
            motion.size = size;
            // The starting alpha is kept so the fade scales from the given transparency, not from
            // fully opaque.
            motion.alpha = color.a;
        }

        /// <summary>A soft round blob at a position, in the scene's own 2D space.</summary>
        public static SpriteRenderer NewBlob(Vector3 position, Color color, float size)
        {
            // No parent: blobs sit at the scene root until something destroys them, as PuffMotion
            // does for puffs.
            GameObject blob = new GameObject("CustomCards_Blob");
            blob.transform.position = position;
            blob.transform.localScale = Vector3.one * size;
            SpriteRenderer sr = blob.AddComponent<SpriteRenderer>();
            sr.sprite = SoftCircle;
            sr.color = color;
            sr.sortingOrder = 50;
            return sr;
        }
    }

    /// <summary>Drifts a puff around, shrinking and fading over its lifetime.</summary>
    internal class PuffMotion : MonoBehaviour
    {
        public Vector2 velocity;
        public float lifetime;
        public float size;
        public float alpha;

        private float age = 0f;
        private SpriteRenderer sr;

        private void Awake()
        {
            sr = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            age += Time.deltaTime;
            // Expects a positive lifetime; t runs from 0 to 1 over it.
            float t = age / lifetime;
            if (t >= 1f)
            {
                Destroy(gameObject);
                return;
            }

            transform.position += (Vector3)(velocity * Time.deltaTime);
            // Shrinks to half size by the end: at t = 0.5 the scale is 0.75 × size.
            transform.localScale = Vector3.one * size * (1f - 0.5f * t);
            Color c = sr.color;
            c.a = alpha * (1f - t);
            sr.color = c;
        }
    }
}
