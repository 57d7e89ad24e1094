using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using UnboundLib.GameModes;

namespace CustomCards.Patches
{
    // Topsy Turvy: being shot toggles a swapped state on the player for the point.
    // Swapped players have fire and block exchanged, and their gun and block orb follow
    // the mirrored hand.
    static class TopsyTurvy
    {
        /// <summary>
        /// Swapped playerIDs, cleared at game start and at every point start.
        /// </summary>
        static readonly HashSet<int> swapped = new HashSet<int>();

        public static bool IsSwapped(Player player)
        {
            return player != null && swapped.Contains(player.playerID);
        }

        public static bool IsSwapped(CharacterData data)
        {
            return data != null && IsSwapped(data.player);
        }

        // Only called on a real RPCA_DoHit, so a parried bullet changes nothing
        public static void Toggle(Player player)
        {
            // Remove fails only when absent, so one call flips the state either way.
            if (!swapped.Remove(player.playerID))
            {
                swapped.Add(player.playerID);
            }
        }

        public static void RegisterHooks()
        {
            GameModeManager.AddHook(GameModeHooks.HookGameStart, (_) => ResetAll());
            GameModeManager.AddHook(GameModeHooks.HookPointStart, (_) => ResetAll());
        }

        static IEnumerator ResetAll()
        {
            swapped.Clear();
            yield break;
        }
    }

    // Only a bullet that got through triggers it
    [HarmonyPatch(typeof(ProjectileHit), "RPCA_DoHit")]
    static class TopsyTurvyHitPatch
    {
        static void Postfix(ProjectileHit __instance, int viewID, bool wasBlocked)
        {
            if (viewID == -1 || wasBlocked)
            {
                return;
            }
            // The card is the shooter's; the player hit is the one swapped.
            if (CardUtils.CountCard(__instance.ownPlayer, "Topsy Turvy") <= 0)
            {
                return;
            }
            var view = Photon.Pun.PhotonNetwork.GetPhotonView(viewID);
            var player = (view ? view.GetComponent<Player>() : null);
            // Dead players are not toggled.
            if (player == null || player.data.dead)
            {
                return;
            }
            // Each unblocked hit flips the state
            TopsyTurvy.Toggle(player);
        }
    }

    // Swapped players fire with the block button and block with the fire button.
    [HarmonyPatch(typeof(GeneralInput), "Update")]
    static class TopsyTurvyInputPatch
    {
        static void Postfix(GeneralInput __instance, CharacterData ___data)
        {
            if (__instance.controlledElseWhere || ___data == null || !TopsyTurvy.IsSwapped(___data))
            {
                return;
            }
            // Leave input alone while it's locked, stunned, silenced or the player isn't playing
            if (GameManager.lockInput || __instance.stunnedInput || __instance.silencedInput || !___data.isPlaying)
            {
                return;
            }
            var actions = ___data.playerActions;
            if (actions == null)
            {
                return;
            }

            // Overwrites the fields vanilla Update just filled. Shooting takes all three Block
            // states; blocking takes only Fire's WasPressed.
            __instance.shootIsPressed = actions.Block.IsPressed;
            __instance.shootWasPressed = actions.Block.WasPressed;
            __instance.shootWasReleased = actions.Block.WasReleased;
            __instance.shieldWasPressed = actions.Fire.WasPressed;
        }
    }

    // Swapped players hold the gun at their hand mirrored about the body;
    // its rotation still follows the hand.
    [HarmonyPatch(typeof(Holding), "FixedUpdate")]
    static class TopsyTurvyGunHandPatch
    {
        static bool Prefix(Holding __instance, Transform ___handPos, PlayerVelocity ___rig, CharacterData ___data)
        {
            if (!TopsyTurvy.IsSwapped(___data))
            {
                return true;
            }
            var holdable = __instance.holdable;
            if (!holdable || !holdable.rig)
            {
                // Vanilla FixedUpdate is skipped here too, so nothing moves the gun.
                return false;
            }

            var handPos = ___handPos.position;
            var rigPos = ___rig.transform.position;
            // Mirrors x about the body: rig at x 2 and hand at x 3 put the gun at x 1.
            var mirrored = new Vector3(2f * rigPos.x - handPos.x, handPos.y, handPos.z);

            var rig = holdable.rig;
            var velocity = (Vector3)PlayerVelocityField(___rig);
            // Velocity·0.04 leads the target along the player's motion; the force scales with rig
            // mass so the pull doesn't depend on the gun's weight.
            rig.AddForce((mirrored + velocity * 0.04f - holdable.transform.position) * __instance.force * rig.mass);
            rig.AddForce(rig.velocity * -__instance.drag * rig.mass);
            // Rotation uses the real hand's forward, so aim direction is not mirrored.
            rig.transform.rotation = Quaternion.LookRotation(Vector3.forward, ___handPos.forward);
            return false;
        }

        /// <summary>
        /// Reads PlayerVelocity's private velocity field.
        /// </summary>
        static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> PlayerVelocityField =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");
    }

    // Swapped players' inactive-hand follower picks its hand by the side they aim at.
    [HarmonyPatch(typeof(FollowInactiveHand), "Update")]
    static class TopsyTurvyBlockOrbPatch
    {
        static bool Prefix(FollowInactiveHand __instance, CharacterData ___data)
        {
            if (!TopsyTurvy.IsSwapped(___data))
            {
                return true;
            }
            // Aiming left puts the follower on the left hand, otherwise on the right.
            var hand = (___data.aimDirection.x < 0f) ? __instance.leftHand : __instance.rightHand;
            __instance.transform.position = hand.transform.TransformPoint(__instance.offSet);
            return false;
        }
    }
}
