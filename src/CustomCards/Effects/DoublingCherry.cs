using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CustomCards.Testing;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using UnboundLib;
using UnboundLib.GameModes;
using UnboundLib.Extensions;
using Sonigon;

namespace CustomCards.Effects
{
    /// <summary>
    /// Doubling cherry: spawns copies of yourself that cannot hurt you.
    ///
    /// The copies are real players with your cards, steered by your input:
    ///   - HealthHandler.CallTakeDamage is skipped between an owner and its copies.
    ///   - A projectile fired by the group is handed to whichever gun is nearest to it.
    ///   - Laser trails fired by the group are marked as never aging.
    /// Copies are removed at the end of each point and game and when picking starts,
    /// and requested again when a battle starts.
    /// </summary>
    internal static class DoublingCherry
    {
        /// <summary>
        /// True while the owner's cards are being added to a copy.
        /// </summary>
        internal static bool ApplyingToClone;

        /// <summary>
        /// Identified by the component, since a copy carries its owner's playerID and teamID.
        /// </summary>
        public static bool IsClone(Player p) => p != null && p.GetComponent<CherryClone>() != null;

        /// <summary>True when this HealthHandler's player and the attacker are the same owner or its copies.</summary>
        public static bool SameGroup(HealthHandler victim, Player attacker)
        {
            if (victim == null || attacker == null) return false;
            Player vp = victim.GetComponent<Player>();
            // A player hitting itself is never a group hit.
            if (vp == null || vp == attacker) return false;

            Player a = MasterOf(attacker);
            Player v = MasterOf(vp);
            // At least one side must be a copy. Owner and own copy, or two copies of one owner,
            // match; two unrelated players never do.
            return (a != null || v != null)
                && (a != null ? a : attacker) == (v != null ? v : vp);
        }

        /// <summary>The owner a copy belongs to, or null for anyone else.</summary>
        public static Player MasterOf(Player p)
            => p != null && p.GetComponent<CherryClone>() is CherryClone c ? c.master : null;

        public static void RegisterHooks()
        {
            // Copies are cleared whenever a point or game ends or picking starts.
            GameModeManager.AddHook(GameModeHooks.HookPointEnd,
                _ => DestroyAll());
            GameModeManager.AddHook(GameModeHooks.HookGameEnd,
                _ => DestroyAll());
            GameModeManager.AddHook(GameModeHooks.HookPickStart,
                _ => DestroyAll());
            // Copies are only requested here; they spawn in Update once the owner is alive and the
            // battle is on.
            GameModeManager.AddHook(GameModeHooks.HookBattleStart,
                _ => RequestAll());
        }

        private static IEnumerator DestroyAll()
        {
            // ToList, because destroying owners removes them from All while iterating.
            foreach (DoublingCherryOwner o in DoublingCherryOwner.All.ToList())
                o.DestroyClones();
            yield break;
        }

        private static IEnumerator RequestAll()
        {
            foreach (DoublingCherryOwner o in DoublingCherryOwner.All.ToList())
                o.RequestSpawn();
            yield break;
        }
    }

    /// <summary>
    /// Set on the copy and points at its owner. A copy takes its owner's playerID,
    /// so identity cannot be read off the player.
    /// </summary>
    public class CherryClone : MonoBehaviour
    {
        public Player master;
    }

    public class DoublingCherryOwner : CardBehaviour
    {
        private bool wantSpawn;
        private float spawnNotBefore;
        internal readonly List<Player> clones = new List<Player>();
        private string syncedCards = "";
        private float cardsChangedAt = -1f;

        internal static readonly HashSet<DoublingCherryOwner> All = new HashSet<DoublingCherryOwner>();
        /// <summary>
        /// Looked up by name; if it is absent, the stick direction is used as read.
        /// </summary>
        private static readonly MethodInfo EightDirections =
            AccessTools.Method(typeof(GeneralInput), "MakeEightDirections");

        internal Player Owner => player;

