// Stand-in for ModdingUtils' Cards and CustomEffects: giving and taking cards through the game's ApplyCardStats, and clearing effects.
using System.Collections.Generic;
using ModdingUtils.MonoBehaviours;
using UnityEngine;

namespace ModdingUtils.Utils
{
    public class Cards
    {
        public static readonly Cards instance = new Cards();

        public void AddCardToPlayer(Player player, CardInfo card, bool reassign = false, string twoLetterCode = "", float forceDisplay = 0f, float forceDisplayDelay = 0f, bool addToCardBar = true)
        {
            ApplyCardStats.AddCard(player, card);
        }

        public CardInfo RemoveCardFromPlayer(Player player, int idx, bool editCardBar = true)
        {
            List<CardInfo> cards = player.data.currentCards;
            if (idx < 0 || idx >= cards.Count)
            {
                return null;
            }
            CardInfo card = cards[idx];
            ApplyCardStats.RemoveCard(player, idx);
            return card;
        }

        // Last card first, so each is undone from the stats it was given on.
        public CardInfo[] RemoveAllCardsFromPlayer(Player player, bool clearBar = true)
        {
            CardInfo[] cards = player.data.currentCards.ToArray();
            for (int i = cards.Length - 1; i >= 0; i--)
            {
                ApplyCardStats.RemoveCard(player, i);
            }
            return cards;
        }
    }
}

namespace ModdingUtils.Extensions
{
    public static class CustomEffects
    {
        // Each effect's changes are taken back now; the components go at the end of the frame.
        public static void ClearAllReversibleEffects(GameObject gameObject)
        {
            foreach (ReversibleEffect effect in gameObject.GetComponents<ReversibleEffect>())
            {
                effect.ClearModifiers();
                Object.Destroy(effect);
            }
        }
    }
}
