// Stand-in for UnboundLib's CardManager: every card by name with its category, and the all-cards-loaded callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;

namespace UnboundLib.Utils
{
    public class Card
    {
        public string category;
        public CardInfo cardInfo;

        public Card(string category, CardInfo cardInfo)
        {
            this.category = category;
            this.cardInfo = cardInfo;
        }
    }

    public static class CardManager
    {
        public static readonly Dictionary<string, Card> cards = new Dictionary<string, Card>();
        private static readonly List<Action<CardInfo[]>> allCardsCallbacks = new List<Action<CardInfo[]>>();

        // Keyed by the card object's name, which is also how the network finds it to spawn copies.
        public static void Register(CardInfo card, string category)
        {
            cards[card.gameObject.name] = new Card(category, card);
            PhotonNetwork.PrefabPool.ResourceCache[card.gameObject.name] = card.gameObject;
        }

        public static void AddAllCardsCallback(Action<CardInfo[]> callback)
        {
            allCardsCallbacks.Add(callback);
        }

        // Once every card is built: each callback gets all of them (the game's own too).
        public static void FinishLoading()
        {
            CardInfo[] all = cards.Values.Select(c => c.cardInfo).Where(c => c != null).ToArray();
            foreach (Action<CardInfo[]> callback in allCardsCallbacks.ToList())
            {
                callback(all);
            }
        }
    }
}
