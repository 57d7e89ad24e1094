/*
 * A Harmony prefix on ProjectileCollision.HitSurface intercepts bullet-against-bullet hits when
 * either owner holds Piercer and replaces the vanilla outcome with a clash. Applies decides
 * whether the clash happens and which stack counts to compare. For bullets meeting at 45° or more,
 * the prefix then calls Resolve, which uses ClashMemory to settle each contact once. Resolve then
 * destroys the bullet with fewer stacks, or reflects both on a tie, and replays hit effects
 * through TriggerHitEffects. ClashMemory is a component added to both bullets on first contact,
 * keyed by the other bullet's instance ID.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CustomCards.Patches
{
    static class PiercerClash
    {
        /// <summary>
        /// Applies returns false for null bullets, a bullet hitting itself, ownerless bullets, or
        /// when neither owner has Piercer. The out stack counts are 0 on every false return.
        /// </summary>
        public static bool Applies(ProjectileHit hitBullet, ProjectileHit incoming, out int stacksA, out int stacksB)
        {
            stacksA = stacksB = 0;
            if (hitBullet == null || incoming == null || hitBullet == incoming)
            {
                return false;
            }
            var a = hitBullet.ownPlayer;
            var b = incoming.ownPlayer;
            if (a == null || b == null)
            {
                return false;
            }

            // Either side holding Piercer arms the clash
            stacksA = CardUtils.CountCard(a, "Piercer");
            stacksB = CardUtils.CountCard(b, "Piercer");
            if (stacksA == 0 && stacksB == 0)
            {
                return false;
            }
            // Teammates' bullets clash as equals
            if (a.teamID == b.teamID)
            {
                // For example, teammates with 1 and 3 stacks both count as 3, which makes them tie
                // and bounce off each other.
                stacksA = stacksB = Mathf.Max(stacksA, stacksB);
            }
            return true;
        }

        // Settles a clash between two bullets by their Piercer stacks
        public static void Resolve(ProjectileHit hitBullet, ProjectileHit incoming, int hitStacks, int incomingStacks, HitInfo hit)
        {
            // A repeat report of the same pair within a frame is ignored, so neither bullet is
            // destroyed or reflected twice.
            if (!ClashMemory.IsNewContact(hitBullet.gameObject, incoming.gameObject))
            {
                return;
            }

            // The normal faces back against the incoming bullet's motion, so effects on the hit
            // bullet's side use −normal.
            var normal = ContactNormal(hit, incoming.gameObject, hitBullet.gameObject);
            // Without HitInfo, the hit bullet's own position serves as the clash point.
            var clashPoint = (hit != null) ? hit.point : (Vector2)hitBullet.transform.position;
            var hitCollision = hitBullet.GetComponentInChildren<ProjectileCollision>();
            var incomingCollision = incoming.GetComponentInChildren<ProjectileCollision>();

            if (hitStacks > incomingStacks)
            {
                // Hit bullet has more Piercer: it cuts the incoming bullet and keeps flying
                if (incomingCollision)
                {
                    // The losing bullet's collision component takes float.MaxValue damage. The
                    // winner's effects are then played with the loser's collision as the collider.
                    incomingCollision.TakeDamage(float.MaxValue);
                }
                TriggerHitEffects(hitBullet.gameObject, clashPoint, -normal, incomingCollision);
            }
            else if (incomingStacks > hitStacks)
            {
                if (hitCollision)
                {
                    hitCollision.TakeDamage(float.MaxValue);
                }
                TriggerHitEffects(incoming.gameObject, clashPoint, normal, hitCollision);
            }
            else
            {
                // Neither has more Piercer: they bounce off each other
                Reflect(incoming.gameObject, normal);
                // The bullets reflect about opposite normals. Reflect leaves a bullet alone if it
                // is already moving away along its normal.
                Reflect(hitBullet.gameObject, -normal);

                // Push the incoming bullet out of contact so the two don't keep re-hitting
                var pushed = clashPoint + normal * 0.05f;
                // The incoming bullet is placed 0.05 units past the clash point along the normal,
                // on its own side of the contact.
                incoming.transform.position = pushed;
                var rayCast = incoming.GetComponent<RayCastTrail>();
                if (rayCast)
                {
                    rayCast.MoveRay();
                }
                TriggerHitEffects(incoming.gameObject, clashPoint, normal, hitCollision);
                TriggerHitEffects(hitBullet.gameObject, clashPoint, -normal, incomingCollision);
            }
        }

        // Contact normal, facing against the incoming bullet's motion relative to the hit bullet
        static Vector2 ContactNormal(HitInfo hit, GameObject incoming, GameObject hitBullet)
        {
            // ContactNormal falls back when the hit normal is near zero (squared length < 0.01) or
            // points along the relative motion. It then uses the negated relative velocity, or, if
            // the bullets move together, the negated forward of the incoming bullet. For example,
            // a relative velocity of (10,0) with hit normal (1,0) yields (−1,0).
            var relative = Velocity(incoming) - Velocity(hitBullet);
            var n = (hit != null) ? hit.normal : Vector2.zero;
            if (n.sqrMagnitude < 0.01f || Vector2.Dot(n, relative) >= 0f)
            {
                n = (relative.sqrMagnitude > 0.000001f) ? -relative : -(Vector2)incoming.transform.forward;
            }
            return n.normalized;
        }

        static Vector2 Velocity(GameObject bullet)
        {
            var move = bullet.GetComponent<MoveTransform>();
            // A bullet without MoveTransform counts as standing still.
            return (move != null) ? (Vector2)move.velocity : Vector2.zero;
        }

        static void Reflect(GameObject bullet, Vector2 normal)
        {
            var move = bullet.GetComponent<MoveTransform>();
            if (move == null)
            {
                return;
            }
            var vel = (Vector2)move.velocity;
            // A dot product ≥ 0 means the bullet already moves away from or along the normal;
            // reflecting it would turn it back toward the other bullet.
            if (Vector2.Dot(vel, normal) >= 0f)
            {
                return; // already heading away
            }
            vel = Vector2.Reflect(vel, normal);
            move.velocity = new Vector3(vel.x, vel.y, 0f);
            // The bullet's forward is turned to follow the new velocity, and the 45° test in the
            // HitSurface prefix reads this forward.
            bullet.transform.rotation = Quaternion.LookRotation(move.velocity, Vector3.forward);
        }

        // ProjectileHitEmpower's private "done" flag
        static readonly AccessTools.FieldRef<ProjectileHitEmpower, bool> EmpowerDone =
            AccessTools.FieldRefAccess<ProjectileHitEmpower, bool>("done");

        // Plays a bullet's hit particles, spawned objects, hit sounds and Empower burst.
        // Each step is guarded so one failure doesn't stop the rest.
        static void TriggerHitEffects(GameObject bullet, Vector2 point, Vector2 normal, ProjectileCollision otherCollision)
        {
            var ph = bullet.GetComponent<ProjectileHit>();
            if (ph == null)
            {
                return;
            }
            // The collider is the other bullet's, or null when it has none, and the transform is
            // left null.
            var info = new HitInfo
            {
                point = point,
                normal = normal,
                collider = otherCollision ? otherCollision.GetComponent<Collider2D>() : null,
                transform = null
            };

            // Only bullets allowed to spawn objects play particles and spawn their objects
            if (ph.isAllowedToSpawnObjects)
            {
                SafeRun(() => DynamicParticles.instance.PlayBulletHit(ph.damage, bullet.transform, info, ph.projectileColor));

                var spawned = bullet.GetComponent<SpawnedAttack>();
                if (ph.objectsToSpawn != null)
                {
                    foreach (var ots in ph.objectsToSpawn)
                    {
                        // Each spawn runs in its own SafeRun, so one failing entry doesn't skip
                        // the rest.
                        SafeRun(() => ObjectsToSpawn.SpawnObject(bullet.transform, info, ots, null, ph.team, ph.damage, spawned, false));
                    }
                }
            }

            if (ph.effects != null)
            {
                // Only Empower and RayHitBulletSound effects are replayed; the bullet's other hit
                // effects are not run here.
                foreach (var effect in ph.effects)
                {
                    if (effect is ProjectileHitEmpower empower)
                    {
                        SafeRun(() => TriggerEmpower(empower, info));
                    }
                    else if (effect is RayHitBulletSound)
                    {
                        SafeRun(() => effect.DoHitEffect(info));
                    }
                }
            }
        }

        static void TriggerEmpower(ProjectileHitEmpower empower, HitInfo info)
        {
            // The private done flag is forced false for this call and restored in the finally
            // block, so the flag afterwards is what the bullet carried before the clash.
            var saved = EmpowerDone(empower);
            EmpowerDone(empower) = false;
            try
            {
                empower.DoHitEffect(info);
            }
            finally
            {
                EmpowerDone(empower) = saved;
            }
        }

        static void SafeRun(System.Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                // Exceptions are logged as warnings and not rethrown, so the clash itself still
                // completes.
                CustomCardsPlugin.Log.LogWarning("Piercer clash effect failed: " + e);
            }
        }
    }

    // Remembers which bullets this one touched within the last frame, so a clash
    // is settled once per contact.
    sealed class ClashMemory : MonoBehaviour
    {
        /// <summary>
        /// Maps the other bullet's instance ID to the Time.frameCount of their latest contact.
        /// </summary>
        readonly Dictionary<int, int> lastSeenFrame = new Dictionary<int, int>();

        public static bool IsNewContact(GameObject a, GameObject b)
        {
            var memoryA = a.GetComponent<ClashMemory>();
            if (memoryA == null) memoryA = a.AddComponent<ClashMemory>();
            var memoryB = b.GetComponent<ClashMemory>();
            if (memoryB == null) memoryB = b.AddComponent<ClashMemory>();
            var idA = a.GetInstanceID();
            var idB = b.GetInstanceID();
            // Both sides are checked before either is updated, so the result is the same whichever
            // bullet is passed first.
            var recent = memoryA.SeenRecently(idB) || memoryB.SeenRecently(idA);

            memoryA.lastSeenFrame[idB] = Time.frameCount;
            memoryB.lastSeenFrame[idA] = Time.frameCount;
            return !recent;
        }

        bool SeenRecently(int id)
        {
            // Contact in the same frame or the next counts as recent: a contact at frame 100
            // blocks frames 100 and 101. Because every contact refreshes the frame, touching that
            // goes on frame after frame stays blocked.
            return lastSeenFrame.TryGetValue(id, out var frame) && Time.frameCount - frame <= 1;
        }
    }

    // Piercer: bullets hitting each other clash instead of the vanilla interaction.
    [HarmonyPatch(typeof(ProjectileCollision), "HitSurface")]
    static class PiercerHitSurfacePatch
    {
        static bool Prefix(ProjectileCollision __instance, HitInfo hit, GameObject projectile, ref ProjectileHitSurface.HasToStop __result)
        {
            // The surface belongs to a bullet's collider, hence GetComponentInParent; projectile
            // is the bullet that ran into it.
            var hitBullet = __instance.GetComponentInParent<ProjectileHit>();
            var incoming = projectile.GetComponent<ProjectileHit>();
            if (!PiercerClash.Applies(hitBullet, incoming, out var stacksA, out var stacksB))
            {
                return true;
            }

            // Once a clash applies, the vanilla HitSurface is skipped and HasToStop is reported
            // even below 45°, where Resolve is not called.
            __result = ProjectileHitSurface.HasToStop.HasToStop;
            // Only bullets meeting at an angle of 45° or more clash
            if (Vector2.Angle(__instance.transform.root.forward, projectile.transform.forward) >= 45f)
            {
                PiercerClash.Resolve(hitBullet, incoming, stacksA, stacksB, hit);
            }
            return false;
        }
    }
}
