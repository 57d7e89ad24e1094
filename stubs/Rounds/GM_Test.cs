// Stand-in for ROUNDS' GM_Test, the "Sandbox" game mode: a level, the battle on, players join any time, the dead come back.
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class GM_Test : MonoBehaviour
{
    public static GM_Test instance;
    public bool isRunning;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        PlayerManager.instance.PlayerDiedAction += PlayerDied;
    }

    // Started by the menu's "Test" entry or the Sandbox game mode; players already there join it too.
    public void StartGame()
    {
        isRunning = true;
        GameManager.instance.battleOngoing = true;
        PlayerAssigner.instance.playersCanJoin = true;
        MapManager.instance.LoadLevel(MapManager.instance.GetRandomMap());
        foreach (Player player in PlayerManager.instance.players.Where(p => p != null).ToList())
        {
            PlayerWasAdded(player);
        }
    }

    // A player who joined the sandbox: in play at a spawn point of the current map.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayerWasAdded(Player player)
    {
        player.data.isPlaying = true;
        Map map = MapManager.instance.currentMap?.Map;
        if (map != null && map.spawnPoints.Length > 0)
        {
            PlayerManager.Place(player, map.spawnPoints[player.playerID % map.spawnPoints.Length].transform.position);
        }
    }

    private void PlayerDied(Player player, int playersAlive)
    {
        if (isRunning)
        {
            StartCoroutine(Revive(player));
        }
    }

    // The dead come back 2.5 s after they died.
    private IEnumerator Revive(Player player)
    {
        yield return new WaitForSeconds(2.5f);
        if (isRunning && player != null && player.data.dead)
        {
            player.gameObject.SetActive(true);
            player.data.healthHandler.Revive(true);
        }
    }
}