        /// <summary>
        /// While the owner is dead, the owner's devices are read directly and fed to the
        /// clones, so they stay under the player's control.
        /// </summary>
        internal void DriveWhileDead()
        {
            // Drops destroyed copies, using Unity's null check.
            clones.RemoveAll(c => c == null);
            var actions = data.playerActions;
            if (clones.Count == 0 || actions == null) return;

            // While input is locked, copies are only reset below, so they stand idle.
            bool locked = GameManager.lockInput;
            // The fire/block swap also applies to the copies.
            bool swapped = CustomCards.Patches.TopsyTurvy.IsSwapped(player);
            Vector3 direction = Vector3.zero;
            if (!locked)
            {
                direction = (Vector3)(Vector2)actions.Move;
                if (EightDirections != null)
                    direction = (Vector3)EightDirections.Invoke(data.input, new object[] { direction });
            }
            var shootAction = swapped ? actions.Block : actions.Fire;
            var shieldAction = swapped ? actions.Fire : actions.Block;

            foreach (Player c in clones)
            {
                GeneralInput input = c.data.input;
                input.ResetInput();
                if (locked || input.stunnedInput || !c.data.isPlaying) continue;

                input.direction = direction;
                if (direction != Vector3.zero) input.latestPressedDirection = direction;
                Vector3 aim;
                if (actions.Device == null)
                {
                    // With no device, each copy aims from its own position toward the mouse.
                    aim = MainCam.instance.cam.ScreenToWorldPoint(Input.mousePosition) - c.transform.position;
                    aim.z = 0f;
                    aim.Normalize();
                }
                else
                {
                    aim = new Vector3(actions.Aim.X, actions.Aim.Y, 0f);
                }
                if (aim != Vector3.zero)
                {
                    Gun g = c.data.weaponHandler != null ? c.data.weaponHandler.gun : null;
                    // A small upward lift that shrinks with projectile speed: 0.13 at speed 1 and
                    // 0.013 at speed 10. The speed is clamped to 1..100.
                    aim += Vector3.up * 0.13f / Mathf.Clamp(g != null ? g.projectileSpeed : 1f, 1f, 100f);
                    input.aimDirection = aim;
                    input.lastAimDirection = aim;
                }
                input.jumpIsPressed = actions.Jump.IsPressed;
                input.jumpWasPressed = actions.Jump.WasPressed;
                // Silenced copies still move and jump but neither shoot nor block.
                if (!input.silencedInput)
                {
                    input.shootIsPressed = shootAction.IsPressed;
                    input.shootWasPressed = shootAction.WasPressed;
                    input.shootWasReleased = shootAction.WasReleased;
                    input.shieldWasPressed = shieldAction.WasPressed;
                }
            }
        }

        protected override string CardName => "Doubling cherry";

        protected override void Awake()
        {
            base.Awake();
            data.healthHandler.reviveAction += OnRevive;
            All.Add(this);
            // The relay component is created only once for all owners.
            CherryDeadInputRelay.Ensure();
        }

        private void OnRevive()
        {
            // A revived owner gets fresh copies after the spawn delay.
            DestroyClones();
            RequestSpawn();
        }

        public void RequestSpawn()
        {
            wantSpawn = true;
            // Spawning waits at least 0.3 s after a request.
            spawnNotBefore = Time.time + 0.3f;
        }

