// Stand-in for ROUNDS' MapManager, MapWrapper, Map and SpawnPoint: levels are scenes, each holding a Map.
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapManager : MonoBehaviour
{
    public static MapManager instance;
    public string[] levels = new string[0];
    public MapWrapper currentMap;
    public int currentLevelID = -1;

    private void Awake()
    {
        instance = this;
        levels = GameWorld.Levels.ToArray();
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    // A level other than the current one, if there is another.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetRandomMap()
    {
        if (levels.Length == 0)
        {
            return null;
        }
        int id = UnityEngine.Random.Range(0, levels.Length);
        if (levels.Length > 1 && id == currentLevelID)
        {
            id = (id + 1) % levels.Length;
        }
        return levels[id];
    }

    public void LoadNextLevel(bool callInImidetly = false, bool forceLoad = false)
    {
        LoadLevel(GetRandomMap());
    }

    // Levels load beside "Main" (which keeps the managers and players); the previous one goes.
    public void LoadLevel(string levelName)
    {
        if (currentMap != null && currentMap.Scene.isLoaded)
        {
            SceneManager.UnloadSceneAsync(currentMap.Scene);
        }
        currentMap = null;
        currentLevelID = Array.IndexOf(levels, levelName);
        SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
    }

    // Called for every loaded scene; a scene with a Map at its root becomes the current map.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        Map map = scene.GetRootGameObjects().Select(g => g.GetComponent<Map>()).FirstOrDefault(m => m != null);
        if (map == null)
        {
            return;
        }
        currentMap = new MapWrapper(map, scene);
    }
}

public class MapWrapper
{
    public Map Map;
    public Scene Scene;

    public MapWrapper(Map map, Scene scene)
    {
        Map = map;
        Scene = scene;
    }
}

public class Map : MonoBehaviour
{
    public float size = 15f;
    public bool mapIsReady;
    public SpawnPoint[] spawnPoints = new SpawnPoint[0];
    public Action mapIsReadyAction;

    private void Start()
    {
        spawnPoints = GetComponentsInChildren<SpawnPoint>();
        StartCoroutine(ComeIn());
    }

    // The map comes in a frame after its first Start: the players go to its spawn points, then it is ready.
    private IEnumerator ComeIn()
    {
        yield return null;
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.MovePlayers(spawnPoints);
        }
        mapIsReady = true;
        mapIsReadyAction?.Invoke();
    }
}

public class SpawnPoint : MonoBehaviour
{
    public int TEAMID;
}
