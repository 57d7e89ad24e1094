/*
 * When a player dies to a player on another team who holds Bloodthirsty cards, the killer's player
 * ID is stored with a deadline and a particle aura is attached to them. IsForced reports whether
 * that deadline is still ahead; Reset empties the table.
 */
using System.Collections.Generic;
using CustomCards.Cards;
using UnityEngine;

namespace CustomCards.Effects;

internal static class Bloodthirsty
{
	/// <summary>
	/// The value is a Time.time deadline keyed by playerID; each qualifying kill overwrites it
	/// rather than adding to it.
	/// </summary>
	private static readonly Dictionary<int, float> forcedUntil = new Dictionary<int, float>();

	public static void OnPlayerDied(Player victim)
	{
		Player killer = victim.data.lastSourceOfDamage;
		if (killer != null && killer != victim && killer.teamID != victim.teamID)
		{
			int count = CardUtils.CountCard(killer, "Bloodthirsty");
			if (count > 0)
			{
				// Example: with 2 stacks, the deadline becomes now plus twice DurationPerStack.
				forcedUntil[killer.playerID] = Time.time + BloodthirstyCard.DurationPerStack * count;
				CardUtils.Ensure<BloodthirstyAura>(killer);
				CustomCardsPlugin.Log.LogInfo($"Bloodthirsty: player {killer.playerID + 1} is angered.");
			}
		}
	}

	public static bool IsForced(Player p)
	{
		return p != null && forcedUntil.TryGetValue(p.playerID, out float until) && Time.time < until;
	}

	public static void Reset()
	{
		forcedUntil.Clear();
	}
}
internal class BloodthirstyAura : MonoBehaviour
{
	private Player player;

	private float next;

	private void Awake()
	{
		player = GetComponent<Player>();
	}

	private void Update()
	{
		if (Bloodthirsty.IsForced(player) && CardUtils.Alive(player) && !WoundedBehaviour.Hidden(player) && !(Time.time < next))
		{
			// Emits at most one red puff every 0.03 s, and only while the deadline holds, the
			// player is alive and they are not hidden.
			next = Time.time + 0.03f;
			Vector3 pos = player.transform.position + (Vector3)(Random.insideUnitCircle * 0.8f);
			Vector2 velocity = new Vector2(Random.Range(-0.6f, 0.6f), Random.Range(1.2f, 2.6f));
			Color color = Color.Lerp(new Color(0.7f, 0f, 0f, 0.9f), new Color(1f, 0.15f, 0.1f, 0.9f), Random.value);
			VisualUtils.Puff(pos, velocity, color, Random.Range(0.35f, 0.7f), Random.Range(0.4f, 0.7f));
		}
	}
}
