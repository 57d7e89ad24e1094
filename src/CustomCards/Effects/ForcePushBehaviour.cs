using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomCards.Cards;
using Photon.Pun;
using UnityEngine;

namespace CustomCards.Effects;

/// <summary>
/// Force push: on a block, a cone appears ahead of your gun. First the wind-up plays out, then
/// everything in the cone is pushed straight away from you, with a little bit of up in it.
/// </summary>
public class ForcePushBehaviour : CardBehaviour
{
    protected override string CardName => "Force push";

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy, so a destroyed behaviour is not called by
    /// later blocks.
    /// </summary>
    private void Start()
    {
        data.block.BlockAction += OnBlock;
    }

    public static Vector2 GunDirection(Player p)
    {
        // where the gun points - the shoot position's forward vector, else the last aim direction
        var gun = p.data.weaponHandler != null ? p.data.weaponHandler.gun : null;
        if (gun != null)
        {
            // The cast to Vector2 drops z, so a forward pointing mostly along z falls under the
            // 0.01 threshold and the aim direction is used.
            var forward = (Vector2)(gun.shootPosition != null ? gun.shootPosition : gun.transform).forward;
            if (forward.sqrMagnitude > 0.01f)
            {
                return forward.normalized;
            }
        }
        var aim = (Vector2)p.data.input.lastAimDirection;
        // Vector2.right is the last fallback, so callers always get a unit vector.
        return aim.sqrMagnitude > 0.01f ? aim.normalized : Vector2.right;
    }

    /// <summary>Whether a point falls within a cone in front of the player.</summary>
    private static bool InCone(Vector2 center, Vector2 dir, Vector2 point, float radius)
    {
        var toPoint = point - center;
        if (toPoint.magnitude > radius)
        {
            return false;
        }
        // right on top of the center counts as being within the cone
        if (toPoint.sqrMagnitude < 0.25f)
        {
            return true;
        }
        return Vector2.Angle(dir, toPoint) <= ForcePushCard.ConeHalfAngle;
    }

    private void OnDestroy()
    {
        if (data != null && data.block != null)
        {
            data.block.BlockAction -= OnBlock;
        }
    }

    private void OnBlock(BlockTrigger.BlockTriggerType type)
    {
        // A None trigger or zero stacks does nothing.
        if (type == BlockTrigger.BlockTriggerType.None || Stacks <= 0)
        {
            return;
        }
        // an Empower block pushes from where you blocked and the way the gun pointed then; any
        // other block follows you and the gun through the wind-up
        var fromImpact = type == BlockTrigger.BlockTriggerType.Empower;
        var impact = (Vector2)player.transform.position;
        var impactDir = GunDirection(player);
        // Stacks is captured now, so the push uses the count at the moment of the block. The
        // coroutine runs on the plugin instance rather than on this component.
        CustomCardsPlugin.Instance.StartCoroutine(WindUpAndPush(fromImpact, impact, impactDir, Stacks));
    }

    private IEnumerator WindUpAndPush(bool fromImpact, Vector2 impact, Vector2 impactDir, int stacks)
    {
        // the center and the direction come from where you are and the way the gun points when
        // the push lands, unless they were fixed at the block
        Func<Vector2> center = () => fromImpact || player == null ? impact : (Vector2)player.transform.position;
        Func<Vector2> dir = () => fromImpact || player == null ? impactDir : GunDirection(player);
        ForcePushCone.Spawn(player, center, dir, ForcePushCard.RadiusFor(stacks));

        yield return new WaitForSeconds(ForcePushCard.WindUp);
        // you might have left, or died, while the wind-up played out
        if (player == null || !CardUtils.Alive(player))
        {
            yield break;
        }
        Push(center(), dir(), stacks);
    }

    private void Push(Vector2 center, Vector2 dir, int stacks)
    {
        var radius = ForcePushCard.RadiusFor(stacks);

        // players - moved by their health handler, by whoever owns them
        foreach (var enemy in CardUtils.Enemies(player))
        {
            // Only the client that owns each enemy applies the impulse, so it is applied once.
            if (!InCone(center, dir, enemy.transform.position, radius) || !enemy.data.view.IsMine)
            {
                continue;
            }
            // straight away from the cone's center, plus a little bit of up
            var away = (Vector2)enemy.transform.position - center;
            // A point right at the center uses dir instead of a near-zero vector. For example,
            // away (1,0) becomes about (0.958, 0.287).
            var force = ((away.sqrMagnitude < 0.01f ? dir : away.normalized) + Vector2.up * 0.3f).normalized;
            enemy.data.healthHandler.TakeForce(force * (ForcePushCard.ForcePerStack * stacks), ForceMode2D.Impulse, false, false);
        }

        // everything else with a simulated dynamic body in the cone, pushed by whoever owns it,
        // or locally where it has no network view
        var pushed = new HashSet<Rigidbody2D>();
        foreach (var c in Physics2D.OverlapCircleAll(center, radius))
        {
            var body = c.attachedRigidbody;
            if (body == null || body.bodyType != RigidbodyType2D.Dynamic || !body.simulated)
            {
                continue;
            }
            // people are the health handler's job above
            if (body.GetComponentInParent<Player>() != null)
            {
                continue;
            }
            // projectiles are left alone
            if (body.GetComponentInParent<ProjectileHit>() != null)
            {
                continue;
            }
            // Both the nearest point of the collider and the center of mass are tested, so a large
            // body reaching into the cone counts.
            if (!InCone(center, dir, c.bounds.ClosestPoint(center), radius) && !InCone(center, dir, body.worldCenterOfMass, radius))
            {
                continue;
            }
            pushed.Add(body);
        }
        foreach (var body in pushed)
        {
            var view = body.GetComponentInParent<PhotonView>();
            // A ViewID of 0 is treated the same as having no view, and such bodies are pushed
            // locally.
            if (view == null || view.ViewID == 0 || view.IsMine)
            {
                var away = body.worldCenterOfMass - center;
                var force = ((away.sqrMagnitude < 0.01f ? dir : away.normalized) + Vector2.up * 0.3f).normalized;
                // Scaling by mass gives every body the same speed change, ObjectSpeedPerStack ×
                // stacks, whatever it weighs.
                body.AddForce(force * body.mass * (ForcePushCard.ObjectSpeedPerStack * stacks), ForceMode2D.Impulse);
            }
        }
    }
}
