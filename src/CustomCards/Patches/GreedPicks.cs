using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using UnboundLib;
using UnboundLib.Networking;
using UnboundLib.GameModes;
using CustomCards.Cards;

namespace CustomCards.Patches
{
    // Greed: each pick phase, a player's normal pick may be skipped (chance from
    // GreedCard.SkipChance). Bonus picks a player is owed are played right after their
    // normal pick. The skip roll is decided on the host and synced via RPCA_SetSkippedPlayers.
    static class GreedPicks
    {
        /// <summary>
        /// Keyed by playerID. Both collections are cleared at game start and pick end, so owed
        /// bonus picks never carry past a pick phase.
        /// </summary>
        static readonly Dictionary<int, int> bonusPicks = new Dictionary<int, int>();
        static readonly HashSet<int> skippedPlayerIDs = new HashSet<int>();
        static bool decisionReceived;

        // Set only while a bonus round's DoPick is being started
        internal static bool StartingBonusPick;

        const float DecisionTimeout = 3f;

        public static void RegisterHooks()
        {
            GameModeManager.AddHook(GameModeHooks.HookGameStart, (_) => ResetAll());
            GameModeManager.AddHook(GameModeHooks.HookPickStart, OnPickStart);
            GameModeManager.AddHook(GameModeHooks.HookPickEnd, (_) => ResetAll());
        }

        // Grants a player extra picks, played after their normal pick
        public static void AddBonusPicks(int playerID, int count)
        {
            // A missing entry leaves owed at 0.
            bonusPicks.TryGetValue(playerID, out var owed);
            bonusPicks[playerID] = owed + count;
        }

        static IEnumerator ResetAll()
        {
            bonusPicks.Clear();
            skippedPlayerIDs.Clear();
            decisionReceived = false;
            yield break;
        }

        static IEnumerator OnPickStart(IGameModeHandler gm)
        {
            // Only the host (or an offline game) rolls; every other client takes its result from
            // the RPC.
            if (PhotonNetwork.OfflineMode || PhotonNetwork.IsMasterClient)
            {
                // Each player is rolled separately against their own Greed count.
                var skippedIDs = PlayerManager.instance.players
                    .Where(p => Random.value < GreedCard.SkipChance(CardUtils.CountCard(p, "Greed")))
                    .Select(p => p.playerID)
                    .ToArray();
                NetworkingManager.RPC(typeof(GreedPicks), nameof(RPCA_SetSkippedPlayers), skippedIDs);
            }

            var waited = 0f;
            // Every client, host included, waits up to 3 real seconds for RPCA_SetSkippedPlayers;
            // unscaled time keeps slowed game time from stretching the wait.
            while (!decisionReceived && waited < DecisionTimeout)
            {
                waited += Time.unscaledDeltaTime;
                yield return null;
            }
            // On timeout skippedPlayerIDs is still empty from the last reset, so nobody is
            // skipped.
            if (!decisionReceived)
            {
                CustomCardsPlugin.Log.LogWarning("Greed: no skip decision from host; nobody skipped this pick phase.");
            }
        }

        [UnboundRPC]
        public static void RPCA_SetSkippedPlayers(int[] playerIDs)
        {
            // Each decision replaces the whole set.
            skippedPlayerIDs.Clear();
            foreach (var id in playerIDs)
            {
                skippedPlayerIDs.Add(id);
            }
            decisionReceived = true;
        }

        public static bool IsSkipped(int playerID)
        {
            return skippedPlayerIDs.Contains(playerID);
        }

        // What a skipped player's pick turn does instead: flash a notice, then hide the
        // chooser/cards and move on. Used only by the prefix below.
        public static IEnumerator SkippedPick()
        {
            UIHandler.instance.ShowJoinGameText("GREED - PICK SKIPPED", new Color(0.6f, 0.2f, 0.8f));
            yield return new WaitForSecondsRealtime(1.5f);
            UIHandler.instance.HideJoinGameText();
            UIHandler.instance.StopShowPicker();
            CardChoiceVisuals.instance.Hide();
        }

        // Wraps a pick routine in any number of subsequent bonus picks this player owes.
        public static IEnumerator PickThenBonusPicks(IEnumerator normalPick, int playerID)
        {
            yield return normalPick;
            while (true)
            {
                // Let the previous pick settle before the next bonus round
                yield return new WaitForSecondsRealtime(0.25f);
                // The check comes after the wait, so bonus picks granted during the previous pick
                // are still played. Every wrapped pick ends at least 0.25 s later.
                if (!bonusPicks.TryGetValue(playerID, out var owed) || owed <= 0)
                {
                    break;
                }
                // Decremented before the round starts, so each owed pick is spent exactly once.
                bonusPicks[playerID] = owed - 1;
                // Show takes the position in the players list, not the playerID; a player no
                // longer listed ends the chain.
                var index = PlayerManager.instance.players.FindIndex(p => p.playerID == playerID);
                if (index < 0)
                {
                    break;
                }
                CardChoiceVisuals.instance.Show(index, true);
                // The DoPick prefix and postfix run inside this call, so the flag makes them leave
                // the bonus round unskipped and unwrapped. The finally clears it even if DoPick
                // throws.
                StartingBonusPick = true;
                IEnumerator pick;
                try
                {
                    pick = CardChoice.instance.DoPick(1, playerID, PickerType.Player);
                }
                finally
                {
                    StartingBonusPick = false;
                }
                yield return pick;
            }
        }
    }

    // Skipped players get the skip notice instead of their real pick turn; a player's
    // pick is otherwise followed by any bonus picks they are owed.
    [HarmonyPatch(typeof(CardChoice), "DoPick")]
    static class GreedDoPickPatch
    {
        // Bonus rounds are never skipped
        static bool Prefix(int picketIDToSet, PickerType pType, ref IEnumerator __result)
        {
            // Non-player pickers and players not skipped run the vanilla DoPick.
            if (GreedPicks.StartingBonusPick || pType != PickerType.Player || !GreedPicks.IsSkipped(picketIDToSet))
            {
                return true;
            }
            // Harmony still runs the postfix after a skipping prefix, so a skipped player is still
            // followed by any bonus picks they are owed.
            __result = GreedPicks.SkippedPick();
            return false;
        }

        /// <summary>
        /// picketIDToSet matches DoPick's own parameter name; Harmony binds arguments by name.
        /// </summary>
        static void Postfix(int picketIDToSet, PickerType pType, ref IEnumerator __result)
        {
            if (GreedPicks.StartingBonusPick || pType != PickerType.Player)
            {
                return;
            }
            __result = GreedPicks.PickThenBonusPicks(__result, picketIDToSet);
        }
    }

    // Neo: bullets live twice as long per copy (lifetime divided by 0.5^n)
    [HarmonyPatch(typeof(Gun), "ApplyProjectileStats")]
    static class NeoLifetimePatch
    {
        static void Postfix(Gun __instance, GameObject obj)
        {
            var neo = CardUtils.CountCard(__instance.player, "Neo");
            if (neo <= 0)
            {
                return;
            }
            var remove = obj.GetComponent<RemoveAfterSeconds>();
            if (remove != null)
            {
                // Dividing by 0.5^n multiplies by 2^n: two copies turn 3 s into 12 s.
                remove.seconds /= Mathf.Pow(0.5f, neo);
            }
        }
    }
}
