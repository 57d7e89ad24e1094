/*
 * Harmony patches that record each hit while the test map is active. DamageLogSendStart opens a
 * record before other prefixes on CallTakeDamage and pushes it onto DamageLog's stack.
 * DamageLogSendEnd runs last on the same method, noting other mods' changes and blocking.
 * DamageLogApply wraps DoDamage to capture health before and after, then finishes the record. A
 * record DoDamage never applied is finished by the CallTakeDamage finalizer as blocked or over
 * time.
 */
using CustomCards;
using CustomCards.Cards;
using CustomCards.Effects;
using HarmonyLib;
using System;
using UnityEngine;

namespace CustomCards.Testing
{
    [HarmonyPatch(typeof(HealthHandler), nameof(HealthHandler.CallTakeDamage))]
    internal static class DamageLogSendStart
    {
        /// <summary>
        /// First priority, so the record takes the damage before other prefixes change it.
        /// </summary>
        [HarmonyPriority(Priority.First)]
        private static void Prefix(HealthHandler __instance, Vector2 damage, Player damagingPlayer, out DamageRecord __state)
        {
            __state = null;
            // Zero damage and non-player victims get no record; __state stays null and the
            // finalizer then does nothing.
            if (!DamageLog.Enabled || damage == Vector2.zero) return;
            if (__instance.GetComponent<Player>() == null) return;
            // When DoublingCherry.SameGroup reports true for this victim and attacker, no record
            // is started.
            if (Effects.DoublingCherry.SameGroup(__instance, damagingPlayer)) return;
            __state = DamageLog.Begin(__instance, damage, damagingPlayer);
            DamageLog.Push(__state);
        }

        /// <summary>
        /// Runs even if CallTakeDamage throws, so the record pushed in the prefix is popped; the
        /// exception is handed back unchanged.
        /// </summary>
        private static Exception Finalizer(Exception __exception, HealthHandler __instance, DamageRecord __state)
        {
            if (__state != null)
            {
                DamageLog.Pop();
                // applied stays -1 until DamageLogApply's postfix sets it. Still negative means
                // DoDamage applied nothing during this call: a blocked hit shows BLOCKED, any
                // other shows as damage over time.
                if (__state.applied < 0f)
                {
                    if (!__state.blocked) __state.delayed = true;
                    DamageLog.Finish(__state, __instance.transform.position);
                }
            }
            return __exception;
        }
    }

    [HarmonyPatch(typeof(HealthHandler), nameof(HealthHandler.CallTakeDamage))]
    internal static class DamageLogSendEnd
    {
        /// <summary>
        /// Last priority, so any gap to top.current comes from other prefixes; for example 10
        /// becoming 12 is logged as "Other mods: 10 → 12".
        /// </summary>
        [HarmonyPriority(Priority.Last)]
        private static void Prefix(HealthHandler __instance, Vector2 damage)
        {
            var top = DamageLog.Top;
            if (top == null || !DamageLog.Enabled) return;

            float now = damage.magnitude;
            // The 0.05 tolerance ignores float noise, not real changes.
            if (Mathf.Abs(now - top.current) > 0.05f)
            {
                top.Step($"Other mods: {top.current:0.#} → {now:0.#}");
                top.current = now;
            }

            var data = __instance.GetComponent<CharacterData>();
            // This flag makes Finish show BLOCKED, and the finalizer then won't mark the hit
            // delayed.
            if (data != null && data.block.IsBlocking()) top.blocked = true;
        }
    }

    [HarmonyPatch(typeof(HealthHandler), nameof(HealthHandler.DoDamage))]
    internal static class DamageLogApply
    {
        [HarmonyPriority(Priority.First)]
        private static void Prefix(HealthHandler __instance, Vector2 damage, Player damagingPlayer, bool ignoreBlock, out DamageRecord __state)
        {
            __state = null;
            if (!DamageLog.Enabled || damage == Vector2.zero) return;

            var data = __instance.GetComponent<CharacterData>();
            // Dead, respawning or non-playing victims take nothing, so no record is made.
            if (data == null || !data.isPlaying || data.dead || __instance.isRespawning) return;
            // This call is about to do nothing at all.
            if (data.block.IsBlocking() && !ignoreBlock) return;

            var rec = DamageLog.Top;
            // Carry on the record CallTakeDamage started for this victim, or start a new one.
            if (rec == null || rec.victim != data.player || rec.applied >= 0f)
                rec = DamageLog.Begin(__instance, damage, damagingPlayer);
            else if (Mathf.Abs(damage.magnitude - rec.current) > 0.05f)
            {
                rec.Step($"Changed on arrival: {rec.current:0.#} → {damage.magnitude:0.#}");
                rec.current = damage.magnitude;
            }

            rec.hpBefore = data.health;
            rec.maxHp = data.maxHealth;

            // Example: a 30 hit on an immortal player with 25 of 100 health sets health to 130, so
            // the hit leaves them at 100.
            if (damage.magnitude >= data.health && TestMap.IsImmortal(data.player))
            {
                // Top up an immortal player first so the hit can't kill them.
                rec.refilled = true;
                data.health = damage.magnitude + data.maxHealth;
            }

            __state = rec;
        }

        private static void Postfix(HealthHandler __instance, Vector2 damage, DamageRecord __state)
        {
            if (__state == null) return;
            var data = __instance.GetComponent<CharacterData>();
            // Health difference alone would be wrong after a refill, as it includes the top-up.
            __state.hpAfter = data.health;
            // Over the cap the pool can't rise: all the damage still went in.
            __state.applied = __state.refilled ? damage.magnitude : __state.hpBefore - data.health;
            DamageLog.Finish(__state, __instance.transform.position);

            // A killing hit is what those two cards are built on.
            if (__state.refilled && data.player.GetComponent<TestDummy>() != null && DamageLog.SourceOverride != Detonater.SourceName)
            {
                __state.Step("Counts as a kill (Detonater, Bloodthirsty)");
                // Only for a test dummy's refilled hit, and not when the damage is attributed to
                // Detonater.SourceName.
                Detonater.OnPlayerDied(data.player);
                Bloodthirsty.OnPlayerDied(data.player);
            }
        }
    }
}
