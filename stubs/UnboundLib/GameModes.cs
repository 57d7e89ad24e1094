// Stand-in for UnboundLib's game modes: named hooks, the current handler, "Sandbox" (the game's GM_Test) and a local "Versus" match.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnboundLib.GameModes
{
    public static class GameModeHooks
    {
        public const string HookGameStart = "GameStart";
        public const string HookGameEnd = "GameEnd";
        public const string HookPickStart = "PickStart";
        public const string HookPickEnd = "PickEnd";
        public const string HookPointStart = "PointStart";
        public const string HookPointEnd = "PointEnd";
        public const string HookBattleStart = "BattleStart";
    }

    public interface IGameModeHandler
    {
        void SetActive(bool active);
        void StartGame();
    }

    public static class GameModeManager
    {
        public const string SandBoxID = "Sandbox";
        public const string VersusID = "Versus";

        // Hook names are not case-sensitive, as in UnboundLib.
        private static readonly Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>> hooks =
            new Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>>(StringComparer.OrdinalIgnoreCase);

        public static readonly Dictionary<string, IGameModeHandler> handlers = new Dictionary<string, IGameModeHandler>
        {
            { SandBoxID, new SandboxHandler() },
            { VersusID, new VersusHandler() },
        };

        public static IGameModeHandler CurrentHandler { get; private set; }

        public static void AddHook(string key, Func<IGameModeHandler, IEnumerator> action)
        {
            if (!hooks.TryGetValue(key, out List<Func<IGameModeHandler, IEnumerator>> list))
            {
                list = new List<Func<IGameModeHandler, IEnumerator>>();
                hooks[key] = list;
            }
            list.Add(action);
        }

        // Runs the hooks registered under key one after another, each to its end.
        public static IEnumerator TriggerHook(string key)
        {
            if (!hooks.TryGetValue(key, out List<Func<IGameModeHandler, IEnumerator>> list))
            {
                yield break;
            }
            foreach (Func<IGameModeHandler, IEnumerator> hook in list.ToList())
            {
                IEnumerator routine = hook(CurrentHandler);
                if (routine != null)
                {
                    yield return routine;
                }
            }
        }

        public static void SetGameMode(string id)
        {
            if (id != null && !handlers.ContainsKey(id))
            {
                throw new ArgumentException("No game mode handler with id " + id);
            }
            CurrentHandler?.SetActive(false);
            CurrentHandler = id == null ? null : handlers[id];
            CurrentHandler?.SetActive(true);
        }
    }

    // The game's sandbox: hands on to GM_Test.
    public class SandboxHandler : IGameModeHandler
    {
        public void SetActive(bool active)
        {
            if (!active && GM_Test.instance != null)
            {
                GM_Test.instance.isRunning = false;
            }
        }

        public void StartGame()
        {
            if (GM_Test.instance == null)
            {
                throw new InvalidOperationException("The game has no GM_Test.");
            }
            GM_Test.instance.StartGame();
        }
    }

    // A local match: GameStart, then per point a pick phase (PickStart, each player's pick in turn,
    // PickEnd), a new level (players at its spawn points), everyone revived, PointStart, BattleStart (battle on) until at
    // most one team is alive (a respawning player is still in), PointEnd (battle off), everyone held still till the next point; GameEnd after PointsPerGame points.
    // It runs on a kept object, so loading levels doesn't stop it; loading "Main" (the menu) does.
    public class VersusHandler : IGameModeHandler
    {
        public static int PointsPerGame = 3;

        private VersusMatch match;

        public int PointsPlayed { get; private set; }

        public VersusHandler()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Main")
                {
                    Stop();
                }
            };
        }

        public void SetActive(bool active)
        {
            if (!active)
            {
                Stop();
            }
        }

        public void StartGame()
        {
            Stop();
            PointsPlayed = 0;
            GameObject obj = new GameObject("Versus match");
            UnityEngine.Object.DontDestroyOnLoad(obj);
            match = obj.AddComponent<VersusMatch>();
            match.StartCoroutine(Run());
        }

        private void Stop()
        {
            if (match != null)
            {
                UnityEngine.Object.DestroyImmediate(match.gameObject);
            }
            match = null;
        }

        private IEnumerator Run()
        {
            GameManager.instance.battleOngoing = false;
            yield return GameModeManager.TriggerHook(GameModeHooks.HookGameStart);
            while (PointsPlayed < PointsPerGame)
            {
                yield return PickPhase();
                yield return NewLevel();
                PlayerManager.instance.RevivePlayers();
                PlayerManager.instance.SetPlayersSimulated(true);
                yield return GameModeManager.TriggerHook(GameModeHooks.HookPointStart);
                GameManager.instance.battleOngoing = true;
                yield return GameModeManager.TriggerHook(GameModeHooks.HookBattleStart);
                while (TeamsAlive() > 1)
                {
                    yield return null;
                }
                GameManager.instance.battleOngoing = false;
                PointsPlayed++;
                yield return GameModeManager.TriggerHook(GameModeHooks.HookPointEnd);
                if (PointsPlayed < PointsPerGame)
                {
                    PlayerManager.instance.SetPlayersSimulated(false);
                }
            }
            yield return GameModeManager.TriggerHook(GameModeHooks.HookGameEnd);
        }

        private IEnumerator PickPhase()
        {
            yield return GameModeManager.TriggerHook(GameModeHooks.HookPickStart);
            List<Player> players = PlayerManager.instance.players.Where(p => p != null).ToList();
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] == null)
                {
                    continue;
                }
                CardChoiceVisuals.instance.Show(i, true);
                yield return CardChoice.instance.DoPick(1, players[i].playerID, PickerType.Player);
            }
            CardChoiceVisuals.instance.Hide();
            yield return GameModeManager.TriggerHook(GameModeHooks.HookPickEnd);
        }

        // The next level; the map moves the players to its spawn points once it has come in.
        private IEnumerator NewLevel()
        {
            MapManager maps = MapManager.instance;
            if (maps == null || maps.levels.Length == 0)
            {
                yield break;
            }
            maps.LoadNextLevel();
            while (maps != null && (maps.currentMap == null || maps.currentMap.Map == null || !maps.currentMap.Map.mapIsReady))
            {
                yield return null;
            }
        }

        private static int TeamsAlive()
        {
            return PlayerManager.instance.players.Where(p => p != null && (!p.data.dead || p.data.healthHandler.isRespawning)).Select(p => p.teamID).Distinct().Count();
        }
    }

    // The object a versus match runs on.
    public class VersusMatch : MonoBehaviour
    {
    }
}
