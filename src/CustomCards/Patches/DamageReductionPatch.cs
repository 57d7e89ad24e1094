/*
 * A low-priority prefix on HealthHandler.CallTakeDamage shortens the incoming damage vector for
 * Slippery and Plating holders while keeping its direction. Slippery's percentage cut is applied
 * before Plating's flat cut, so Plating subtracts from the already reduced amount.
 */
using HarmonyLib;
using UnityEngine;

namespace CustomCards.Patches
{
    [HarmonyPatch(typeof(HealthHandler), "CallTakeDamage")]
    static class DamageReductionPatch
    {
        [HarmonyPriority(Priority.Low)]
        static void Prefix(HealthHandler __instance, ref Vector2 damage)
        {
            if (damage == Vector2.zero)
            {
                return;
            }
            var player = __instance.GetComponent<Player>();
            if (player == null)
            {
                return;
            }

            // The code works on the magnitude, and the original direction is put back at the end.
            var amount = damage.magnitude;

            // Slippery: slip away from hits while moving — 25% less damage per stack (cap 75%)
            var slippery = CardUtils.CountCard(player, "Slippery");
            if (slippery > 0 && CardUtils.Velocity(player).magnitude > 2f)
            {
                var before = amount;
                // For example, 2 stacks give 50% off; 4 stacks would be 100% but are capped at
                // 75%.
                var given = Mathf.Min(0.75f, 0.25f * slippery);
                amount *= (1f - given);
                Testing.DamageLog.Step($"Slippery −{given * 100f:0}%", before, amount);
            }

            // Plating: flat damage reduction per stacked copy (floor 1 damage, never above the hit)
            var plating = CardUtils.CountCard(player, "Plating");
            if (plating > 0)
            {
                var before = amount;
                // For example, a 30-damage hit with 2 stacks becomes 30 − 16 = 14, and a 5-damage
                // hit becomes 1. A hit already below 1 stays unchanged because of the outer Min.
                amount = Mathf.Min(amount, Mathf.Max(1f, amount - 8f * plating));
                Testing.DamageLog.Step($"Plating −{8f * plating:0}", before, amount);
            }

            damage = damage.normalized * amount;
        }
    }
}
