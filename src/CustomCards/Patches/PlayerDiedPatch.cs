using UnityEngine;
using HarmonyLib;
using CustomCards.Effects;

namespace CustomCards.Patches
{
    // Detonater and Bloodthirsty react to a player's death.
    [HarmonyPatch(typeof(HealthHandler), "RPCA_Die")]
    static class PlayerDiedPatch
    {
        // Gate on an actual death: only a playing player who was still alive counts.
        static void Prefix(HealthHandler __instance, out bool __state)
        {
            var data = __instance.GetComponent<CharacterData>();
            // Captured before RPCA_Die, so a call on a player already dead or not playing is
            // ignored.
            __state = data && data.isPlaying && !data.dead;
        }

        static void Postfix(HealthHandler __instance, bool __state)
        {
            if (!__state)
            {
                return;
            }
            var player = __instance.GetComponent<Player>();
            // Death must actually have happened during the call.
            if (player == null || !player.data.dead)
            {
                return;
            }

            // Detonater reacts before Bloodthirsty.
            Detonater.OnPlayerDied(player);
            Bloodthirsty.OnPlayerDied(player);
        }
    }
}
