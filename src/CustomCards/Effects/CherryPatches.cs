using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CustomCards.Testing;
using HarmonyLib;
using UnityEngine;

namespace CustomCards.Effects
{
    /// <summary>
    /// Copies skip Player.Start; DoublingCherryOwner sets them up instead.
    /// </summary>
    [HarmonyPatch(typeof(Player), "Start")]
    internal static class CherryCloneStartPatch
    {
        /// <returns>false for clones: skips the whole method.</returns>
        private static bool Prefix(Player __instance)
        {
            return !DoublingCherry.IsClone(__instance);
        }
    }

    /// <summary>
    /// After the owner's input is read each frame, it is copied onto the clones.
    /// </summary>
    [HarmonyPatch(typeof(GeneralInput), "Update")]
    internal static class CherryMirrorPatch
    {
        /// <summary>
        /// Runs after other postfixes on GeneralInput.Update, so the clones receive the owner's
        /// input after every other patch has changed it.
        /// </summary>
        [HarmonyPriority(Priority.Last)]
        private static void Postfix(GeneralInput __instance)
        {
            if (__instance.controlledElseWhere) return;
            DoublingCherryOwner owner = __instance.GetComponent<DoublingCherryOwner>();
            if (owner != null && owner.clones.Count > 0)
                owner.Mirror(__instance);
        }
    }

    /// <summary>
    /// Laser trails fired by a copy, or by an owner that has copies, get their spawn
    /// time set to infinity.
    /// </summary>
    [HarmonyPatch(typeof(Gun), "ApplyProjectileStats")]
    internal static class CherryNoFriendlyFirePatch
    {
        private static void Postfix(Gun __instance, GameObject obj)
        {
            Player shooter = __instance.player;
            if (shooter == null) return;

            bool inGroup;
            if (DoublingCherry.IsClone(shooter))
            {
                // A clone counts as part of a group even if its owner has no copies left.
                inGroup = true;
            }
            else
            {
                DoublingCherryOwner owner = shooter.GetComponent<DoublingCherryOwner>();
                inGroup = owner != null && owner.clones.Count > 0;
            }
            if (!inGroup) return;

            RayCastTrail trail = obj.GetComponent<RayCastTrail>();
            if (trail != null)
                TimeAtSpawn(trail) = float.PositiveInfinity;
        }

        /// <summary>
        /// The private field is looked up by name once, when this class is first initialised.
        /// </summary>
        private static readonly AccessTools.FieldRef<RayCastTrail, float> TimeAtSpawn =
            AccessTools.FieldRefAccess<RayCastTrail, float>("timeAtSpawn");
    }

    /// <summary>
    /// An owner and its copies never damage each other.
    /// </summary>
    [HarmonyPatch(typeof(HealthHandler), "CallTakeDamage")]
    internal static class CherryNoGroupDamagePatch
    {
        /// <summary>
        /// Priority 900 places this ahead of prefixes at the default priority.
        /// </summary>
        [HarmonyPriority(900)]
        private static bool Prefix(HealthHandler __instance, Player damagingPlayer)
        {
            return !DoublingCherry.SameGroup(__instance, damagingPlayer);
        }
    }

    /// <summary>
    /// When an owner with copies fires, each projectile is handed to whichever gun -
    /// the owner's or a copy's - is nearest to where it spawned.
    /// </summary>
    [HarmonyPatch]
    internal static class CherryBulletOwnerPatch
    {
        private static IEnumerable<MethodBase> TargetMethods()
        {
            yield return AccessTools.Method(typeof(ProjectileInit), "OFFLINE_Init");
            yield return AccessTools.Method(typeof(ProjectileInit), "OFFLINE_Init_noAmmoUse");
        }

        private static bool Prefix(ProjectileInit __instance, MethodBase __originalMethod,
            int senderID, int nrOfProj, float dmgM, float randomSeed)
        {
            var players = PlayerManager.instance.players;
            // An out-of-range or empty sender slot falls back to the normal initialisation.
            if (senderID < 0 || senderID >= players.Count || players[senderID] == null) return true;
            DoublingCherryOwner owner = players[senderID].GetComponent<DoublingCherryOwner>();
            if (owner == null || owner.clones.Count == 0) return true;

            Vector3 at = __instance.transform.position;
            Gun chosen = players[senderID].data.weaponHandler.gun;
            // The owner's gun is the starting choice and a clone wins only when strictly nearer,
            // so ties stay with the owner.
            float best = GunDistance(chosen, at);
            foreach (Player c in owner.clones)
            {
                Gun g = c != null && c.data.weaponHandler != null ? c.data.weaponHandler.gun : null;
                if (g == null) continue;
                float d = GunDistance(g, at);
                if (d < best) { chosen = g; best = d; }
            }
            if (chosen == players[senderID].data.weaponHandler.gun) return true;

            // The last argument is true only when the patched method is OFFLINE_Init; returning
            // false skips the original so the projectile is not initialised twice.
            chosen.BulletInit(__instance.gameObject, nrOfProj, dmgM, randomSeed,
                __originalMethod.Name == "OFFLINE_Init");
            return false;
        }

        private static float GunDistance(Gun g, Vector3 at)
        {
            Transform t = g.shootPosition != null ? g.shootPosition : g.transform;
            // Only x and y count: a gun at (0,0,5) and a spawn at (3,4,0) are 5 apart.
            return Vector2.Distance(t.position, at);
        }
    }
}
