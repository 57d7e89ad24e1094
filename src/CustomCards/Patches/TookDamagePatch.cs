/*
 * A prefix and postfix pair on HealthHandler.DoDamage compares health before and after the call,
 * passing the old value through Harmony's __state. Only when health actually drops does it ignite
 * FlameOnBehaviour and ask WoundedBehaviour to check its trigger, where the player has them.
 */
using UnityEngine;
using HarmonyLib;
using CustomCards.Effects;

namespace CustomCards.Patches
{
    // Flame On: ignite the player on any damage taken.
    // Wounded: check the low-health trigger on any damage taken.
    [HarmonyPatch(typeof(HealthHandler), "DoDamage")]
    static class TookDamagePatch
    {
        static void Prefix(HealthHandler __instance, out float __state)
        {
            var data = __instance.GetComponent<CharacterData>();
            // Without CharacterData, 0 is stored; the postfix then finds data null and returns.
            __state = data ? data.health : 0f;
        }

        static void Postfix(HealthHandler __instance, float __state)
        {
            var data = __instance.GetComponent<CharacterData>();
            // Equal or higher health, for example from a hit that changed nothing, triggers
            // neither effect.
            if (data == null || data.health >= __state)
            {
                return;
            }

            var flame = __instance.GetComponent<FlameOnBehaviour>();
            if (flame)
            {
                flame.Ignite();
            }

            var wounded = __instance.GetComponent<WoundedBehaviour>();
            if (wounded)
            {
                wounded.CheckTrigger();
            }
        }
    }
}
