/*
 * Ignite sets the player burning for a while, during which Update drops a flame blob near them
 * every 0.06 seconds. Each frame, Fall moves every flame that is still falling until a raycast
 * finds solid ground, and flames that have landed shrink and fade. Every tick interval,
 * BurnEnemies damages enemies standing within 1.3 of any flame. Each flame owns its sprite in the
 * trail list, and every path that removes a flame, including OnDestroy, destroys that sprite.
 */
using System.Collections.Generic;
using System.Linq;
using CustomCards.Cards;
using CustomCards.Testing;
using UnityEngine;

namespace CustomCards.Effects;

// Flame on!: a burning player drops flames that fall to the ground, burn enemies near them and
// fade out
public class FlameOnBehaviour : CardBehaviour
{
    protected override string CardName => "Flame on!";
    private const float Gravity = 25f;
    private const float MaxFallSpeed = 18f;
    private const float MaxFallTime = 4f;
    private const float FadeTime = 1.5f;
    private readonly List<Flame> trail = new();
    /// <summary>
    /// Compared with Time.time; a fresh ignite replaces the end time rather than adding to it.
    /// </summary>
    private float burningUntil = -1f;
    private float nextTrail;
    private float nextTick;

    private class Flame
    {
        public Vector2 pos;
        public Vector2 vel;
        public float born;
        public float size;
        public SpriteRenderer sprite;

        // -1 while still falling; once down, the time it hit
        public float landedAt = -1f;

        public bool Landed => landedAt >= 0f;
    }

    // sets this player burning for 2.5 seconds
    public void Ignite()
    {
        burningUntil = Time.time + FlameOnCard.BurnDuration;
    }

    protected override void Update()
    {
        base.Update();
        if (Time.time < burningUntil && CardUtils.Alive(player) && Time.time >= nextTrail)
        {
            nextTrail = Time.time + 0.06f;
            var pos = (Vector2)player.transform.position + Random.insideUnitCircle * 0.3f;
            // each a little different in size
            var size = 1.6f * Random.Range(0.85f, 1.1f);
            var blob = VisualUtils.NewBlob(pos, FlameColor(), size);
            // Sideways speed between -1 and 1, vertical between -1 and 0.5, so most flames start
            // drifting downward.
            var vel = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 0.5f));
            trail.Add(new Flame { pos = pos, vel = vel, born = Time.time, sprite = blob, size = size });
        }

        // Walks backwards so RemoveAt doesn't shift entries that haven't been visited yet.
        for (var i = trail.Count - 1; i >= 0; i--)
        {
            var f = trail[i];
            if (!f.Landed)
            {
                Fall(f);
            }
            // once down, fades out after a moment; one still falling after a while is dropped
            var age = f.Landed ? (Time.time - f.landedAt) / FadeTime : 0f;
            // Age runs from 0 at landing to 1 after FadeTime; a flame that landed 0.75 seconds ago
            // has age 0.5, and a falling flame stays at 0.
            if (age >= 1f || f.sprite == null || (!f.Landed && Time.time - f.born > MaxFallTime))
            {
                if (f.sprite)
                {
                    Destroy(f.sprite.gameObject);
                }
                trail.RemoveAt(i);
                continue;
            }
            // each particle flickers on its own
            var flicker = Random.Range(0.9f, 1.1f);
            // Shrinks to half size by the end of the fade; at age 0.5 a size-1.6 flame is drawn at
            // about 1.6 × 0.75 = 1.2, times the flicker.
            f.sprite.transform.localScale = Vector3.one * f.size * (1f - 0.5f * age) * flicker;
            // A landed flame is drawn raised above its ground point, and it sinks as it shrinks.
            var bop = f.Landed ? f.size * 0.3f * (1f - 0.5f * age) : 0f;
            f.sprite.transform.position = f.pos + Vector2.up * bop;
            var c = f.sprite.color;
            c.a = 0.85f * (1f - age);
            f.sprite.color = c;
        }

        // Ticks only while flames exist, so a player with no flames deals no damage.
        if (trail.Count > 0 && Time.time >= nextTick)
        {
            nextTick = Time.time + FlameOnCard.TickInterval;
            BurnEnemies();
        }
    }

    private void BurnEnemies()
    {
        foreach (var enemy in CardUtils.Enemies(player))
        {
            // Damage is applied only by the client that owns the enemy, so the hit happens once.
            if (!enemy.data.view.IsMine)
            {
                continue;
            }
            var epos = (Vector2)enemy.transform.position;
            // Distance is measured to the flame's logical position, which is the ground point once
            // it has landed.
            if (!trail.Any(f => Vector2.Distance(f.pos, epos) <= 1.3f))
            {
                continue;
            }
            var dir = (epos - (Vector2)player.transform.position).normalized;
            if (dir == Vector2.zero)
            {
                dir = Vector2.up;
            }
            // The finally block clears the override even if the damage call throws.
            DamageLog.SourceOverride = "Flame on! fire";

            // 8.75 a tick per stack, scaled by the card holder's gun damage
            var damage = 8.75f * Stacks * player.data.weaponHandler.gun.damage;
            try
            {
                enemy.data.healthHandler.CallTakeDamage(dir * damage, epos, null, player);
            }
            finally
            {
                DamageLog.SourceOverride = null;
            }
        }
    }

    // Flames aren't bouncy - they stop where they hit the ground
    private void Fall(Flame f)
    {
        var dt = TimeHandler.deltaTime;
        // A paused frame skips the step, which also avoids normalizing a zero vector.
        if (dt <= 0f)
        {
            return;
        }
        // Vertical speed drops by 25 per second and is capped at 18 falling; at dt 0.02, a flame
        // moving up at 0.5 reaches 0.
        f.vel.y = Mathf.Max(-MaxFallSpeed, f.vel.y - Gravity * dt);
        // horizontal speed bleeds away over time
        f.vel.x *= 1f - Mathf.Min(1f, 3f * dt);
        var step = f.vel * dt;
        // The ray runs 0.05 past the step, and the flame lands on the first hit in the returned
        // array that counts as ground.
        foreach (var hit in Physics2D.RaycastAll(f.pos, step.normalized, step.magnitude + 0.05f))
        {
            if (IsGround(hit.collider))
            {
                f.pos = hit.point;
                f.vel = Vector2.zero;
                f.landedAt = Time.time;
                return;
            }
        }
        f.pos += step;
    }

    /// <summary>Solid level geometry: triggers, players and projectiles are never solid.</summary>
    private static bool IsGround(Collider2D col)
    {
        if (col == null || col.isTrigger || col.GetComponentInParent<Player>() != null || col.GetComponentInParent<ProjectileHit>() != null)
        {
            return false;
        }
        return true;
    }

    private static Color FlameColor()
    {
        // Picks a random color between deep orange and yellow, then sets alpha back to 0.85.
        var mixed = Color.Lerp(new Color(1f, 0.25f, 0f, 0.85f), new Color(1f, 0.85f, 0.1f, 0.85f), Random.value);
        mixed.a = 0.85f;
        return mixed;
    }


    /// <summary>
    /// Sprites are separate objects, so they stay in the scene unless they are destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var f in trail)
        {
            if (f.sprite)
            {
                Destroy(f.sprite.gameObject);
            }
        }
    }
}
