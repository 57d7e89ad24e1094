using System;
using CustomCards.Cards;
using UnityEngine;

namespace CustomCards.Effects;

/// <summary>
/// The Force push wind-up: a pale bloom filling in at the front of your gun, following you and
/// the way the gun points, then winking out once the push goes through.
/// 
/// The shape is a flat fan, fainter at its center than at its edge.
/// </summary>
public class ForcePushCone : MonoBehaviour
{
    private const int ArcPoints = 16;
    private const float MaxAlpha = 0.6f;

    /// <summary>How early the filling out catches up - the higher this is, the earlier it gets there.</summary>
    private const float Sharpness = 4f;

    private const float FadeOut = 0.25f;

    private Player player;

    // read in LateUpdate, so they follow the player's position and the way the gun points as it moves
    private Func<Vector2> center;

    private Func<Vector2> dir;
    private float radius;
    private MeshRenderer fill;
    private Mesh mesh;
    private LineRenderer outline;
    private float born;

    private static readonly Color Tint = new(0.35f, 0.65f, 1f);

    public static void Spawn(Player player, Func<Vector2> center, Func<Vector2> dir, float radius)
    {
        // The cone is not parented to anything and ends itself on a timer in LateUpdate.
        var gameObject = new GameObject("CustomCards_ForcePushCone");
        var cone = gameObject.AddComponent<ForcePushCone>();
        cone.player = player;
        cone.center = center;
        cone.dir = dir;
        cone.radius = radius;
        cone.born = Time.time;
        cone.Build();
        cone.LateUpdate();   // starts out at the start of the wind-up rather than at the first draw
    }

    private void Build()
    {
        var r = radius;
        var angle = ForcePushCard.ConeHalfAngle * Mathf.Deg2Rad;
        // Vertex 0 is the apex and vertices 1 to ArcPoints+1 are the arc: 17 points for 16
        // triangles.
        var verts = new Vector3[ArcPoints + 2];
        var cols = new Color[verts.Length];
        var tris = new int[ArcPoints * 3];
        // the center is fainter than the edge
        verts[0] = Vector3.zero;
        cols[0] = new Color(1f, 1f, 1f, 0.35f);
        for (var i = 0; i <= ArcPoints; i++)
        {
            // The fan spans ±ConeHalfAngle around local +x, the axis that LateUpdate turns toward
            // dir.
            var a = Mathf.Lerp(-angle, angle, i / (float)ArcPoints);
            verts[i + 1] = new Vector3(Mathf.Cos(a), Mathf.Sin(a)) * r;
            cols[i + 1] = Color.white;
            if (i < ArcPoints)
            {
                tris[i * 3] = 0;
                tris[i * 3 + 1] = i + 2;
                tris[i * 3 + 2] = i + 1;
            }
        }
        mesh = new Mesh { vertices = verts, colors = cols, triangles = tris };
        gameObject.AddComponent<MeshFilter>().mesh = mesh;
        fill = gameObject.AddComponent<MeshRenderer>();
        fill.material = new Material(VisualUtils.SpriteMaterial);
        fill.sortingOrder = 49;

        outline = VisualUtils.NewLine(transform, Tint, 0.07f);
        outline.useWorldSpace = false;
        outline.loop = true;
        outline.positionCount = verts.Length;
        // The outline uses local space, so it moves and rotates with the transform and runs apex,
        // arc, back to apex.
        outline.SetPositions(verts);
    }

    private void LateUpdate()
    {
        var elapsed = Time.time - born;
        // The cone lives for WindUp + FadeOut, then removes itself whether or not the push
        // happened.
        if (elapsed > ForcePushCard.WindUp + FadeOut)
        {
            Destroy(gameObject);
            return;
        }

        // hidden while the player is downed
        var visible = player == null || !WoundedBehaviour.Hidden(player);
        // Hiding only turns off the renderers; position, rotation and the timer keep updating.
        fill.enabled = outline.enabled = visible;

        transform.position = center();
        var d = dir();
        transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);

        // catches up over the early part of the wind-up, settles in
        float opacity;
        if (elapsed < ForcePushCard.WindUp)
        {
            var t = elapsed / ForcePushCard.WindUp;
            // The curve goes from 0 at the start to MaxAlpha at the end of the wind-up. With
            // Sharpness 4, at halfway it gives (e²−1)/(e⁴−1) ≈ 0.119, so the value is about 0.072.
            opacity = MaxAlpha * (Mathf.Exp(Sharpness * t) - 1f) / (Mathf.Exp(Sharpness) - 1f);
        }
        else
        {
            // and winks out once the hit goes through
            var fade = (elapsed - ForcePushCard.WindUp) / FadeOut;
            // Fade reaches 1 exactly at the destroy time, so opacity ends at 0.
            opacity = Mathf.Lerp(MaxAlpha, 0f, fade);
        }

        fill.material.color = new Color(Tint.r, Tint.g, Tint.b, opacity * MaxAlpha);
        var line = Tint;
        line.a = opacity;
        outline.startColor = outline.endColor = line;
    }

    /// <summary>
    /// A mesh and material made with new are not freed along with the GameObject, so they are
    /// destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if (mesh != null)
        {
            Destroy(mesh);
        }
        if (fill != null && fill.material != null)
        {
            Destroy(fill.material);
        }
    }
}
