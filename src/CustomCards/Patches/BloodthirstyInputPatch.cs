/*
 * A Harmony postfix on GeneralInput.Update rewrites the movement input of players whom
 * Bloodthirsty marks as forced, so they walk toward the closest enemy. It runs after the normal
 * input has been read and writes only the horizontal part of direction and latestPressedDirection.
 */
using UnityEngine;
using HarmonyLib;
using CustomCards.Effects;

namespace CustomCards.Patches
{
    // Forced players have their horizontal movement input steered toward
    // the nearest enemy. Runs after the vanilla controller has filled the
    // player's GeneralInput.
    [HarmonyPatch(typeof(GeneralInput), "Update")]
    static class BloodthirstyInputPatch
    {
        static void Postfix(GeneralInput __instance, CharacterData ___data)
        {
            // The method returns early when input is controlled elsewhere, globally locked or the
            // player isn't playing, so only locally read input during live play is rewritten.
            if (__instance.controlledElseWhere || ___data == null || GameManager.lockInput || !___data.isPlaying)
            {
                return;
            }
            var player = ___data.player;
            if (!Bloodthirsty.IsForced(player))
            {
                return;
            }

            var target = CardUtils.ClosestEnemy(player);
            if (target == null)
            {
                return;
            }
            var dx = target.transform.position.x - player.transform.position.x;
            // Within half a unit horizontally the player's own input is kept; otherwise a tiny dx
            // changing sign would flip the direction back and forth around the target.
            if (Mathf.Abs(dx) < 0.5f)
            {
                return;
            }

            // Only x is replaced, by ±1: for example dx = −3.2 gives x = −1. Vertical input is
            // kept and z is zeroed, and latestPressedDirection is given the same value.
            __instance.direction = new Vector3(Mathf.Sign(dx), __instance.direction.y, 0f);
            __instance.latestPressedDirection = __instance.direction;
        }
    }
}
