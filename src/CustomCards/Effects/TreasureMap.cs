/*
 * At each battle start, places a pulsing X marker for each player holding Treasure map cards who
 * is controlled on this client, or for any holder offline. The marker goes on a spawn point far
 * from the player inside the visible area. Markers and chests are cleared at point end and game
 * end. When the owner comes within PickupRadius, the marker broadcasts RPCA_TreasureFound. That
 * adds a timed ReversibleEffect stat buff and shows a chest above the player for the buff's
 * duration. A second find adds another buff with its own timer, but it extends the existing chest
 * instead of making a new one.
 */
using System.Collections;
using System.Linq;
using CustomCards.Cards;
using HarmonyLib;
using ModdingUtils.MonoBehaviours;
using Photon.Pun;
using UnboundLib;
using UnboundLib.GameModes;
using UnboundLib.Networking;
using UnityEngine;

namespace CustomCards.Effects;

internal static class TreasureMap
{
	public static void RegisterHooks()
	{
		// Hooks take coroutine functions, which is why ClearMarkers wraps ClearMarkersNow in an
		// iterator.
		GameModeManager.AddHook(GameModeHooks.HookBattleStart, _ => PlaceMarkers());
		GameModeManager.AddHook(GameModeHooks.HookPointEnd, _ => ClearMarkers());
		GameModeManager.AddHook(GameModeHooks.HookGameEnd, _ => ClearMarkers());
	}

	public static void PlaceNow()
	{
		CustomCardsPlugin.Instance.StartCoroutine(PlaceMarkers());
	}

	private static IEnumerator PlaceMarkers()
	{
		ClearMarkersNow();
		SpawnPoint[] spawns = Object.FindObjectsOfType<SpawnPoint>();
		foreach (Player p in PlayerManager.instance.players)
		{
			// Online, only the owning client places a marker, so only that client can detect the
			// pickup and send the RPC.
			if (CardUtils.CountCard(p, "Treasure map") <= 0 || (!PhotonNetwork.OfflineMode && !p.data.view.IsMine) || spawns.Length == 0)
			{
				continue;
			}
			Rect view = VisibleArea(2.5f);
			// Falls back to all spawns when none lie inside the shrunken view.
			SpawnPoint[] inView = spawns.Where(s => view.Contains(s.transform.position)).ToArray();
			if (inView.Length == 0)
			{
				inView = spawns;
			}
			// Keeps the farther half of the spawns, but at least one, then picks one at random;
			// for example, 5 spawns in view keep the 2 farthest.
			SpawnPoint[] far = (from s in inView
				orderby Vector2.Distance(s.transform.position, p.transform.position) descending
				select s).Take(Mathf.Max(1, inView.Length / 2)).ToArray();
			Vector3 pos = far[Random.Range(0, far.Length)].transform.position;
			// Clamping matters when the fallback spawns lie outside the view.
			pos.x = Mathf.Clamp(pos.x, view.xMin, view.xMax);
			pos.y = Mathf.Clamp(pos.y, view.yMin, view.yMax);
			TreasureMarker.Create(p, pos);
		}
		yield break;
	}

	private static Rect VisibleArea(float margin)
	{
		// Estimates the camera rectangle using the map size as half-height and the camera aspect,
		// falling back to 20 and 16:9, then shrinks each side by margin but never below 1.
		// Example: size 20, aspect 16/9 and margin 2.5 give half-sizes of 17.5 and about 33.06.
		Camera cam = MainCam.instance != null ? MainCam.instance.cam : null;
		float halfHeight = MapManager.instance != null && MapManager.instance.currentMap != null ? MapManager.instance.currentMap.Map.size : 20f;
		float halfWidth = halfHeight * (cam != null ? cam.aspect : 16f / 9f);
		Vector2 center = cam != null ? (Vector2)cam.transform.position : Vector2.zero;
		halfHeight = Mathf.Max(1f, halfHeight - margin);
		halfWidth = Mathf.Max(1f, halfWidth - margin);
		return new Rect(center.x - halfWidth, center.y - halfHeight, halfWidth * 2f, halfHeight * 2f);
	}

