using System;
using HarmonyLib;
using UnityEngine;
using CustomCards.Cards;

namespace CustomCards.Patches
{
    // Marks the bullet whose hit is being processed when its owner holds Normalize;
    // the window closes once the hit is done.
    [HarmonyPatch(typeof(ProjectileHit), "RPCA_DoHit")]
    static class NormalizeHitWindowPatch
    {
        /// <summary>
        /// One shared slot: set as a hit starts, consumed by the first CallTakeDamage, cleared when
        /// the hit ends.
        /// </summary>
        internal static ProjectileHit Pending;

        static void Prefix(ProjectileHit __instance)
        {
            // Set to null when the owner has no Normalize, so no earlier bullet can linger into
            // this hit.
            Pending = CardUtils.CountCard(__instance.ownPlayer, "Normalize") > 0 ? __instance : null;
        }

        /// <summary>
        /// Runs whether or not RPCA_DoHit threw; returning __exception passes any exception on
        /// unchanged.
        /// </summary>
        static Exception Finalizer(Exception __exception)
        {
            Pending = null;
            return __exception;
        }
    }

    // Normalize: the first damage taken inside the window becomes a share of the target's max health.
    [HarmonyPatch(typeof(HealthHandler), "CallTakeDamage")]
    static class NormalizeDamagePatch
    {
        static void Prefix(HealthHandler __instance, ref Vector2 damage)
        {
            var bullet = NormalizeHitWindowPatch.Pending;
            if (bullet == null)
            {
                return;
            }
            // Cleared before the checks below, so only one damage call per hit is ever rescaled,
            // even when that call returns early.
            NormalizeHitWindowPatch.Pending = null;

            var data = __instance.GetComponent<CharacterData>();
            if (data == null || damage == Vector2.zero)
            {
                return;
            }

            var stacks = CardUtils.CountCard(bullet.ownPlayer, "Normalize");
            // At least one stack is always passed to PercentFor.
            var percent = NormalizeCard.PercentFor(damage.magnitude, Mathf.Max(stacks, 1));
            var before = damage.magnitude;
            damage = damage.normalized * (data.maxHealth * percent);
            Testing.DamageLog.Step($"Normalize ({percent * 100f:0.#}% of {data.maxHealth:0} max HP)", before, damage.magnitude);
        }
    }
}
