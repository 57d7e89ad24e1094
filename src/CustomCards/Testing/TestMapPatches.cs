using System.Linq;
using BepInEx;
using HarmonyLib;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Sonigon;

namespace CustomCards.Testing
{
    // Builds the test map from the loaded scene while a test map is active.
    [HarmonyPatch(typeof(MapManager), "OnLevelFinishedLoading")]
    internal static class TestMapBuildPatch
    {
        private static void Prefix(Scene scene)
        {
            if (!TestMap.Active)
            {
                return;
            }

            // Runs before MapManager handles the level, so the map is rebuilt first.
            TestMap.BuildFrom(scene);
        }
    }

    // Passes each newly added player on to the test map.
    [HarmonyPatch(typeof(GM_Test), "PlayerWasAdded")]
    internal static class TestMapPlayerAddedPatch
    {
        private static void Postfix(Player player)
        {
            // Runs after GM_Test's own handling of the new player.
            TestMap.OnPlayerAdded(player);
        }
    }

    // Immortal players get their health restored and the death is skipped.
    [HarmonyPatch(typeof(HealthHandler), "RPCA_Die")]
    internal static class TestMapNoDeathPatch
    {
        /// <summary>
        /// Priority 800 is Harmony's First, so this prefix runs ahead of lower-priority prefixes.
        /// </summary>
        [HarmonyPriority(800)]
        private static bool Prefix(HealthHandler __instance)
        {
            Player player = __instance.GetComponent<Player>();
            if (!TestMap.IsImmortal(player))
            {
                return true;
            }

            // Health is refilled and false skips the original death.
            player.data.health = player.data.maxHealth;
            return false;
        }
    }

    // While a test map is active, the game's join handling is replaced by the test map's own.
    [HarmonyPatch(typeof(PlayerAssigner), "LateUpdate")]
    internal static class TestMapJoinPatch
    {
        private static bool Prefix()
        {
            if (!TestMap.Active)
            {
                return true;
            }

            // Replaces the whole LateUpdate while the map is active; the game's own joining
            // doesn't run.
            TestMap.HandleJoining();
            return false;
        }
    }
}
