using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx.Logging;
using HarmonyLib;
using InControl;
using Photon.Pun;
using UnboundLib.Extensions;
using UnboundLib.GameModes;
using UnboundLib.Utils.UI;
using Unbound = UnboundLib.Unbound;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CustomCards.Testing
{
    /// <summary>
    /// A test ground for trying cards. It is opened from the main menu's local list,
    /// builds a flat floor with a row of the game's map objects, and spawns two
    /// dummies beside the first human player: a target and a shooter.
    /// </summary>
    internal static class TestMap
    {
        /// <summary>
        /// Set by Open before the game starts and cleared by Leave. The Harmony patches check it,
        /// so the level build and the level choice only change while this is true.
        /// </summary>
        public static bool Active { get; private set; }

        /// <summary>Y of the floor's top surface.</summary>
        public const float FloorTop = -9f;

        /// <summary>
        /// The player and both dummies stand at Y -7, two units above FloorTop. The target is 14 to
        /// the right of the player and the shooter 14 to the left.
        /// </summary>
        public static readonly Vector3 PlayerSpawn = new Vector3(0f, -7f, 0f);
        public static readonly Vector3 TargetSpawn = new Vector3(14f, -7f, 0f);
        public static readonly Vector3 ShooterSpawn = new Vector3(-14f, -7f, 0f);

        private static Map map;
        private static GameObject floor;
        private static bool dummiesRequested;

        // ---------------------------------------------------------------------------
        // Settings
        // ---------------------------------------------------------------------------

        public static bool DummiesImmortal = true;
        public static bool DummiesAutoHeal = true;
        public static bool DummiesWalkBack = true;
        public static bool GodMode;
        public static bool ShooterFiring = true;
        public static float ShooterInterval = 1f;
        public static float TimeScale = 1f;

        public static Player Human
        {
            get
            {
                // This is the first local player without a TestDummy. It is null when there is no
                // PlayerManager or no such player.
                return PlayerManager.instance == null ? null : PlayerManager.instance.players.FirstOrDefault(p => p != null
                    && p.GetComponent<TestDummy>() == null && !p.data.input.controlledElseWhere);
            }
        }

        /// <summary>One of the two dummies, or null.</summary>
        public static Player Dummy(DummyKind kind)
        {
            return PlayerManager.instance == null ? null
                : PlayerManager.instance.players.FirstOrDefault(p => p != null && p.GetComponent<TestDummy>() != null && p.GetComponent<TestDummy>().Kind == kind);
        }

        public static bool IsImmortal(Player p)
        {
            // Only the dummies and the first human can be immortal, and only while the map is
            // active. Any other player dies normally.
            if (!Active || p == null) { return false; }
            if (p.GetComponent<TestDummy>() != null) { return DummiesImmortal; }
            return GodMode && p == Human;
        }

        public static void Init()
        {
            // Loading the "Main" scene ends a session. Leave does nothing if no session is open,
            // so this can fire on every load.
            SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Main") { Leave(); } };
            CustomCardsPlugin.Instance.StartCoroutine(KeepMenuButton());
            CustomCardsPlugin.Instance.gameObject.AddComponent<TestMapUI>();
        }

        /// <summary>Keeps a TEST MAP button in the main menu's local list, right after its "Test" entry.</summary>
        private static IEnumerator KeepMenuButton()
        {
            while (true)
            {
                // Real-time wait, so the button check keeps running even when the game's time
                // scale is changed.
                yield return new WaitForSecondsRealtime(1f);
                if (Active) { continue; }
                GameObject listRoot = GameObject.Find("/Game/UI/UI_MainMenu/Canvas/ListSelector/LOCAL");
                Transform content = listRoot == null ? null : listRoot.transform.Find("Group/Grid/Scroll View/Viewport/Content");
                // The object name "CC Test Map" is the duplicate check. If it is renamed, a new
                // button is added every second.
                if (content == null || content.Find("CC Test Map") != null) { continue; }
                try
                {
                    GameObject b = MenuHandler.CreateButton("TEST MAP", listRoot, Open);
                    b.name = "CC Test Map";
                    Transform testBtn = content.Find("Test");
                    // If there is no "Test" entry, the button stays wherever CreateButton put it.
                    if (testBtn != null) { b.transform.SetSiblingIndex(testBtn.GetSiblingIndex() + 1); }
                }
                catch (Exception e) { CustomCardsPlugin.Log.LogWarning("Test map: couldn't add menu button: " + e); }
            }
        }

        // ---------------------------------------------------------------------------
        // Open / close
        // ---------------------------------------------------------------------------

        private static void Open()
        {
            // Active must be true before StartGame, because the level-load and level-pick patches
            // read it. Resetting dummiesRequested lets the next human who joins spawn a fresh pair
            // of dummies.
            Active = true;
            dummiesRequested = false;
            DamageLog.Clear();
            MainMenuHandler.instance.Close();
            GameModeManager.SetGameMode("Sandbox");
            GameModeManager.CurrentHandler.StartGame();
            CustomCardsPlugin.Log.LogInfo("Test map: opened. Press jump/any button to join.");
        }

        private static void Leave()
        {
            if (!Active) { return; }
            Active = false;
            // Restores the game's base time rate.
            SetTimeScale(1f);
            map = null;
            floor = null;
            props.Clear();
            propByName.Clear();
            DamageLog.Clear();
            // Frees any input lock the test UI may still hold.
            Unbound.lockInputBools.Remove(TestMapUI.LockKey);
        }

        // ---------------------------------------------------------------------------
        // The map
        // ---------------------------------------------------------------------------

        /// <summary>
        /// Takes the loaded scene's Map and dresses it: a floor is built, everything
        /// else under the map and every other root object with a collider goes away,
        /// and three spawn points are added. The floor is a clone of the map's own
        /// ground collider; only if a map has no usable one does a plain strip from
        /// the "Box" prefab stand in.
        /// </summary>
        internal static void BuildFrom(Scene scene)
        {
            Map m = scene.GetRootGameObjects().Select(g => g.GetComponent<Map>()).FirstOrDefault(x => x != null);
            if (m == null)
            {
                CustomCardsPlugin.Log.LogWarning("Test map: loaded scene has no Map.");
                return;
            }
            m.size = 20f;

            Collider2D template = FindGroundTemplate(m);
            string templateName = template != null ? template.name : "box prefab";
            GameObject fl = template != null
                ? CloneAsFloor(template.gameObject, m.transform)
                : FloorFromBoxPrefab(m.transform);
            // Returns before anything is destroyed, so a failed floor leaves the scene's map
            // intact.
            if (fl == null)
            {
                CustomCardsPlugin.Log.LogWarning("Test map: couldn't build a floor; using the normal map.");
                return;
            }
            // Everything that wasn't made for us goes away.
            foreach (Transform t in m.transform.Cast<Transform>().ToList())
            {
                if (t.gameObject != fl) { UnityEngine.Object.DestroyImmediate(t.gameObject); }
            }
            foreach (GameObject o in scene.GetRootGameObjects())
            {
                // Includes inactive children. Root objects with no collider anywhere survive, and
                // so does the map itself.
                if (o == m.gameObject || o.GetComponentInChildren<Collider2D>(true) == null) { continue; }
                UnityEngine.Object.DestroyImmediate(o);
            }
            fl.transform.SetAsFirstSibling();
            AddSpawnPoint(m, PlayerSpawn, 0);
            AddSpawnPoint(m, TargetSpawn, 1);
            // The target and the shooter both use team 1, which matches the team SpawnDummy gives
            // them.
            AddSpawnPoint(m, ShooterSpawn, 1);
            map = m;
            floor = fl;
            props.Clear();
            propByName.Clear();
            // Props wait until the map reports it is ready, not until the build finishes.
            m.mapIsReadyAction += SpawnProps;
            CustomCardsPlugin.Log.LogInfo("Test map: built from '" + scene.name + "' using floor template '"
                + templateName + "'.");
        }

        /// <summary>
        /// The ground is a solid, visible, static box collider that isn't a networked
        /// map object. Those carrying nothing but SFPolygon are preferred; of the
        /// candidates, the largest wins.
        /// </summary>
        private static Collider2D FindGroundTemplate(Map m)
        {
            List<BoxCollider2D> all = m.GetComponentsInChildren<BoxCollider2D>(true).Where(c =>
            {
                // Triggers and zero-sized boxes are skipped. Boxes with no SpriteRenderer or under
                // half alpha are skipped as invisible.
                if (c.isTrigger || c.size.x <= 0f || c.size.y <= 0f) { return false; }
                SpriteRenderer r = c.GetComponent<SpriteRenderer>();
                if (r == null || r.color.a < 0.5f) { return false; }
                Rigidbody2D body = c.GetComponentInParent<Rigidbody2D>();
                // Only static bodies qualify; a collider with no Rigidbody2D above it also counts.
                if (body != null && body.bodyType != RigidbodyType2D.Static) { return false; }
                return c.GetComponentInParent<PhotonMapObject>() == null
                    && c.GetComponentInParent<NetworkPhysicsObject>() == null;
            }).ToList();
            // A null entry is a missing script and doesn't disqualify the box.
            List<BoxCollider2D> grounds = all.Where(c => c.GetComponents<MonoBehaviour>().All(b => b == null || b is SFPolygon)).ToList();
            // Area is in world units. For example, size 2x1 at scale 3x2 gives 6x2 = 12. The
            // result is null when no box qualifies.
            return (grounds.Count > 0 ? grounds : all).OrderByDescending(c => c.size.x * c.transform.lossyScale.x * c.size.y * c.transform.lossyScale.y).FirstOrDefault();
        }

        private static GameObject CloneAsFloor(GameObject template, Transform parent)
        {
            GameObject fl = UnityEngine.Object.Instantiate(template, parent);
            fl.name = "Test floor";
            foreach (Transform child in fl.transform.Cast<Transform>().ToList())
            {
                // Destroyed immediately so the children are gone before the clone is rescaled.
                UnityEngine.Object.DestroyImmediate(child.gameObject); // its decorations, if any
            }
            // Keeps the template's depth.
            ShapeFloor(fl, template.transform.position.z);
            return fl;
        }

        private static GameObject FloorFromBoxPrefab(Transform parent)
        {
            // Name match ignores case. Returns null if the resource folder has no "box".
            GameObject prefab = Resources.LoadAll<GameObject>("4 Map Objects").FirstOrDefault(p => p.name.ToLower() == "box");
            if (prefab == null) { return null; }
            GameObject fl = UnityEngine.Object.Instantiate(prefab, parent);
            fl.name = "Test floor";
            foreach (MonoBehaviour mb in fl.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Every script goes except SFPolygon and PhotonView. The PhotonViews are removed
                // in the next pass.
                if (!(mb is SFPolygon) && !(mb is PhotonView)) { UnityEngine.Object.DestroyImmediate(mb); }
            }
            foreach (PhotonView view in fl.GetComponentsInChildren<PhotonView>(true)) { UnityEngine.Object.DestroyImmediate(view); }
            // With no Rigidbody2D, the collider is static and the floor can't fall.
            foreach (Rigidbody2D body in fl.GetComponentsInChildren<Rigidbody2D>(true)) { UnityEngine.Object.DestroyImmediate(body); }
            // ShapeFloor needs a BoxCollider2D, so a box without one is dropped. The caller then
            // keeps the normal map.
            if (fl.GetComponent<BoxCollider2D>() == null) { UnityEngine.Object.DestroyImmediate(fl); return null; }
            ShapeFloor(fl, 0f);
            return fl;
        }

        /// <summary>Scales + positions a floor clone: a long strip whose top surface is at
        /// Y = FloorTop; its SFPolygon, if any, is refitted to the collider.</summary>
        private static void ShapeFloor(GameObject fl, float z)
        {
            BoxCollider2D c = fl.GetComponent<BoxCollider2D>();
            fl.transform.localRotation = Quaternion.identity;
            // Scale makes the collider 100 wide and 14 deep in local units. For example, a 2x0.5
            // collider gets scale 50x28.
            Vector3 s = new Vector3(100f / c.size.x, 14f / c.size.y, 1f); // 100 wide, 14 deep: a long strip
            fl.transform.localScale = s;
            // Cancels the collider offset, so the collider's centre sits at x 0, y -16 in map
            // space. Its top is then -16 + 14/2 = -9, which is FloorTop.
            fl.transform.localPosition = new Vector3(-c.offset.x * s.x, -16f - c.offset.y * s.y, z);
            SFPolygon poly = fl.GetComponent<SFPolygon>();
            // Runs after scaling so the polygon matches the final collider.
            if (poly != null) { poly.CopyFromCollider(c); }
        }

        private static void AddSpawnPoint(Map m, Vector3 pos, int team)
        {
            GameObject go = new GameObject("Test spawn");
            // worldPositionStays is false, so pos is relative to the map.
            go.transform.SetParent(m.transform, false);
            go.transform.localPosition = pos;
            go.AddComponent<SpawnPoint>().TEAMID = team;
        }

        // ---------------------------------------------------------------------------
        // Props - the game's own map objects
        // ---------------------------------------------------------------------------

        /// <summary>
        /// The test map's prop catalog, by prefab name. Toggling one off removes
        /// what this map spawned for it.
        /// </summary>
        private static readonly string[] PropNames = new string[]
        {
            "box", "box_medium", "box_destructible", "box_destructible_small", "box_big", "ball_big",
        };

        public static IEnumerable<string> PropList { get { return PropNames; } }

        private static readonly List<GameObject> props = new List<GameObject>();
        /// <summary>Catalog state initialised from PropNames - every prop defaults to spawned = true.</summary>
        private static readonly Dictionary<string, bool> propEnabled = PropNames.ToDictionary(n => n, _ => true);
        private static readonly Dictionary<string, GameObject> propByName = new Dictionary<string, GameObject>();

        /// <summary>
        /// Names not in the catalog count as off.
        /// </summary>
        public static bool IsPropEnabled(string name) { bool on; return propEnabled.TryGetValue(name, out on) && on; }
        /// <summary>
        /// For example, "box_destructible_small" becomes "Box Destructible Small".
        /// </summary>
        public static string PropLabel(string name) { return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name.Replace('_', ' ')); }

        /// <summary>Toggles one catalog prop - catalog + a live spawn/destroy.</summary>
        public static void SetPropEnabled(string name, bool on)
        {
            // Unknown names and unchanged states are ignored.
            if (!propEnabled.ContainsKey(name) || propEnabled[name] == on) { return; }
            propEnabled[name] = on;
            // While the map is closed the choice is only stored. SpawnProps applies it on the next
            // build.
            if (!Active || map == null) { return; }
            if (on) { SpawnProp(name); return; }
            GameObject go;
            // Removes only the one instance this map tracks for that name.
            if (propByName.TryGetValue(name, out go)) { DestroyProp(go); props.Remove(go); propByName.Remove(name); }
        }

        private static void SpawnProps()
        {
            if (!Active || map == null) { return; }
            foreach (string name in PropNames) { if (IsPropEnabled(name)) { SpawnProp(name); } }
        }

        private static void SpawnProp(string name)
        {
            GameObject existing;
            // A tracked prop that has since been destroyed compares equal to null, so it gets
            // respawned.
            if (propByName.TryGetValue(name, out existing) && existing != null) { return; }
            GameObject prefab = Resources.LoadAll<GameObject>("4 Map Objects").FirstOrDefault(p => p.name.ToLower() == name);
            if (prefab == null) { return; }
            // A row above the floor, one slot per catalog entry.
            float startX = PropStartX + PropSpacing * Array.IndexOf(PropNames, name);
            try
            {
                // Photon instantiates by resource path, so the prefab must live under "4 Map
                // Objects". On failure nothing is recorded.
                GameObject go = PhotonNetwork.Instantiate("4 Map Objects/" + prefab.name, new Vector3(startX, -5f, 0f), Quaternion.identity);
                props.Add(go);
                propByName[name] = go;
                CustomCardsPlugin.Instance.StartCoroutine(WakeProp(go));
            }
            catch (Exception e) { CustomCardsPlugin.Log.LogWarning("Test map: couldn't spawn " + prefab.name + ": " + e.Message); }
        }

        private const float PropStartX = -31f;
        private const float PropSpacing = 3.2f;

        // ---------------------------------------------------------------------------
        // Dummies
        // ---------------------------------------------------------------------------

        /// <summary>Whether the given dummy exists and is switched on.</summary>
        public static bool IsDummyEnabled(DummyKind kind)
        {
            Player p = Dummy(kind);
            return p != null && !p.GetComponent<TestDummy>().Disabled;
        }

        /// <summary>Switches a dummy on (back home at full health) or off.</summary>
        public static void SetDummyEnabled(DummyKind kind, bool on)
        {
            Player p = Dummy(kind);
            if (p == null) { return; }
            TestDummy td = p.GetComponent<TestDummy>();
            // Asking for the current state again does nothing.
            if (td.Disabled == !on) { return; }
            td.Disabled = !on;
            if (on)
            {
                // The object is reactivated before health and position are set.
                p.gameObject.SetActive(true);
                p.data.isPlaying = true;
                p.data.health = p.data.maxHealth;
                Teleport(p, td.Home);
            }
            else
            {
                // Out of play and out of sight.
                p.data.isPlaying = false;
                // isPlaying is cleared before the object is deactivated.
                p.gameObject.SetActive(false);
            }
        }

        private static IEnumerator WakeProp(GameObject go)
        {
            // After five frames every non-static body is made dynamic, simulated and given gravity
            // 1. A prop destroyed in the meantime is skipped.
            for (int i = 0; i < 5; i++) { yield return null; } // wait a few frames
            if (go == null) { yield break; }
            foreach (Rigidbody2D b in go.GetComponentsInChildren<Rigidbody2D>())
            {
                if (b.bodyType == RigidbodyType2D.Static) { continue; }
                b.isKinematic = false;
                b.simulated = true;
                b.gravityScale = 1f;
            }
        }

        /// <summary>Back to the starting state: removes every loose prop and respawns the enabled catalog ones.</summary>
        public static void ResetProps()
        {
            if (!Active || map == null) { return; }
            foreach (GameObject go in props) { DestroyProp(go); }
            props.Clear();
            propByName.Clear();
            // Any loose dynamic prop that isn't one of ours (another mod's spawn, or a copy a card made).
            foreach (Rigidbody2D b in map.GetComponentsInChildren<Rigidbody2D>(true))
            {
                // Skips the floor, anything on a player, and static bodies.
                if (b == null || b.gameObject == floor || b.GetComponentInParent<Player>() != null || b.bodyType == RigidbodyType2D.Static) { continue; }
                DestroyProp(b.gameObject);
            }
            SpawnProps();
        }

        private static void DestroyProp(GameObject go)
        {
            if (go == null) { return; }
            PhotonView view = go.GetComponent<PhotonView>();
            // PhotonNetwork.Destroy is used only for views this client owns. Anything else is
            // destroyed locally.
            if (view != null && view.IsMine) { PhotonNetwork.Destroy(go); } else { UnityEngine.Object.Destroy(go); }
        }

        /// <summary>Removes every bullet and bullet-ish prop currently in flight.</summary>
        public static void ClearBullets()
        {
            // ProjectileHit is the shared component on bullets; MapTransition's own list
            // catches any leftovers.
            foreach (ProjectileHit hit in UnityEngine.Object.FindObjectsOfType<ProjectileHit>())
            {
                if (hit != null) { UnityEngine.Object.Destroy(hit.gameObject); }
            }
            MapTransition.instance?.ClearObjects();
        }

        /// <summary>Bring everything back to the starting state: bullets, props, alive and
        /// healthy, and at your feet (dummies at their stations).</summary>
        public static void ResetEverything()
        {
            ClearBullets();
            ResetProps();
            // Copied to a list so the loop doesn't run over the live player list.
            foreach (Player p in PlayerManager.instance.players.ToList())
            {
                // Dead players are skipped, and so are deactivated ones, so a switched-off dummy
                // stays off.
                if (p == null || p.data.dead || !p.gameObject.activeSelf) { continue; }
                p.data.health = p.data.maxHealth;
                TestDummy td = p.GetComponent<TestDummy>();
                // Every human goes to the same PlayerSpawn.
                Teleport(p, td != null ? td.Home : PlayerSpawn);
                if (td != null) { td.ResetStats(); }
            }
            DamageLog.Clear();
        }

        // ---------------------------------------------------------------------------
        // Tools
        // ---------------------------------------------------------------------------

        /// <summary>Scales the game's base time rate.</summary>
        public static void SetTimeScale(float scale)
        {
            TimeScale = scale;
            if (TimeHandler.instance == null) { return; }
            // The game's own rate is captured once, and every scale multiplies that rate. Scales
            // don't compound: with a base of 1, 0.5 then 2 gives 2, not 1. Without a TimeHandler,
            // only TimeScale is stored.
            if (defaultBaseTimeScale < 0f) { defaultBaseTimeScale = TimeHandler.instance.baseTimeScale; }
            TimeHandler.instance.baseTimeScale = defaultBaseTimeScale * scale;
        }

        private static float defaultBaseTimeScale = -1f;

        // ---------------------------------------------------------------------------
        // Player assignment
        // ---------------------------------------------------------------------------

        private static float lastJoinAt = -10f;

        /// <summary>
        /// Starts at -10 so the 0.5 s join cooldown doesn't block the first join.
        /// </summary>
        internal static void OnPlayerAdded(Player player)
        {
            if (!Active || player == null) { return; }
            TestDummy dummy = player.GetComponent<TestDummy>();
            Teleport(player, dummy != null ? dummy.Home : PlayerSpawn);
            bool firstHuman = dummy == null && !player.data.input.controlledElseWhere;
            // Every local human is moved to team 0 and colour 0, opposite the dummies on team 1.
            if (firstHuman && player.teamID != 0) { player.AssignTeamID(0); player.AssignColorID(0); }
            // Dummies are requested once per Open, when the first human arrives.
            if (firstHuman && !dummiesRequested)
            {
                dummiesRequested = true;
                CustomCardsPlugin.Instance.StartCoroutine(SpawnDummies());
            }
        }

        private static IEnumerator SpawnDummies()
        {
            // Each kind is spawned only if it is missing, so repeated calls don't add duplicates.
            yield return new WaitForSecondsRealtime(0.5f);
            if (Dummy(DummyKind.Target) == null) { yield return SpawnDummy(DummyKind.Target); }
            if (Dummy(DummyKind.Shooter) == null) { yield return SpawnDummy(DummyKind.Shooter); }
        }

        /// <summary>
        /// Lets more human players join while the test map is open: Space joins a
        /// keyboard player if nobody has the keyboard yet, and a face button on a
        /// pad nobody uses joins that pad.
        /// </summary>
        internal static void HandleJoining()
        {
            PlayerAssigner pa = PlayerAssigner.instance;
            if (pa == null || DevConsole.isTyping || GameManager.lockInput) { return; }
            // The cooldown uses unscaled time so TimeScale doesn't change it. Dummies count toward
            // maxPlayers.
            if (Time.unscaledTime - lastJoinAt < 0.5f || PlayerManager.instance.players.Count >= pa.maxPlayers) { return; } // one join per press
            List<Player> humans = PlayerManager.instance.players.Where(p => p != null && p.data.playerActions != null && !p.data.input.controlledElseWhere).ToList();
            // Keyboard comes first, if nobody has it yet.
            if (Input.GetKey(KeyCode.Space) && !humans.Any(p => p.data.playerActions.Device == null))
            {
                lastJoinAt = Time.unscaledTime;
                pa.StartCoroutine(pa.CreatePlayer(null, false));
                return;
            }
            foreach (InputDevice device in InputManager.ActiveDevices)
            {
                if ((device.Action1.WasPressed || device.Action2.WasPressed || device.Action3.WasPressed || device.Action4.WasPressed)
                    && !humans.Any(p => p.data.playerActions.Device == device))
                {
                    lastJoinAt = Time.unscaledTime;
                    // At most one join per frame.
                    pa.StartCoroutine(pa.CreatePlayer(device, false));
                    return;
                }
            }
        }

        /// <summary>Spawns any dummy that is missing.</summary>
        public static void RespawnMissingDummies()
        {
            if (!Active) { return; }
            CustomCardsPlugin.Instance.StartCoroutine(SpawnDummies());
        }

        private static IEnumerator SpawnDummy(DummyKind kind)
        {
            if (!Active) { yield break; }
            int before = PlayerManager.instance.players.Count;
            yield return PlayerAssigner.instance.CreatePlayer(null, true);
            // If CreatePlayer added nothing, for example because the player limit was reached, no
            // dummy is set up.
            if (PlayerManager.instance.players.Count <= before)
            {
                CustomCardsPlugin.Log.LogWarning("Test map: couldn't create a dummy (player limit?).");
                yield break;
            }
            // Assumes the new player was appended last.
            Player p = PlayerManager.instance.players.Last();
            StripAI(p);
            PlayerAPI api = p.GetComponent<PlayerAPI>();
            // PlayerAPI survives StripAI and is only disabled.
            if (api != null) { api.enabled = false; }
            p.AssignTeamID(1);
            p.AssignColorID(kind == DummyKind.Target ? 1 : 3);
            TestDummy td = p.gameObject.AddComponent<TestDummy>();
            td.Kind = kind;
            td.Home = kind == DummyKind.Target ? TargetSpawn : ShooterSpawn;
            // After one frame the dummy is put at its station, even if it was placed elsewhere
            // when it was added.
            yield return null; // wait a frame
            Teleport(p, td.Home);
        }

        private static void StripAI(Player p)
        {
            foreach (MonoBehaviour mb in p.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb == null) { continue; }
                Type t = mb.GetType();
                if (t == typeof(PlayerAPI)) { continue; }
                // Case-sensitive substring match on the type name or namespace. Destroy takes
                // effect at the end of the frame.
                if (t.Name.Contains("AI") || (t.Namespace != null && t.Namespace.Contains("AI"))) { UnityEngine.Object.Destroy(mb); }
            }
        }

        public static void Teleport(Player p, Vector3 pos)
        {
            if (p == null) { return; }
            p.transform.position = pos;
            // Zeroes the private "velocity" field so the player doesn't keep its old momentum.
            if (p.data.playerVel != null) { Velocity(p.data.playerVel) = Vector2.zero; }
            PlayerCollision col = p.GetComponent<PlayerCollision>();
            // PlayerCollision is told to ignore walls for two frames after the move.
            if (col != null) { col.IgnoreWallForFrames(2); }
        }

        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> Velocity = AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");
    }

    /// <summary>While the test map is open, the first level is always loaded instead
    /// of a random one.</summary>
    [HarmonyPatch(typeof(MapManager), "GetRandomMap")]
    internal static class TestMapPickLevel
    {
        private static bool Prefix(MapManager __instance, ref string __result)
        {
            // Falls through to the normal random pick when inactive or when there are no levels.
            if (!TestMap.Active || __instance.levels == null || __instance.levels.Length == 0) { return true; }
            __result = __instance.levels[0];
            return false;
        }
    }
}
