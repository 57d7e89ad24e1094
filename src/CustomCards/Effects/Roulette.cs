/*
 * Rolls four distinct stats out of nine, each with a random up or down direction. It applies them
 * as changes to a player's gun, ammo, health, movement, block and jump values, then briefly shows
 * the result as on-screen text. SpinAndSend rolls locally and broadcasts the roll by RPC, so each
 * client applies the same values. RouletteRoll instead derives a roll from a PhotonView ID and
 * writes it into placeholder rows of a card display. Applied rolls are kept in a RouletteHistory
 * component unless the player is a DoublingCherry clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ModdingUtils.MonoBehaviours;
using Photon.Pun;
using TMPro;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace CustomCards.Effects;

internal static class Roulette
{
	/// <summary>
	/// stats and ups are parallel arrays of length StatCount, and stats holds indices into
	/// StatNames.
	/// </summary>
	public struct Roll
	{
		public int[] stats;

		public bool[] ups;
	}

	public const int StatCount = 4;

	private static readonly string[] StatNames = new string[] { "Damage", "Attack speed", "Reload speed", "Ammo", "HP", "Movement speed", "Bullet speed", "Block cooldown", "Jump height" };

	public static Roll RollFrom(System.Random rng)
	{
		// Drawing from a shrinking pool keeps the four stats distinct; if StatCount were larger
		// than the nine names, indexing the emptied pool would throw.
		List<int> remaining = Enumerable.Range(0, StatNames.Length).ToList();
		Roll result = new Roll
		{
			stats = new int[StatCount],
			ups = new bool[StatCount]
		};
		for (int i = 0; i < StatCount; i++)
		{
			int index = rng.Next(remaining.Count);
			result.stats[i] = remaining[index];
			remaining.RemoveAt(index);
			result.ups[i] = rng.NextDouble() < 0.5;
		}
		return result;
	}

	public static string StatName(int stat)
	{
		return StatNames[stat];
	}

	/// <summary>
	/// The labels match the factors in Apply. Up is 1.3 (+30%) and down is 1/1.3 (about -23%);
	/// stats 5 and 8 use 1.2 (+20%, about -17%). Ammo is additive. Stat 7 is inverted because an up
	/// roll shrinks the cooldown.
	/// </summary>
	public static string AmountText(int stat, bool up)
	{
		switch (stat)
		{
		case 3:
			if (!up)
			{
				return "-1";
			}
			return "+2";
		case 5:
		case 8:
			if (!up)
			{
				return "-17%";
			}
			return "+20%";
		case 7:
			if (!up)
			{
				return "+30%";
			}
			return "-23%";
		default:
			if (!up)
			{
				return "-23%";
			}
			return "+30%";
		}
	}

	public static void SpinAndSend(Player player)
	{
		Roll roll = RollFrom(new System.Random());
		NetworkingManager.RPC(typeof(Roulette), "RPCA_ApplyRoulette", new object[] { player.playerID, roll.stats, roll.ups });
	}

	[UnboundRPC]
	public static void RPCA_ApplyRoulette(int playerID, int[] stats, bool[] ups)
	{
		Player player = PlayerManager.instance.players.FirstOrDefault(x => x.playerID == playerID);
		if (player != null)
		{
			Apply(player, new Roll
			{
				stats = stats,
				ups = ups
			}, showText: true);
		}
	}

	public static void Apply(Player p, Roll roll, bool showText)
	{
		if (!DoublingCherry.IsClone(p))
		{
			CardUtils.Ensure<RouletteHistory>(p).rolls.Add(roll);
		}
		Gun gun = p.data.weaponHandler.gun;
		GunAmmo gunAmmo = gun.GetComponentInChildren<GunAmmo>();
		List<string> changes = new List<string>();
		for (int i = 0; i < roll.stats.Length; i++)
		{
			bool up = roll.ups[i];
			// inverseMultiplier serves the stats where the code treats a smaller value as the gain
			// (attack speed, reload time, block cooldown), so an up roll divides them by 1.3.
			float multiplier = (up ? 1.3f : (1f / 1.3f));
			float inverseMultiplier = (up ? (1f / 1.3f) : 1.3f);
			switch (roll.stats[i])
			{
			case 0:
				gun.damage *= multiplier;
				break;
			case 1:
				gun.attackSpeed *= inverseMultiplier;
				break;
			case 2:
				gunAmmo.reloadTimeMultiplier *= inverseMultiplier;
				break;
			case 3:
				// Ammo changes additively and is clamped to at least 1; for example, maxAmmo 1
				// with a down roll stays 1.
				gunAmmo.maxAmmo = Mathf.Max(1, gunAmmo.maxAmmo + (up ? 2 : -1));
				break;
			case 4:
				p.data.maxHealth *= multiplier;
				// Health is capped to the new maximum so a down roll cannot leave current health
				// above maxHealth.
				p.data.health = Mathf.Min(p.data.health, p.data.maxHealth);
				break;
			case 5:
				p.data.stats.movementSpeed *= (up ? 1.2f : (1f / 1.2f));
				break;
			case 6:
				gun.projectileSpeed *= multiplier;
				break;
			case 7:
				p.data.block.cdMultiplier *= inverseMultiplier;
				break;
			case 8:
				p.data.stats.jump *= (up ? 1.2f : (1f / 1.2f));
				break;
			}
			changes.Add(StatName(roll.stats[i]) + " " + AmountText(roll.stats[i], up));
		}
		if (showText)
		{
			// The coroutine runs on the plugin instance because this static class has no
			// MonoBehaviour of its own.
			CustomCardsPlugin.Instance.StartCoroutine(ShowResult(string.Join("   ", changes)));
		}
	}

	private static IEnumerator ShowResult(string text)
	{
		// These are unscaled waits: the text appears after 0.5 s and is hidden 2.5 s later
		// regardless of Time.timeScale.
		yield return new WaitForSecondsRealtime(0.5f);
		UIHandler.instance.ShowJoinGameText("ROULETTE: " + text, new Color(0.3f, 0.6f, 1f));
		yield return new WaitForSecondsRealtime(2.5f);
		UIHandler.instance.HideJoinGameText();
	}
}
public class RouletteHistory : MonoBehaviour
{
	/// <summary>
	/// Holds one entry per applied roll, in application order.
	/// </summary>
	internal readonly List<Roulette.Roll> rolls = new List<Roulette.Roll>();
}
public class RouletteRoll : MonoBehaviour
{
	public const string Placeholder = "???";

	private bool rolled;

	private Roulette.Roll roll;

	/// <summary>
	/// Rolls lazily, once a PhotonView with a positive ViewID exists, and caches the result; it
	/// returns false until then. Seeding from the ViewID gives the same roll wherever that view ID
	/// is the same.
	/// </summary>
	internal bool TryGetRoll(out Roulette.Roll result)
	{
		if (!rolled)
		{
			PhotonView view = GetComponent<PhotonView>();
			if (view != null && view.ViewID > 0)
			{
				roll = Roulette.RollFrom(new System.Random(view.ViewID * 486187739 + 12345));
				rolled = true;
			}
		}
		result = roll;
		return rolled;
	}

	private void Start()
	{
		if (!TryGetRoll(out var result))
		{
			return;
		}
		CardInfoDisplayer displayer = GetComponentInChildren<CardInfoDisplayer>(includeInactive: true);
		if (displayer == null || displayer.grid == null)
		{
			return;
		}
		int index = 0;
		// Fills only rows whose first text is the placeholder, using the next roll entry each
		// time; rows with fewer than two children are skipped, and the walk stops after all four
		// entries are used.
		foreach (Transform item in displayer.grid.transform)
		{
			if (index >= result.stats.Length)
			{
				break;
			}
			if (item.childCount < 2)
			{
				continue;
			}
			TextMeshProUGUI nameText = item.GetChild(0).GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI amountText = item.GetChild(1).GetComponent<TextMeshProUGUI>();
			if (nameText != null && amountText != null && nameText.text == Placeholder)
			{
				nameText.text = Roulette.StatName(result.stats[index]);
				amountText.text = Roulette.AmountText(result.stats[index], result.ups[index]);
				amountText.color = result.ups[index] ? displayer.positiveColor : displayer.negativeColor;
				index++;
			}
		}
	}
}
