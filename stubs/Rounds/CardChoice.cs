// Stand-in for ROUNDS' CardChoice: a pick spawns the offered cards and the player takes one (the host's choice, else a random one).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnboundLib;
using UnboundLib.Utils;
using UnityEngine;

public class CardChoice : MonoBehaviour
{
    public static CardChoice instance;

    // The card each player takes at its next pick, set by the host (GameHost.PickFor).
    public static readonly Dictionary<int, CardInfo> chosen = new Dictionary<int, CardInfo>();

    public int cardsToOffer = 5;
    public float pickTime = 1f;
    public List<GameObject> spawnedCards = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    // Every registered card, the game's own and the mods'.
    public static List<CardInfo> AllCards()
    {
        return CardManager.cards.Values.Select(c => c.cardInfo).Where(c => c != null).Distinct().ToList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator DoPick(int picks, int picketIDToSet, PickerType pType)
    {
        for (int i = 0; i < picks; i++)
        {
            yield return PickOnce(picketIDToSet);
        }
    }

    private IEnumerator PickOnce(int pickerID)
    {
        Player player = PlayerManager.instance.GetPlayerWithID(pickerID);
        if (player == null)
        {
            yield break;
        }
        CardChoiceVisuals.instance.Show(PlayerManager.instance.players.IndexOf(player), true);

        CardInfo wanted;
        chosen.TryGetValue(player.playerID, out wanted);
        chosen.Remove(player.playerID);
        List<CardInfo> offer = Offer(player, wanted);
        for (int i = 0; i < offer.Count; i++)
        {
            spawnedCards.Add(Spawn(offer[i], new Vector3((i - (offer.Count - 1) / 2f) * 6f, 0f, 0f)));
        }
        yield return new WaitForSecondsRealtime(pickTime);

        GameObject pick = wanted != null
            ? spawnedCards.FirstOrDefault(c => c != null && c.GetComponent<CardInfo>().sourceCard == wanted)
            : null;
        if (pick == null && spawnedCards.Count > 0)
        {
            pick = spawnedCards[Random.Range(0, spawnedCards.Count)];
        }
        if (pick != null && player != null)
        {
            pick.GetComponent<ApplyCardStats>().Pick(player.playerID, true, PickerType.Player);
        }
        foreach (GameObject c in spawnedCards)
        {
            Destroy(c);
        }
        spawnedCards.Clear();
        UIHandler.instance.StopShowPicker();
        CardChoiceVisuals.instance.Hide();
        yield return null;
    }

    // Up to cardsToOffer different cards (the wanted one among them), leaving out single-copy cards the player has.
    private List<CardInfo> Offer(Player player, CardInfo wanted)
    {
        List<CardInfo> pool = AllCards().Where(c => c != wanted
            && (c.allowMultiple || !player.data.currentCards.Any(h => h != null && h.cardName == c.cardName))).ToList();
        List<CardInfo> offer = new List<CardInfo>();
        while (offer.Count < (wanted != null ? cardsToOffer - 1 : cardsToOffer) && pool.Count > 0)
        {
            int i = Random.Range(0, pool.Count);
            offer.Add(pool[i]);
            pool.RemoveAt(i);
        }
        if (wanted != null)
        {
            offer.Insert(Random.Range(0, offer.Count + 1), wanted);
        }
        return offer;
    }

    // A copy of the card with its own view id and its face (stat grid) built before its first Start.
    private GameObject Spawn(CardInfo card, Vector3 position)
    {
        GameObject copy = Instantiate(card.gameObject, position, Quaternion.identity);
        copy.SetActive(false);
        copy.GetComponent<CardInfo>().sourceCard = card;
        PhotonView view = copy.GetComponent<PhotonView>();
        if (view == null)
        {
            view = copy.AddComponent<PhotonView>();
        }
        PhotonNetwork.AllocateViewID(view);
        foreach (Behaviour b in new Behaviour[] { copy.GetComponent<Gun>(), copy.GetComponent<Block>(), copy.GetComponent<CharacterStatModifiers>() })
        {
            if (b != null)
            {
                b.enabled = false;
            }
        }
        GameObject face = new GameObject("CardBase");
        face.transform.SetParent(copy.transform, false);
        face.AddComponent<CardInfoDisplayer>().DrawCard(card.cardStats, card.cardName);
        copy.SetActive(true);
        return copy;
    }
}
