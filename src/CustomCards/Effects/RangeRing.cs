using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CustomCards.Effects;

// a ring around a player showing the range their card works at - a few sparse drifting
// lights around it, so the radius stays readable without covering the arena
public class RangeRing : MonoBehaviour
{
    private Player player;
    private LineRenderer line;

    // the ring's current radius, read every frame
    private Func<float> radius;

    private Color color;
    private Color? lightColor;

    // a few sparse drifting lights set off the ring, slightly brighter than it
    private float nextLight;

    private const int Points = 64;

    public static RangeRing Create(Player player, Func<float> radius, Color color, Color? lights = null)
    {
        var gameObject = new GameObject("CustomCards_RangeRing");
        var ring = gameObject.AddComponent<RangeRing>();
        ring.player = player;
        ring.radius = radius;
        ring.color = color;
        ring.lightColor = lights;
        ring.line = VisualUtils.NewLine(gameObject.transform, color, 0.08f);
        // Points are offsets from this object, so moving it onto the player carries the whole
        // ring.
        ring.line.useWorldSpace = false;
        // Looping joins the last point back to the first, so 64 points close the circle without
        // repeating one.
        ring.line.loop = true;
        ring.line.positionCount = Points;
        return ring;
    }

    private void LateUpdate()
    {
        if (player == null)
        {
            // With the player gone there is nothing to follow, so the ring removes itself.
            Destroy(gameObject);
            return;
        }

        // hidden while the card doesn't apply - a dead player, or one who is downed
        var visible = !player.data.dead && player.gameObject.activeInHierarchy && !WoundedBehaviour.Hidden(player);
        // Only the line is hidden; this keeps running, so the ring comes back once the player is
        // visible again.
        line.enabled = visible;
        if (!visible)
        {
            return;
        }

        transform.position = player.transform.position;
        var radiusNow = radius();
        for (var i = 0; i < Points; i++)
        {
            // Each step is 2π/64, about 5.6 degrees.
            var angle = i * Mathf.PI * 2f / Points;
            line.SetPosition(i, new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * radiusNow);
        }

        var c = color;
        // Alpha pulses between 0.6 and 1.0 of the base alpha, once every π seconds.
        c.a = color.a * (0.8f + 0.2f * Mathf.Sin(Time.time * 2f));
        line.startColor = line.endColor = c;

        // a sparse trickle of lights within the ring
        if (lightColor != null && Time.time >= nextLight)
        {
            // At most one light per frame and per 0.07 s, so about 14 a second.
            nextLight = Time.time + 0.07f;
            // Scaled to 0.95 of the radius so lights land just inside the line.
            VisualUtils.Puff(
                player.transform.position + (Vector3)(Random.insideUnitCircle * radiusNow * 0.95f),
                Vector2.zero,
                lightColor.Value,
                Random.Range(0.4f, 0.9f),
                Random.Range(0.6f, 1.2f));
        }
    }
}