	private static IEnumerator ClearMarkers()
	{
		ClearMarkersNow();
		yield break;
	}

	private static void ClearMarkersNow()
	{
		foreach (TreasureMarker marker in Object.FindObjectsOfType<TreasureMarker>())
		{
			Object.Destroy(marker.gameObject);
		}
		foreach (TreasureChest chest in Object.FindObjectsOfType<TreasureChest>())
		{
			Object.Destroy(chest.gameObject);
		}
	}

	[UnboundRPC]
	public static void RPCA_TreasureFound(int playerID)
	{
		Player player = PlayerManager.instance.players.FirstOrDefault(x => x.playerID == playerID);
		if (player == null)
		{
			return;
		}
		// Counts at least one stack, so a player without the card still gets the base duration; 3
		// stacks add two BuffDurationPerExtraStack.
		int count = Mathf.Max(1, CardUtils.CountCard(player, "Treasure map"));
		float duration = TreasureMapCard.BuffDuration + TreasureMapCard.BuffDurationPerExtraStack * (count - 1);
		// Each find adds its own component, removed by its own timer.
		ReversibleEffect effect = player.gameObject.AddComponent<ReversibleEffect>();
		effect.gunStatModifier.damage_mult = 1.3f;
		effect.gunStatModifier.attackSpeed_mult = 0.77f;
		effect.gunAmmoStatModifier.reloadTimeMultiplier_mult = 0.77f;
		effect.characterStatModifiersModifier.movementSpeed_mult = 1.25f;
		effect.characterStatModifiersModifier.jump_mult = 1.15f;
		effect.blockModifier.cdMultiplier_mult = 0.77f;
		effect.healthHandlerModifier.regen_add = 10f;
		CustomCardsPlugin.Instance.StartCoroutine(RemoveAfter(effect, duration));
		TreasureChest.Show(player, duration);
	}

	private static IEnumerator RemoveAfter(ReversibleEffect effect, float seconds)
	{
		// Uses scaled time; the null check covers an effect already destroyed along with its
		// object.
		yield return new WaitForSeconds(seconds);
		if (effect != null)
		{
			Object.Destroy(effect);
		}
	}
}
internal class TreasureMarker : MonoBehaviour
{
	private Player owner;

	private LineRenderer lineA;

	private LineRenderer lineB;

	public static void Create(Player owner, Vector3 pos)
	{
		GameObject markerObject = new GameObject("CustomCards_TreasureX");
		markerObject.transform.position = pos;
		TreasureMarker treasureMarker = markerObject.AddComponent<TreasureMarker>();
		treasureMarker.owner = owner;
		Color color = PlayerSkinBank.GetPlayerSkinColors(owner.playerID).color;
		// Uses the owner's skin colour pulled halfway toward gold, fully opaque.
		color = Color.Lerp(color, new Color(1f, 0.8f, 0.1f), 0.5f);
		color.a = 1f;
		treasureMarker.lineA = VisualUtils.NewLine(markerObject.transform, color, 0.25f);
		treasureMarker.lineB = VisualUtils.NewLine(markerObject.transform, color, 0.25f);
	}

	private void Update()
	{
		// A destroyed owner removes the marker.
		if (owner == null)
		{
			Destroy(gameObject);
			return;
		}
		float size = 0.6f + 0.1f * Mathf.Sin(Time.time * 6f);
		Vector3 position = transform.position;
		lineA.SetPositions(new Vector3[]
		{
			position + new Vector3(-size, -size),
			position + new Vector3(size, size)
		});
		lineB.SetPositions(new Vector3[]
		{
			position + new Vector3(-size, size),
			position + new Vector3(size, -size)
		});
		// Pickup fires once, because the RPC is sent and the marker is destroyed in the same
		// frame.
		if (CardUtils.Alive(owner) && Vector2.Distance(owner.transform.position, position) <= TreasureMapCard.PickupRadius)
		{
			NetworkingManager.RPC(typeof(TreasureMap), "RPCA_TreasureFound", new object[] { owner.playerID });
			Destroy(gameObject);
		}
	}
}
internal class TreasureChest : MonoBehaviour
{
	private Player owner;

