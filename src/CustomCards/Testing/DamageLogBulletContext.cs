using CustomCards;
using HarmonyLib;
using System;

namespace CustomCards.Testing
{
    /// <summary>
    /// Remembers which bullet is landing while RPCA_DoHit runs, so the damage it
    /// deals is classified as a bullet and broken down from the bullet's notes.
    /// </summary>
    [HarmonyPatch(typeof(ProjectileHit), nameof(ProjectileHit.RPCA_DoHit))]
    internal static class DamageLogBulletContext
    {
        [HarmonyPriority(Priority.First)]
        private static void Prefix(ProjectileHit __instance, out ProjectileHit __state)
        {
            // Saves the outer bullet, so a hit landing inside another hit gives the outer one back
            // afterwards.
            __state = DamageLog.CurrentBullet;
            if (DamageLog.Enabled) DamageLog.CurrentBullet = __instance;
        }

        /// <summary>
        /// Finalizers run even when RPCA_DoHit throws, so the saved bullet is always restored.
        /// </summary>
        private static Exception Finalizer(Exception __exception, ProjectileHit __state)
        {
            DamageLog.CurrentBullet = __state;
            return __exception;
        }
    }
}
