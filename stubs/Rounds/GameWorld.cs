// Stand-in for ROUNDS' scenes and assets: the "Main" scene (managers, camera, main menu), the levels, the "4 Map Objects" prefabs and the game's own cards.
using System.Collections.Generic;
using Photon.Pun;
using Sonigon;
using TMPro;
using UnboundLib.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameWorld
{
    public static readonly List<string> Levels = new List<string> { "Level_Plateau", "Level_Steps", "Level_Pillars" };
    public static GameObject playerPrefab;

    // Scenes, the player prefab, map objects and the game's own cards (assets: they outlive Engine.Reset).
    public static void Register()
    {
        SceneManager.RegisterScene("Main", BuildMain);
        for (int i = 0; i < Levels.Count; i++)
        {
            int level = i;
            SceneManager.RegisterScene(Levels[i], () => BuildLevel(level));
        }
        playerPrefab = PlayerPrefab.Build();
        Resources.Register("", playerPrefab);
        foreach (string name in new[] { "box", "box_medium", "box_destructible", "box_destructible_small", "box_big", "ball_big" })
        {
            // built inactive, then an active asset like a Unity prefab (copies start active)
            GameObject prefab = MapObject(name);
            Resources.Register("4 Map Objects", prefab);
            prefab.SetActive(true);
        }
        RegisterVanillaCards();
    }

    // /Game holds the managers (/Game/Code), the camera (/Game/Visual) and the UI with the main menu (/Game/UI).
    private static void BuildMain()
    {
        GameObject game = new GameObject("Game");
        GameObject code = Child(game, "Code");
        code.AddComponent<GameManager>();
        code.AddComponent<PlayerManager>();
        code.AddComponent<PlayerAssigner>();
        code.AddComponent<MapManager>();
        code.AddComponent<CardChoice>();
        code.AddComponent<TimeHandler>();
        code.AddComponent<MapTransition>();
        Child(Child(code, "Game Modes"), "Test").AddComponent<GM_Test>();

        GameObject visual = Child(game, "Visual");
        visual.AddComponent<DynamicParticles>();
        GameObject camera = Child(visual, "Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -100f);
        camera.AddComponent<Camera>();
        camera.AddComponent<MainCam>();

        GameObject ui = Child(game, "UI");
        ui.AddComponent<UIHandler>();
        Child(Child(ui, "UI_Game"), "Canvas").AddComponent<CardChoiceVisuals>();
        GameObject menu = Child(ui, "UI_MainMenu");
        menu.AddComponent<MainMenuHandler>();
        GameObject content = menu;
        foreach (string part in "Canvas/ListSelector/LOCAL/Group/Grid/Scroll View/Viewport/Content".Split('/'))
        {
            content = Child(content, part);
        }
        GameObject test = Child(content, "Test");
        test.AddComponent<Button>().onClick.AddListener(() =>
        {
            MainMenuHandler.instance.Close();
            GM_Test.instance.StartGame();
        });
        Child(test, "Text").AddComponent<TextMeshProUGUI>().text = "TEST";
    }

    // A Map (a ground box, platforms, spawn points, a loose crate) and a background and border walls at the root.
    private static void BuildLevel(int level)
    {
        GameObject root = new GameObject("Map");
        root.AddComponent<Map>().size = 20f;
        GameObject ground = Solid(root, "Ground", new Vector3(0f, -16f, 0f), new Vector3(60f, 8f, 1f));
        ground.AddComponent<SFPolygon>().CopyFromCollider(ground.GetComponent<BoxCollider2D>());
        for (int i = 0; i <= level; i++)
        {
            float x = (i - level / 2f) * 14f;
            Solid(root, "Platform " + (i + 1), new Vector3(x, -4f + 3f * (i % 2), 0f), new Vector3(8f, 1f, 1f));
        }
        GameObject crate = Solid(root, "Crate", new Vector3(4f, -11f, 0f), new Vector3(1.5f, 1.5f, 1f));
        crate.AddComponent<Rigidbody2D>();
        float[] xs = { -18f, 18f, -8f, 8f };
        for (int i = 0; i < xs.Length; i++)
        {
            GameObject spawn = Child(root, "Spawn " + (i + 1));
            spawn.transform.position = new Vector3(xs[i], -10f, 0f);
            SpawnPoint point = spawn.AddComponent<SpawnPoint>();
            point.TEAMID = i % 2;
        }
        GameObject background = new GameObject("Background");
        background.AddComponent<SpriteRenderer>().color = new Color(0.15f, 0.15f, 0.2f);
        GameObject border = new GameObject("Border");
        Solid(border, "Left wall", new Vector3(-36f, 0f, 0f), new Vector3(2f, 60f, 1f));
        Solid(border, "Right wall", new Vector3(36f, 0f, 0f), new Vector3(2f, 60f, 1f));
    }

    private static GameObject Solid(GameObject parent, string name, Vector3 position, Vector3 scale)
    {
        GameObject go = Child(parent, name);
        go.transform.position = position;
        go.transform.localScale = scale;
        go.AddComponent<BoxCollider2D>().size = Vector2.one;
        go.AddComponent<SpriteRenderer>().color = Color.white;
        return go;
    }

    // A map object prefab: collider, sleeping body, PhotonView, NetworkPhysicsObject (destructible ones a Damagable too).
    private static GameObject MapObject(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        float size = name.Contains("big") ? 4f : name.Contains("medium") ? 2.5f : name.Contains("small") ? 1f : 1.5f;
        go.transform.localScale = new Vector3(size, size, 1f);
        if (name.StartsWith("ball"))
        {
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
        }
        else
        {
            go.AddComponent<BoxCollider2D>().size = Vector2.one;
        }
        go.AddComponent<SpriteRenderer>().color = new Color(0.6f, 0.45f, 0.3f);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.mass = size * size;
        body.isKinematic = true;
        body.simulated = false;
        go.AddComponent<PhotonView>();
        go.AddComponent<NetworkPhysicsObject>();
        if (name.Contains("destructible"))
        {
            Damagable damagable = go.AddComponent<Damagable>();
            damagable.currentHP = 50f * size;
        }
        return go;
    }

    // The game's own cards, category "Vanilla": Grow and Explosive bullet carry effects, the rest plain stats.
    private static void RegisterVanillaCards()
    {
        GameObject grow = Template("A_Grow");
        TrickShot trickShot = grow.AddComponent<TrickShot>();
        trickShot.soundGrowWail = new SoundEvent { name = "Grow wail" };
        trickShot.soundGrowExplosion = new SoundEvent { name = "Grow explosion" };
        Card("Grow", CardInfo.Rarity.Uncommon,
            Stat("Damage", "Grows", true)).GetComponent<Gun>().objectsToSpawn = new[] { new ObjectsToSpawn { AddToProjectile = grow } };

        GameObject explosion = Template("Explosion_Explosive bullet");
        explosion.AddComponent<Explosion>();
        Gun explosive = Card("Explosive bullet", CardInfo.Rarity.Rare,
            Stat("Explosion", "Yes", true), Stat("Attack speed", "-50%", false)).GetComponent<Gun>();
        explosive.objectsToSpawn = new[] { new ObjectsToSpawn { effect = explosion } };
        explosive.attackSpeed = 1.5f;

        Card("Tank", CardInfo.Rarity.Common,
            Stat("HP", "+100%", true)).GetComponent<CharacterStatModifiers>().health = 2f;
        Card("Phoenix", CardInfo.Rarity.Rare,
            Stat("Respawns", "+1", true)).GetComponent<CharacterStatModifiers>().respawns = 1;
        Card("Quick shot", CardInfo.Rarity.Common,
            Stat("Bullet speed", "+150%", true)).GetComponent<Gun>().projectileSpeed = 2.5f;
        GameObject planning = Card("Careful planning", CardInfo.Rarity.Common,
            Stat("Damage", "+100%", true), Stat("Attack speed", "-150%", false));
        planning.GetComponent<Gun>().damage = 2f;
        planning.GetComponent<Gun>().attackSpeed = 2.5f;
    }

    // A card object as BuildCard makes one (CardInfo, Gun, ApplyCardStats, CharacterStatModifiers, Block, PhotonView), registered.
    private static GameObject Card(string name, CardInfo.Rarity rarity, params CardInfoStat[] stats)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        CardInfo info = go.AddComponent<CardInfo>();
        info.cardName = name;
        info.rarity = rarity;
        info.cardStats = stats;
        go.AddComponent<Gun>();
        go.AddComponent<ApplyCardStats>();
        go.AddComponent<CharacterStatModifiers>();
        go.AddComponent<Block>();
        go.AddComponent<PhotonView>();
        Resources.Register("Cards", go);
        CardManager.Register(info, "Vanilla");
        return go;
    }

    private static GameObject Template(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Resources.Register("Effects", go);
        go.SetActive(true);
        return go;
    }

    private static CardInfoStat Stat(string stat, string amount, bool positive)
    {
        return new CardInfoStat { stat = stat, amount = amount, positive = positive };
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