	private float until;

	private Transform lid;

	private float sparkleAt;

	public static void Show(Player owner, float duration)
	{
		// A chest already shown for this owner keeps the later of its current end time and the new
		// one.
		TreasureChest existing = Object.FindObjectsOfType<TreasureChest>().FirstOrDefault(c => c.owner == owner);
		if (existing != null)
		{
			existing.until = Mathf.Max(existing.until, Time.time + duration);
			return;
		}
		GameObject chestObject = new GameObject("CustomCards_TreasureChest");
		TreasureChest chest = chestObject.AddComponent<TreasureChest>();
		chest.owner = owner;
		chest.until = Time.time + duration;
		Color wood = new Color(0.55f, 0.32f, 0.12f);
		Color darkWood = new Color(0.38f, 0.2f, 0.07f);
		Color gold = new Color(1f, 0.82f, 0.2f);
		Transform transform = chestObject.transform;
		VisualUtils.NewSquare(transform, new Vector2(0f, -0.15f), new Vector2(1.1f, 0.6f), wood, 60);
		VisualUtils.NewSquare(transform, new Vector2(0f, -0.15f), new Vector2(1.1f, 0.08f), darkWood, 61);
		VisualUtils.NewSquare(transform, new Vector2(-0.42f, -0.15f), new Vector2(0.1f, 0.6f), gold, 62);
		VisualUtils.NewSquare(transform, new Vector2(0.42f, -0.15f), new Vector2(0.1f, 0.6f), gold, 62);
		GameObject lidObject = new GameObject("Lid");
		lidObject.transform.SetParent(transform, false);
		lidObject.transform.localPosition = new Vector2(0f, 0.25f);
		chest.lid = lidObject.transform;
		VisualUtils.NewSquare(chest.lid, Vector2.zero, new Vector2(1.2f, 0.3f), darkWood, 61);
		VisualUtils.NewSquare(chest.lid, Vector2.zero, new Vector2(1.2f, 0.07f), gold, 62);
		VisualUtils.NewSquare(transform, new Vector2(0f, 0.05f), new Vector2(0.2f, 0.22f), gold, 63);
	}

	private void Update()
	{
		if (owner == null || Time.time >= until || owner.data.dead)
		{
			Destroy(gameObject);
			return;
		}
		float bob = Mathf.Sin(Time.time * 4f) * 0.08f;
		// Floats above the owner's head, raised further for players scaled above 1, with a small
		// bob.
		transform.position = owner.transform.position + Vector3.up * (1.9f * Mathf.Max(1f, owner.transform.localScale.y) + bob);
		lid.localRotation = Quaternion.Euler(0f, 0f, 8f + Mathf.Sin(Time.time * 6f) * 6f);
		// In the final second it blinks, visible for 60% of each 1/6 s cycle, and it is hidden
		// whenever WoundedBehaviour.Hidden reports the owner.
		bool visible = (until - Time.time > 1f || Mathf.Repeat(Time.time * 6f, 1f) < 0.6f) && !WoundedBehaviour.Hidden(owner);
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
		{
			sprite.enabled = visible;
		}
		if (visible && Time.time >= sparkleAt)
		{
			// Sparkles are limited to one every 0.15 s while the chest is visible.
			sparkleAt = Time.time + 0.15f;
			VisualUtils.Puff(transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 0.4f), new Vector2(0f, 0.8f), new Color(1f, 0.9f, 0.3f, 0.9f), 0.25f, 0.5f);
		}
	}
}
