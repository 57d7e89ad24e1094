/*
 * Static helpers the card effects share for reading a player's cards, liveness, opponents,
 * velocity and components. CountCard gives the copy count that CardBehaviour.Stacks relies on.
 * Alive feeds Enemies, which ClosestEnemy ranks. Velocity reads the movement field through a
 * reference built once.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CustomCards
{
    internal static class CardUtils
    {
        /// <summary>
        /// Built once when the class is first used, then reused by Velocity to read
        /// PlayerVelocity's field named velocity.
        /// </summary>
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> PlayerVelocityField =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");

        public static int CountCard(Player player, string cardName)
        {
            if (player == null || player.data == null || player.data.currentCards == null)
                return 0;
            // Each copy counts on its own, so a player holding the card twice gets 2; null entries
            // are skipped.
            return player.data.currentCards.Count(c => c != null && c.cardName == cardName);
        }

        public static bool Alive(Player p) => p != null && p.data != null && !p.data.dead && p.data.isPlaying;

        /// <summary>
        /// A teammate never counts, even when alive.
        /// </summary>
        public static IEnumerable<Player> Enemies(Player player) =>
            PlayerManager.instance.players.Where(p => p != player && p.teamID != player.teamID && Alive(p));

        /// <summary>
        /// Returns null when no enemy is alive.
        /// </summary>
        public static Player ClosestEnemy(Player player) =>
            Enemies(player).OrderBy(p => Vector2.Distance(p.transform.position, player.transform.position)).FirstOrDefault();

        public static Vector2 Velocity(Player player) =>
            player != null && player.data.playerVel != null
                ? PlayerVelocityField(player.data.playerVel)
                : Vector2.zero;

        /// <summary>Get a component on the player, creating it once if missing.</summary>
        public static T Ensure<T>(Player player) where T : UnityEngine.Component
        {
            var c = player.GetComponent<T>();
            return c != null ? c : player.gameObject.AddComponent<T>();
        }
    }
}
