// Stand-in-only host facade for the ROUNDS stand-in: boot the game, hand on the cards, start a local match, choose picks, go back to the menu.
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using TMPro;
using UnboundLib.GameModes;
using UnboundLib.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameHost
{
    private static bool registered;

    // A fresh engine and, the first time, the game's scenes, prefabs and cards; then the main menu.
    public static void Boot(int seed = 0)
    {
        Engine.Reset(seed);
        PhotonNetwork.ResetViewIDs();
        if (!registered)
        {
            registered = true;
            GameWorld.Register();
        }
        ToMenu();
    }

    // Once the plugins' Start has run: every card is built.
    public static void CardsLoaded()
    {
        CardManager.FinishLoading();
    }

    // A local match with the players who have joined (the match loads its levels).
    public static void Versus()
    {
        MainMenuHandler.instance.Close();
        PlayerAssigner.instance.playersCanJoin = false;
        GameModeManager.SetGameMode(GameModeManager.VersusID);
        GameModeManager.CurrentHandler.StartGame();
    }

    // The card that player takes at its next pick; false if no card has that name.
    public static bool PickFor(int playerID, string cardName)
    {
        CardInfo card = CardChoice.AllCards().FirstOrDefault(c => c.cardName.ToLower() == cardName.Trim().ToLower());
        if (card == null)
        {
            return false;
        }
        CardChoice.chosen[playerID] = card;
        return true;
    }

    // The "Main" scene again: menu, no players, no match, no picks chosen.
    public static void ToMenu()
    {
        CardChoice.chosen.Clear();
        DevConsole.isTyping = false;
        if (GameModeManager.CurrentHandler != null)
        {
            GameModeManager.SetGameMode(null);
        }
        SceneManager.LoadScene("Main");
    }

    public static string JoinGameText()
    {
        return UIHandler.instance != null ? UIHandler.instance.joinGameText : null;
    }

    // The cards offered in the pick going on now, each as its face shows it: "Name (stat amount, ...)".
    public static List<string> OfferedCards()
    {
        List<string> shown = new List<string>();
        if (CardChoice.instance == null)
        {
            return shown;
        }
        foreach (GameObject card in CardChoice.instance.spawnedCards.Where(c => c != null))
        {
            CardInfoDisplayer face = card.GetComponentInChildren<CardInfoDisplayer>(true);
            List<string> rows = new List<string>();
            foreach (Transform row in face.grid.transform)
            {
                rows.Add(string.Join(" ", row.GetComponentsInChildren<TextMeshProUGUI>(true).Select(t => t.text)));
            }
            shown.Add(face.nameText.text + (rows.Count > 0 ? " (" + string.Join(", ", rows) + ")" : ""));
        }
        return shown;
    }
}