        protected override void Update()
        {
            base.Update();
            clones.RemoveAll(c => c == null);
            // Copies are only spawned, capped and resynced offline; online, only destroyed entries
            // are pruned.
            if (!PhotonNetwork.OfflineMode) return;

            int wanted = CustomCards.Cards.DoublingCherryCard.CopiesFor(Stacks);
            // Surplus copies are removed from the end when the stack count drops.
            while (clones.Count > wanted)
                DestroyClone(clones[clones.Count - 1]);

            bool live = CardUtils.Alive(player) && GameManager.instance != null
                     && GameManager.instance.battleOngoing;

            if (wantSpawn && live && Time.time >= spawnNotBefore)
            {
                wantSpawn = false;
                // Fills from the current count, so existing copies keep their slots.
                for (int i = clones.Count; i < wanted; i++)
                    SpawnClone(i);
            }
            string key = CardKey();
            if (key != syncedCards)
            {
                // The timer starts at the first difference seen and is not restarted by further
                // changes.
                if (cardsChangedAt < 0f) cardsChangedAt = Time.time;
                // Resync happens 0.3 s after the first change, using the cards at that moment, so
                // a run of picks is batched.
                if (Time.time - cardsChangedAt > 0.3f)
                {
                    syncedCards = key;
                    cardsChangedAt = -1f;
                    foreach (Player c in clones)
                        CustomCardsPlugin.Instance.StartCoroutine(ResyncCards(c));
                }
            }
        }

        /// <summary>
        /// Built from card names in hand order, so reordering also counts as a change.
        /// </summary>
        private string CardKey()
            => string.Join("|", data.currentCards.Where(c => c != null).Select(c => c.name));

        private void SpawnClone(int index)
        {
            // Three per row - above you, then left and right - each row higher up.
            int row = index / 3 + 1;
            // Index 4 gives row 2, side -1: 1.3 to the left and 2 × SpawnHeight up.
            int side = new[] { 0, -1, 1 }[index % 3];
            Vector3 spawnPoint = player.transform.position + new Vector3(side * 1.3f, CustomCards.Cards.DoublingCherryCard.SpawnHeight * row, 0f);

            var obj = PhotonNetwork.Instantiate(PlayerAssigner.instance.playerPrefab.name,
                spawnPoint, Quaternion.identity, 0);

            CherryClone tag = obj.AddComponent<CherryClone>();
            tag.master = player;
            obj.name = "Doubling cherry copy of player " + (player.playerID + 1);

            CharacterData charData = obj.GetComponent<CharacterData>();
            Player p = charData.player;
            charData.SetAI(player);
            obj.GetComponent<PlayerAPI>().enabled = false;
            // Copies share the owner's IDs, so they are told apart only through CherryClone.
            p.playerID = player.playerID;
            p.teamID = player.teamID;
            p.AssignColorID(player.colorID());
            charData.isPlaying = true;
            // A copy that dies is destroyed instead of waiting to be revived.
            charData.healthHandler.DestroyOnDeath = true;


            // Counted at once, so the cap and DestroyClones see it during the setup frames.
            clones.Add(p);
            CustomCardsPlugin.Instance.StartCoroutine(SetUp(p));
        }

        private IEnumerator SetUp(Player clone)
        {
            // Give the new player a few frames to finish starting up.
            for (int i = 0; i < 3; i++) yield return null;
            if (clone == null) yield break;

            // Any error while setting the face is ignored.
            try { clone.GetFaceOffline(); } catch { }

            ApplyCards(clone);
            // Marks the current cards as synced so Update does not start a second resync right
            // away.
            syncedCards = CardKey();
        }

        /// <summary>
        /// Adds the owner's current cards to the clone one at a time, then fills its health.
        /// </summary>
        private void ApplyCards(Player clone)
        {
            // Cleared first, so adding the cards again does not stack effects.
            ModdingUtils.Extensions.CustomEffects.ClearAllReversibleEffects(clone.gameObject);
            ModdingUtils.Utils.Cards.instance.RemoveAllCardsFromPlayer(clone, false);
            // The flag is set only while the cards are added, and finally resets it even if an add
            // throws.
            DoublingCherry.ApplyingToClone = true;
            try
            {
                // ToList takes a snapshot in case adding a card changes the owner's list.
                foreach (CardInfo c in data.currentCards.ToList())
                    if (c != null)
                        ModdingUtils.Utils.Cards.instance.AddCardToPlayer(clone, c, false, "", 0, 0, false);
            }
            finally { DoublingCherry.ApplyingToClone = false; }

            // Start at full health for the new stats.
            clone.data.health = clone.data.maxHealth;
        }

