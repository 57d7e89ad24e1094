using System.Collections;
using CustomCards.Cards;
using CustomCards.Testing;
using HarmonyLib;
using UnityEngine;

namespace CustomCards.Effects
{
    /// <summary>
    /// Detonater: when a player dies, every opponent holding this card leaves a bomb
    /// where they fell, which goes off after a short fuse.
    /// </summary>
    internal static class Detonater
    {
        /// <summary>Prefix of DamageLog source keys, so divergence traces can show who fired.</summary>
        public const string SourceName = "Detonater explosion";

        /// <summary>
        /// Starts a fuse at the victim's position for each player on another team
        /// who holds Detonater.
        /// </summary>
        public static void OnPlayerDied(Player victim)
        {
            // Without the prefab, no opponent gets a bomb.
            if (DetonaterCard.ExplosionPrefab == null) return;
            foreach (Player p in PlayerManager.instance.players)
            {
                // The victim and teammates are skipped, and every opponent holding the card gets a
                // separate bomb.
                if (p == victim || p.teamID == victim.teamID) continue;
                int stacks = CardUtils.CountCard(p, "Detonater");
                if (stacks <= 0) continue;
                // Runs on the plugin rather than the owner, so the fuse survives the owner being
                // destroyed.
                CustomCardsPlugin.Instance.StartCoroutine(Fuse(p, victim.transform.position, stacks));
            }
        }

        /// <summary>The prefab's own explosion radius, or 2 when it has none.</summary>
        private static float BaseRange()
        {
            Explosion e = DetonaterCard.ExplosionPrefab.GetComponentInChildren<Explosion>(true);
            return e != null ? e.range : 2f;
        }

        private static IEnumerator Fuse(Player owner, Vector3 pos, int stacks)
        {
            // One stack gives BaseScale, and each extra stack adds ScalePerExtraStack.
            float scale = DetonaterCard.BaseScale + DetonaterCard.ScalePerExtraStack * (stacks - 1);
            float radius = BaseRange() * scale;

            GameObject marker = new GameObject("CustomCards_DetonaterFuse");
            Color warn = new Color(1f, 0.25f, 0.1f, 1f);
            LineRenderer ring = VisualUtils.NewRing(marker.transform, pos, radius, warn, 0.15f);
            SpriteRenderer core = VisualUtils.NewBlob(pos, warn, 1.6f);
            core.transform.SetParent(marker.transform, true);

            float t = 0f;
            float phase = 0f;
            while (t < DetonaterCard.FuseTime)
            {
                float k = t / DetonaterCard.FuseTime;
                // The pulse rate climbs from 3 to 14 per second.
                phase += Time.deltaTime * Mathf.Lerp(3f, 14f, k);   // pulses faster as the fuse runs down
                // The warning is bright for half of each pulse and dim for the other half.
                bool on = Mathf.Repeat(phase, 1f) < 0.5f;
                Color c = warn;
                c.a = on ? 1f : 0.15f;
                ring.startColor = ring.endColor = c;
                core.color = new Color(1f, 0.5f, 0.2f, on ? 0.9f : 0.2f);
                core.transform.localScale = Vector3.one * Mathf.Lerp(1.2f, 2.4f, k);

                t += Time.deltaTime;
                yield return null;
            }
            // The marker is removed even when no blast follows.
            Object.Destroy(marker);

            // An owner destroyed during the fuse means no blast.
            if (owner == null) yield break;
            GameObject blast = Object.Instantiate(DetonaterCard.ExplosionPrefab, pos,
                Quaternion.identity);
            blast.transform.localScale *= scale;
            SetTeamColor.TeamColorThis(blast, PlayerSkinBank.GetPlayerSkinColors(owner.playerID));

            // 80 at one stack, +30 per extra stack, times the owner's gun damage.
            float dmg = (DetonaterCard.BaseDamage + DetonaterCard.DamagePerExtraStack * (stacks - 1)) * owner.data.weaponHandler.gun.damage;

            Explosion[] explosions = blast.GetComponentsInChildren<Explosion>(true);

            foreach (Explosion e in explosions)
            {
                // auto is off so the explosions wait for the Explode calls below and go off only
                // once.
                e.auto = false;
                e.ignoreTeam = true;
                // Damage and range are divided by the object's scale where the explosion
                // scales them itself, so the blast matches the warning ring.
                float localScale = Mathf.Max(0.01f, e.transform.localScale.x);
                // Example: with a child scaled 2 and dmg 80, damage is set to 40 and the
                // explosion's own scaling brings it back to 80. The 0.01 floor avoids dividing by
                // zero.
                e.damage = dmg / (e.scaleDmg ? localScale : 1f);
                e.range = radius / (e.scaleRadius ? localScale : 1f);
                SpawnedAttack spawned = e.GetComponent<SpawnedAttack>();
                if (spawned == null)
                    spawned = e.gameObject.AddComponent<SpawnedAttack>();
                spawned.spawner = owner;
                spawned.view = null;
                // Writes Explosion's private "spawned" field so the hits are credited to the
                // owner.
                ExplosionSpawned(e) = spawned;
            }

            // Tag the damage so the log can tell where it came from.
            DamageLog.SourceOverride = SourceName;
            // finally clears the tag even if an explosion throws, so later damage is not
            // mislabelled.
            try
            {
                foreach (Explosion e in explosions) e.Explode();
            }
            finally { DamageLog.SourceOverride = null; }
        }

        /// <summary>
        /// Bound by field name; a renamed field makes FieldRefAccess fail when this class
        /// initialises.
        /// </summary>
        private static readonly AccessTools.FieldRef<Explosion, SpawnedAttack> ExplosionSpawned =
            AccessTools.FieldRefAccess<Explosion, SpawnedAttack>("spawned");

    }
}
