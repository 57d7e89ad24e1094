using UnityEngine;
using HarmonyLib;
using CustomCards.Effects;

namespace CustomCards.Patches
{
    // Tesla: reacts to every unblocked bullet hit
    [HarmonyPatch(typeof(ProjectileHit), "RPCA_DoHit")]
    static class TeslaHitPatch
    {
        static void Postfix(ProjectileHit __instance, Vector2 hitPoint, int viewID, int colliderID, bool wasBlocked)
        {
            if (wasBlocked || __instance == null)
            {
                return;
            }
            // Close the Normalize damage window so Tesla's own damage isn't rescaled.
            NormalizeHitWindowPatch.Pending = null;
            // Harmony finalizers run after postfixes, so without the clearing above Pending would
            // still be open while Tesla deals its damage.
            Tesla.OnBulletHit(__instance, hitPoint, viewID, colliderID);
        }
    }
}
