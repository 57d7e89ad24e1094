/*
 * Fires when a bullet from a player holding Tesla cards hits, first deciding by chance whether an
 * arc fires. It gathers living enemy players and damageable or physics objects within
 * TeslaCard.Range of the hit point, excluding the object hit and the shooter, and strikes the
 * nearest of them up to MaxTargets. Each strike draws a short-lived jittering Lightning line and
 * deals a share of the bullet's damage when the bullet's hasControl flag is set. It also pushes
 * physics objects. The chance roll is seeded from the bullet's view ID plus a per-bullet hit
 * counter rather than a shared generator.
 */
using System.Collections.Generic;
using System.Linq;
using CustomCards.Cards;
using CustomCards.Testing;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace CustomCards.Effects;

internal static class Tesla
{
	/// <summary>
	/// Reads ProjectileHit's non-public hasControl field through a Harmony field reference; damage
	/// is applied only where it is true.
	/// </summary>
	private static readonly AccessTools.FieldRef<ProjectileHit, bool> HasControl = AccessTools.FieldRefAccess<ProjectileHit, bool>("hasControl");

	public static void OnBulletHit(ProjectileHit bullet, Vector2 point, int viewID, int colliderID)
	{
		Player ownPlayer = bullet.ownPlayer;
		int count = CardUtils.CountCard(ownPlayer, "Tesla");
		if (count <= 0)
		{
			return;
		}
		TeslaHitCounter teslaHitCounter = bullet.GetComponent<TeslaHitCounter>();
		if (teslaHitCounter == null)
		{
			teslaHitCounter = bullet.gameObject.AddComponent<TeslaHitCounter>();
		}
		// Example: view 3 on its second hit (hits was 1) gives seed 3*7919+1 = 23758. The
		// post-increment gives each later hit on the same bullet a new seed.
		int seed = (bullet.view ? bullet.view.ViewID : 0) * 7919 + teslaHitCounter.hits++;
		// The chance is capped at 1, so with enough stacks every hit arcs.
		if (new System.Random(seed).NextDouble() >= Mathf.Min(1f, TeslaCard.ChancePerStack * count))
		{
			return;
		}
		// The root of the directly hit view is excluded so the arc does not strike it again; with
		// -1 or an unknown view ID, nothing extra is excluded.
		Transform hitRoot = viewID != -1 && PhotonNetwork.GetPhotonView(viewID) ? PhotonNetwork.GetPhotonView(viewID).transform.root : null;
		// Keyed by root transform so an object with several colliders counts once, keeping the
		// first collider found.
		Dictionary<Transform, Collider2D> targets = new Dictionary<Transform, Collider2D>();
		foreach (Collider2D collider in Physics2D.OverlapCircleAll(point, TeslaCard.Range))
		{
			Transform root = collider.transform.root;
			if (root == hitRoot || root == ownPlayer.transform.root || targets.ContainsKey(root))
			{
				continue;
			}
			Player player = root.GetComponent<Player>();
			if (player != null)
			{
				if (player.teamID != ownPlayer.teamID && CardUtils.Alive(player))
				{
					targets[root] = collider;
				}
			}
			else if (collider.GetComponentInParent<Damagable>() != null || collider.GetComponentInParent<NetworkPhysicsObject>() != null)
			{
				targets[root] = collider;
			}
		}
		// Targets are ordered by distance from the hit point to their collider bounds, and at most
		// MaxTargets are struck.
		foreach (KeyValuePair<Transform, Collider2D> item in targets.OrderBy(kv => Vector2.Distance(point, kv.Value.bounds.ClosestPoint(point))).Take(TeslaCard.MaxTargets))
		{
			Collider2D target = item.Value;
			Vector2 hitPoint = target.bounds.ClosestPoint(point);
			// When the point lies inside the bounds, ClosestPoint returns the point itself and the
			// direction would be zero, so the bounds centre is used instead.
			if (hitPoint == point)
			{
				hitPoint = target.bounds.center;
			}
			Vector2 direction = (hitPoint - point).normalized;
			Lightning.Spawn(point, hitPoint);
			Damagable damagable = target.GetComponentInParent<Damagable>();
			if (damagable != null && HasControl(bullet))
			{
				// The override is set only around this call and cleared in finally, so a throwing
				// damage call cannot leave later damage labelled as a Tesla arc.
				DamageLog.SourceOverride = "Tesla arc";
				try
				{
					damagable.CallTakeDamage(direction * bullet.damage * TeslaCard.DamageShare, hitPoint, bullet.ownWeapon, ownPlayer, true);
				}
				finally
				{
					DamageLog.SourceOverride = null;
				}
			}
			NetworkPhysicsObject physicsObject = target.GetComponentInParent<NetworkPhysicsObject>();
			if (physicsObject != null)
			{
				physicsObject.BulletPush(direction * (bullet.force * 0.5f + bullet.damage * 100f) * 0.5f, physicsObject.transform.InverseTransformPoint(hitPoint), ownPlayer.data);
			}
		}
	}
}
/// <summary>
/// Counts Tesla hits on one bullet object so successive hits roll with different seeds.
/// </summary>
internal class TeslaHitCounter : MonoBehaviour
{
	public int hits;
}
internal class Lightning : MonoBehaviour
{
	private LineRenderer line;

	private float born;

	private Vector2 from;

	private Vector2 to;

	private const float Lifetime = 0.25f;

	public static void Spawn(Vector2 from, Vector2 to)
	{
		GameObject lightningObject = new GameObject("CustomCards_Lightning");
		Lightning lightning = lightningObject.AddComponent<Lightning>();
		lightning.from = from;
		lightning.to = to;
		lightning.born = Time.time;
		lightning.line = VisualUtils.NewLine(lightningObject.transform, new Color(0.5f, 0.85f, 1f), 0.12f);
		lightning.Rebuild();
	}

	private void Rebuild()
	{
		// Uses nine points along the segment: the two ends stay fixed and the inner seven are
		// offset sideways by up to 0.35 along the perpendicular.
		line.positionCount = 9;
		Vector2 direction = (to - from).normalized;
		Vector2 normal = Vector2.Perpendicular(direction);
		for (int i = 0; i <= 8; i++)
		{
			float t = i / 8f;
			float offset = i == 0 || i == 8 ? 0f : Random.Range(-0.35f, 0.35f);
			line.SetPosition(i, Vector2.Lerp(from, to, t) + normal * offset);
		}
	}

	private void Update()
	{
		float progress = (Time.time - born) / Lifetime;
		if (progress >= 1f)
		{
			Destroy(gameObject);
			return;
		}
		// The line is rebuilt every frame so it flickers, while alpha fades linearly from 1 to 0
		// over the 0.25 s lifetime.
		Rebuild();
		Color color = line.startColor;
		color.a = 1f - progress;
		line.startColor = line.endColor = color;
	}
}
