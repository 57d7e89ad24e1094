// Stand-in for ROUNDS' GameManager, PlayerManager, TimeHandler, MapTransition and DevConsole: singletons on the "/Game" object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public static bool lockInput;
    public bool battleOngoing;

    private void Awake()
    {
        instance = this;
        lockInput = false;
    }
}

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager instance;
    public List<Player> players = new List<Player>();
    public Action<Player, int> PlayerDiedAction;

    private void Awake()
    {
        instance = this;
    }

    public void PlayerJoined(Player player)
    {
        if (!players.Contains(player))
        {
            players.Add(player);
        }
    }

    // Tells whoever listens (the sandbox) that a player died, and how many are left alive.
    public void PlayerDied(Player player)
    {
        PlayerDiedAction?.Invoke(player, players.Count(p => p != null && !p.data.dead));
    }

    public Player GetPlayerWithID(int playerID)
    {
        return players.FirstOrDefault(p => p != null && p.playerID == playerID);
    }

    // Every player alive, at full health and in play.
    public void RevivePlayers()
    {
        foreach (Player p in players.Where(p => p != null).ToList())
        {
            if (!p.gameObject.activeSelf)
            {
                p.gameObject.SetActive(true);
            }
            p.data.healthHandler.Revive(true);
            p.data.isPlaying = true;
        }
    }

    public void SetPlayersSimulated(bool simulated)
    {
        foreach (Player p in players.Where(p => p != null))
        {
            p.data.isPlaying = simulated;
        }
    }

    // Each player to a spawn point of its team (else any), standing still.
    public void MovePlayers(SpawnPoint[] spawnPoints)
    {
        if (spawnPoints == null || spawnPoints.Length == 0)
        {
            return;
        }
        List<Player> live = players.Where(p => p != null).ToList();
        for (int i = 0; i < live.Count; i++)
        {
            SpawnPoint[] own = spawnPoints.Where(s => s != null && s.TEAMID == live[i].teamID).ToArray();
            SpawnPoint[] pool = own.Length > 0 ? own : spawnPoints;
            int nth = live.Take(i).Count(p => p.teamID == live[i].teamID);
            Place(live[i], pool[nth % pool.Length].transform.position);
        }
    }

    // A player put somewhere at once, its gun (no child of it once it has started) arriving with it.
    internal static void Place(Player player, Vector3 position)
    {
        Transform gun = player.data.weaponHandler.gun.transform;
        Vector3 offset = gun.position - player.transform.position;
        player.transform.position = position;
        gun.position = position + offset;
    }
}

public class TimeHandler : MonoBehaviour
{
    public static TimeHandler instance;
    private float timeScale = 1f;

    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    // The game's own time rate; setting it sets Time.timeScale.
    public float baseTimeScale
    {
        get { return timeScale; }
        set
        {
            timeScale = value;
            Time.timeScale = value;
        }
    }

    private void Awake()
    {
        instance = this;
        baseTimeScale = 1f;
    }
}

public class MapTransition : MonoBehaviour
{
    public static MapTransition instance;

    private void Awake()
    {
        instance = this;
    }

    // Clears what lingers between maps: every timed leftover (bullets, effects) that isn't on a player.
    public void ClearObjects()
    {
        foreach (RemoveAfterSeconds r in FindObjectsOfType<RemoveAfterSeconds>())
        {
            if (r != null && r.GetComponentInParent<Player>() == null)
            {
                Destroy(r.gameObject);
            }
        }
    }
}

public class DevConsole : MonoBehaviour
{
    public static bool isTyping;
}
