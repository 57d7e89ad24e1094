using System.Collections;
using UnboundLib.GameModes;
using CustomCards.Effects;

namespace CustomCards.Patches
{
    // Resets per-point, per-player state.
    // PointStart: every point starts with clean state.
    // GameStart: fresh match starts with clean state.
    static class PerPointResets
    {
        public static void RegisterHooks()
        {
            GameModeManager.AddHook(GameModeHooks.HookGameStart, (_) => Reset());
            GameModeManager.AddHook(GameModeHooks.HookPointStart, (_) => Reset());
        }

        /// <summary>
        /// Runs at both game start and point start; clearing twice at match start changes nothing.
        /// </summary>
        static IEnumerator Reset()
        {
            WoundedBehaviour.UsedThisPoint.Clear();
            Bloodthirsty.Reset();
            yield break;
        }
    }
}