        /// <summary>
        /// Rebuilds the clone's hand from the owner's current cards: effects and cards are
        /// cleared, the owner's cards added again, and the clone keeps its share of health.
        /// </summary>
        private IEnumerator ResyncCards(Player clone)
        {
            if (clone == null) yield break;

            // Example: 50/100 gives 0.5, so a new max of 150 restores 75. A max of 0 counts as
            // full health.
            float hpShare = clone.data.maxHealth > 0f ? clone.data.health / clone.data.maxHealth : 1f;

            ModdingUtils.Extensions.CustomEffects.ClearAllReversibleEffects(clone.gameObject);
            ModdingUtils.Utils.Cards.instance.RemoveAllCardsFromPlayer(clone, false);

            yield return null;   // let the removal settle for a frame
            if (clone == null) yield break;

            ApplyCards(clone);
            clone.data.health = clone.data.maxHealth * hpShare;
        }

        /// <summary>
        /// Copies the owner's input of this frame onto each clone.
        /// </summary>
        internal void Mirror(GeneralInput from)
        {
            // While the owner reloads, the clones hold their fire too.
            Gun ownGun = data.weaponHandler != null ? data.weaponHandler.gun : null;
            bool ownerReloading = ownGun != null && ownGun.isReloading;

            foreach (Player c in clones)
            {
                if (c == null) continue;
                GeneralInput input = c.data.input;
                input.ResetInput();
                // Stunned or non-playing copies keep only the reset input.
                if (input.stunnedInput || !c.data.isPlaying) continue;

                input.direction = from.direction;
                input.latestPressedDirection = from.latestPressedDirection;
                input.aimDirection = from.aimDirection;
                input.lastAimDirection = from.lastAimDirection;
                input.jumpWasPressed = from.jumpWasPressed;
                input.jumpIsPressed = from.jumpIsPressed;
                input.inputType = from.inputType;

                if (!input.silencedInput)
                {
                    input.shieldWasPressed = from.shieldWasPressed;
                    // While reloading, the shoot flags stay as ResetInput left them.
                    if (!ownerReloading)
                    {
                        input.shootWasPressed = from.shootWasPressed;
                        input.shootIsPressed = from.shootIsPressed;
                        input.shootWasReleased = from.shootWasReleased;
                    }
                }
            }
        }

        public void DestroyClones()
        {
            foreach (Player c in clones.ToList())
                DestroyClone(c);
            // DestroyClone already removes each entry; Clear catches anything left over.
            clones.Clear();
        }

        private void DestroyClone(Player c)
        {
            clones.Remove(c);
            if (c == null) return;
            // Online copies are destroyed only where they are owned locally; otherwise they are
            // just dropped from the list.
            if (PhotonNetwork.OfflineMode || c.data.view.IsMine)
                PhotonNetwork.Destroy(c.gameObject);
        }

        private void OnDestroy()
        {
            All.Remove(this);
            // Unsubscribes so a revive after this component is gone does not call OnRevive.
            if (data != null && data.healthHandler != null)
                data.healthHandler.reviveAction -= OnRevive;
            DestroyClones();
        }
    }

    /// <summary>
    /// Drives the clones of every owner that is dead or inactive, whose own input
    /// no longer reaches them (DriveWhileDead).
    /// </summary>
    internal class CherryDeadInputRelay : MonoBehaviour
    {
        private static CherryDeadInputRelay instance;

        public static void Ensure()
        {
            if (instance == null)
                instance = CustomCardsPlugin.Instance.gameObject.AddComponent<CherryDeadInputRelay>();
        }

        private void Update()
        {
            foreach (DoublingCherryOwner owner in DoublingCherryOwner.All.ToList())
            {
                // Destroyed owners are pruned using Unity's null check.
                if (owner == null) { DoublingCherryOwner.All.Remove(owner); continue; }
                Player p = owner.Owner;
                if (p == null) continue;
                // Owners that are alive and active are skipped.
                if (!p.data.dead && p.gameObject.activeInHierarchy) continue;
                owner.DriveWhileDead();
            }
        }
    }
}
