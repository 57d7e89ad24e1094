/*
 * A postfix on Gun.ApplyProjectileStats multiplies each newly fired bullet's damage by its
 * shooter's Fragile and One Man Army factors. When the damage log is enabled, it also records each
 * factor, plus the damage before and after, on a BulletNotes component on the bullet object for a
 * later breakdown.
 */
using System.Linq;
using UnityEngine;
using HarmonyLib;

namespace CustomCards.Patches
{
    // Fragile: each stack adds +100% outgoing bullet damage scaled by missing health
    // One Man Army: each enemy within 7.5m adds +30% outgoing bullet damage (stacks)
    [HarmonyPatch(typeof(Gun), "ApplyProjectileStats")]
    static class BulletDamageBonusPatch
    {
        static void Postfix(Gun __instance, GameObject obj)
        {
            var shooter = __instance.player;
            if (shooter == null)
            {
                return;
            }
            var bullet = obj.GetComponent<ProjectileHit>();
            if (bullet == null)
            {
                return;
            }

            // The factors multiply rather than add: Fragile ×1.5 and One Man Army ×1.6 give ×2.4
            // overall.
            var multiplier = 1f;

            // Damage Log: remember each modifier's own multiplier so the breakdown is exact
            Testing.BulletNotes notes = null;
            if (Testing.DamageLog.Enabled)
            {
                notes = obj.GetComponent<Testing.BulletNotes>();
                if (notes == null)
                {
                    notes = obj.AddComponent<Testing.BulletNotes>();
                }
                // The component may already be on the object, so old entries are cleared first;
                // otherwise they would mix into this shot's breakdown.
                notes.mods.Clear();
                notes.fired = bullet.damage;
            }

            // Fragile
            var fragile = CardUtils.CountCard(shooter, "Fragile");
            // Checking maxHealth > 0 guards the division below.
            if (fragile > 0 && shooter.data.maxHealth > 0f)
            {
                // The missing fraction is clamped to 0..1. For example, at 25 of 100 HP with two
                // stacks, missing is 0.75, so the factor is 1 + 2·0.75 = 2.5.
                var missing = Mathf.Clamp01(1f - (shooter.data.health / shooter.data.maxHealth));
                var fragileMult = 1f + (1f * fragile * missing);
                multiplier *= fragileMult;
                notes?.mods.Add($"Fragile ×{fragileMult:0.##} ({missing * 100f:0}% HP missing)");
            }

            // One Man Army
            var oneManArmy = CardUtils.CountCard(shooter, "One Man Army");
            if (oneManArmy > 0)
            {
                // Only enemies within 7.5 units of the shooter at fire time count. For example, 2
                // stacks with 3 enemies near give 1 + 0.3·2·3 = 2.8.
                var nearby = CardUtils.Enemies(shooter).Count(e => Vector2.Distance(e.transform.position, shooter.transform.position) <= 7.5f);
                var oneManArmyMult = 1f + (0.3f * oneManArmy * nearby);
                multiplier *= oneManArmyMult;
                notes?.mods.Add($"One Man Army ×{oneManArmyMult:0.##} ({nearby} enemies near)");
            }

            // The bullet's damage is scaled once here, at fire time, and stays fixed if health or
            // nearby enemies change afterwards.
            bullet.damage *= multiplier;
            if (notes != null)
            {
                notes.finalAtFire = bullet.damage;
            }
        }
    }
}
