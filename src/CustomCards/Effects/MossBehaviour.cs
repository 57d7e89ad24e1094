using System.Collections.Generic;
using CustomCards.Cards;
using ModdingUtils.MonoBehaviours;
using UnityEngine;

namespace CustomCards.Effects;

/// <summary>
/// Moss: while standing still the player heals. Each particle maps an angle to a position on a
/// circle around the player, so the swarm rides along when the player steps away and re-forms
/// there. It fills up over a second, then turns solid while the heal applies.
/// </summary>
public class MossBehaviour : ToggledStatBehaviour
{
    /// <summary>Time before the swarm has filled up.</summary>
    private const float VisualBuildup = 1f;

    private const int MaxSpores = 14;

    private float stillFor;
    protected override string CardName => "Moss";

    // the orbiting swarm: each keeps an angle so it stays a stable point on the circle
    private class Spore
    {
        public float angle;
        public float radius;
        public float size;
        public float speed;
        public float born;
        public float alpha;
        public SpriteRenderer sr;
    }

    private readonly List<Spore> spores = new();
    private readonly List<Spore> leaving = new();

    protected override bool ShouldBeActive()
    {
        // The player counts as still when grounded, alive and moving slower than 0.5.
        var ready = this.data.isGrounded && CardUtils.Velocity(player).magnitude < 0.5f && CardUtils.Alive(player);
        // Any frame that is not still resets the timer to 0. The timer advances only when this
        // method is called.
        stillFor = ready ? stillFor + TimeHandler.deltaTime : 0f;
        // The heal turns on only after a full VisualBuildup of uninterrupted stillness.
        return stillFor >= VisualBuildup;
    }

    protected override void Update()
    {
        base.Update();

        // built up while standing still, melted away the moment the player moves
        UpdateSpores();
    }

    // --- spores: drift in around the player, then melt away ---

    private void UpdateSpores()
    {
        var t = Mathf.Clamp01(stillFor / VisualBuildup);
        // For example, stillFor 0.5 gives ceil(7) = 7 spores, and 0.01 already gives 1. A hidden
        // (downed) player targets 0, so all spores leave.
        var target = t > 0f && !WoundedBehaviour.Hidden(player) ? Mathf.CeilToInt(t * MaxSpores) : 0;
        while (spores.Count < target)
        {
            var s = new Spore
            {
                angle = Random.value * Mathf.PI * 2f,
                radius = Random.Range(0.7f, 1.3f),
                speed = Random.Range(0.8f, 1.6f) * (Random.value < 0.5f ? -1f : 1f),
                born = Time.time,
                size = Random.Range(0.25f, 0.45f),
            };
            s.sr = VisualUtils.NewBlob(player.transform.position, new Color(0.35f, 0.95f, 0.3f, 0f), s.size);
            spores.Add(s);
        }
        // Spores leave from the end of the list. Restamping born starts their 0.35 s exit fade
        // now.
        while (spores.Count > target)
        {
            var s = spores[spores.Count - 1];
            spores.RemoveAt(spores.Count - 1);
            s.born = Time.time;
            leaving.Add(s);
        }

        var solid = t >= 1f;
        var center = player.transform.position;
        foreach (var s in spores)
        {
            if (s.sr == null)
            {
                continue;
            }
            s.angle += s.speed * Time.deltaTime;
            // A new spore scales and fades in over 0.25 s.
            var fadeIn = Mathf.Clamp01((Time.time - s.born) / 0.25f);
            var twinkle = solid ? 0.85f + 0.15f * Mathf.Sin(Time.time * 5f + s.angle) : 1f;
            // Positions come from the player's current center each frame, so the swarm rides
            // along. The circle is squashed to 80% height and raised 0.1.
            s.sr.transform.position = center + new Vector3(Mathf.Cos(s.angle) * s.radius, Mathf.Sin(s.angle) * s.radius * 0.8f + 0.1f);
            s.sr.transform.localScale = Vector3.one * s.size * fadeIn * twinkle;
            s.alpha = (solid ? 0.9f : 0.7f) * fadeIn;
            s.sr.color = new Color(0.35f, 0.95f, 0.3f, s.alpha);
        }
        for (var i = leaving.Count - 1; i >= 0; i--)
        {
            var s = leaving[i];
            // A leaving spore flies outward along its angle at 3 units/s. It fades from the alpha
            // it last had to 0 over 0.35 s.
            var p = (Time.time - s.born) / 0.35f;
            if (s.sr == null || p >= 1f)
            {
                if (s.sr)
                {
                    Destroy(s.sr.gameObject);
                }
                leaving.RemoveAt(i);
                continue;
            }
            s.sr.transform.position += new Vector3(Mathf.Cos(s.angle), Mathf.Sin(s.angle)) * Time.deltaTime * 3f;
            var c = s.sr.color;
            c.a = s.alpha * (1f - p);
            s.sr.color = c;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (var s in spores)
        {
            if (s.sr)
            {
                Destroy(s.sr.gameObject);
            }
        }
        foreach (var s in leaving)
        {
            if (s.sr)
            {
                Destroy(s.sr.gameObject);
            }
        }
    }

    protected override void Configure(ReversibleEffect effect, int stacks)
    {
        // The regen scales linearly with stacks and applies only while the toggle is active.
        effect.healthHandlerModifier.regen_add = MossCard.RegenPerStack * stacks;
    }
}
