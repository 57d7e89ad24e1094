/*
 * Draws the sandbox control panel for the test map with Unity's immediate-mode GUI, but only while
 * TestMap.Active. It has two draggable windows: a tabbed panel for cards, dummies, objects and
 * tools, and a damage log. It also draws floating damage numbers and dummy nameplates in world
 * space. OnGUI records whether the mouse is over either window, and the next Update turns that and
 * keyboard focus into an input lock in Unbound.lockInputBools, so typing or clicking in the panel
 * doesn't move the player. The card list is cached from CardManager.cards and rebuilt at most
 * every 5 seconds, and card removals set busyUntil so card buttons stay disabled briefly.
 */
using System.Collections.Generic;
using UnityEngine;
using ModdingUtils.Utils;
using ModdingUtils.Extensions;
using Photon.Pun;
using CustomCards.Effects;
using UnboundLib;
using UnboundLib.Utils;
using System.Linq;

namespace CustomCards.Testing
{
    using Cards = ModdingUtils.Utils.Cards;

    public class TestMapUI : MonoBehaviour
    {
        /// <summary>
        /// Key under which this panel's input lock is stored in Unbound.lockInputBools; Update
        /// rewrites that entry every frame while the test map is active.
        /// </summary>
        public const string LockKey = "CustomCards_TestMap";

        private bool visible = true;
        private Rect mainRect = new Rect(15, 110, 450, 820);
        /// <summary>
        /// An x of -1 is a marker: OnGUI replaces any negative x with a right-aligned position once
        /// the scaled screen width is known.
        /// </summary>
        private Rect logRect = new Rect(-1, 110, 500, 600);
        private Vector2 cardScroll;
        private Vector2 loadoutScroll;
        private Vector2 logScroll;
        private Vector2 statsScroll;
        private string search = "";
        /// <summary>
        /// Index into Tabs; DrawMain maps 0 to Cards, 1 to Dummies, 2 to Objects and anything else
        /// to Tools.
        /// </summary>
        private int tab = 0;
        /// <summary>
        /// Index into Targets (0 you, 1 target dummy, 2 shooter dummy), shared by the Cards and
        /// Tools toolbars so a choice in one carries to the other.
        /// </summary>
        private int targetIndex;
        /// <summary>
        /// Time.time until which card add and remove buttons are disabled after a removal.
        /// </summary>
        private float busyUntil;
        /// <summary>
        /// GUI scale from screen height, set in OnGUI; ToGui divides screen coordinates by it so
        /// world text lines up with the scaled GUI.
        /// </summary>
        private float scale = 1f;
        /// <summary>
        /// Written by OnGUI and read by the next Update to decide the input lock.
        /// </summary>
        private bool mouseOver;

        /// <summary>
        /// Together with cards starting null, this makes the first RefreshCards call build the
        /// list.
        /// </summary>
        private float cardsRefreshedAt = -100f;
        private List<CardInfo> cards;
        // Mod category of each card.
        private Dictionary<CardInfo, string> categories;

        private static readonly string[] Tabs = { "Cards", "Dummies", "Objects", "Tools" };
        private static readonly string[] Targets = { "You", "Target dummy", "Shooter dummy" };
        /// <summary>
        /// Parallel to SpeedNames by index; index 2 (1×) is the toolbar fallback when the current
        /// time scale matches no entry.
        /// </summary>
        private static readonly float[] Speeds = { 0.25f, 0.5f, 1f, 1.5f };
        private static readonly string[] SpeedNames = { "0.25×", "0.5×", "1×", "1.5×" };

        /// <summary>
        /// Always one of modNames; DrawCardsTab falls back to AllMods if a refresh drops the chosen
        /// category.
        /// </summary>
        private string modFilter = AllMods;
        private string[] modNames = { AllMods };
        private const string AllMods = "All mods";
        /// <summary>
        /// Seconds a floating number lives; it fades linearly over this span and is then removed.
        /// </summary>
        private const float NumberLifetime = 1.2f;

        private void Update()
        {
            // Outside the test map only mouseOver is cleared; the lock entry is left as it is.
            if (!TestMap.Active) { mouseOver = false; return; }
            if (Input.GetKeyDown(KeyCode.F2)) visible = !visible;
            // The player controls are off while the mouse is over the panel or a field is focused.
            Unbound.lockInputBools[LockKey] = visible && (mouseOver || GUIUtility.keyboardControl != 0);
        }

        /// <summary>
        /// Called once or more per frame, once for each GUI event, so all layout here is rebuilt
        /// every call.
        /// </summary>
        private void OnGUI()
        {
            if (!TestMap.Active) return;

            // Styles are built here rather than in Awake because GUI.skin can only be read inside
            // OnGUI.
            InitStyles();
            // Everything is laid out in a 1080-tall virtual space: a 1440-pixel screen gives scale
            // 1.333, a 720-pixel one gives 0.667, and anything under 540 is clamped to 0.5.
            scale = Mathf.Max(0.5f, Screen.height / 1080f);
            GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1));
            // Screen width in scaled units, e.g. 2560 pixels at scale 1.333 gives 1920.
            float w = Screen.width / scale;

            // World text is drawn first and even when the panel is hidden, so the windows sit on
            // top of it.
            DrawWorldText();

            if (!visible)
            {
                GUI.Label(new Rect(10, 8, 400, 24), "F2: show test map panel", small);
                mouseOver = false;
                return;
            }

            // For example, with w = 1920 the log window lands at x = 1920 - 500 - 15 = 1405.
            if (logRect.x < 0) logRect.x = w - logRect.width - 15;
            // The window ids 73001 and 73002 must differ from each other and from any other
            // GUI.Window id drawn in the same frame.
            mainRect = GUI.Window(73001, mainRect, DrawMain, "TEST MAP   (F2 hides)");
            logRect = GUI.Window(73002, logRect, DrawLog, "DAMAGE LOG");

            Vector2 mouse = Event.current.mousePosition;
            mouseOver = mainRect.Contains(mouse) || logRect.Contains(mouse);
            // Clicking outside the windows or pressing Escape drops text-field focus, which lets
            // Update release the input lock.
            if (Event.current.type == EventType.MouseDown && !mouseOver) GUIUtility.keyboardControl = 0;
            if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape)
                GUIUtility.keyboardControl = 0;
        }

        private GUIStyle small;
        private GUIStyle smallDim;
        private GUIStyle bold;
        private GUIStyle richButton;
        private GUIStyle worldNumber;
        private GUIStyle worldLabel;
        private GUIStyle shadow;

        /// <summary>
        /// Builds the styles only once, guarded by small being null; shadow and worldNumber get
        /// their text colour overwritten every time DrawWorldText draws a number.
        /// </summary>
        private void InitStyles()
        {
            if (small != null) return;

            small = new GUIStyle(GUI.skin.label) { fontSize = 13, wordWrap = true, richText = true };
            smallDim = new GUIStyle(small) { normal = { textColor = new Color(0.7f, 0.75f, 0.8f) } };
            bold = new GUIStyle(small) { fontStyle = FontStyle.Bold, fontSize = 14 };
            richButton = new GUIStyle(GUI.skin.button) { richText = true, alignment = TextAnchor.MiddleLeft, fontSize = 13 };
            worldNumber = new GUIStyle(GUI.skin.label) { fontSize = 24, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter, richText = false };
            worldLabel = new GUIStyle(GUI.skin.label) { fontSize = 14, alignment = TextAnchor.UpperCenter, richText = true };
            shadow = new GUIStyle(worldNumber) { normal = { textColor = Color.black } };
        }

        /// <summary>
        /// Window callback for the main panel; DragWindow comes last so the controls get mouse
        /// events first, and its 22-unit strip covers the title bar.
        /// </summary>
        private void DrawMain(int id)
        {
            tab = GUILayout.Toolbar(tab, Tabs);
            GUILayout.Space(4);

            switch (tab)
            {
                case 0: DrawCardsTab(); break;
                case 1: DrawDummiesTab(); break;
                case 2: DrawObjectsTab(); break;
                default: DrawToolsTab(); break;
            }

            GUI.DragWindow(new Rect(0, 0, 10000, 22));
        }

        /// <summary>
        /// Returns null when the human hasn't joined or the chosen dummy is missing; targetIndex 1
        /// means the target dummy and any other non-zero value means the shooter.
        /// </summary>
        private Player SelectedPlayer()
        {
            if (targetIndex == 0) return TestMap.Human;
            return TestMap.Dummy(targetIndex == 1 ? DummyKind.Target : DummyKind.Shooter);
        }

        // ---------------------------------------------------------------- Cards tab

        private void DrawCardsTab()
        {
            // The buttons below are still drawn when there is no target, only disabled, so the
            // layout stays the same.
            GUILayout.Label("Give cards to:", small);
            targetIndex = GUILayout.Toolbar(targetIndex, Targets);

            Player target = SelectedPlayer();
            if (target == null)
            {
                GUILayout.Label(targetIndex == 0
                    ? "<color=#ffcc66>Press jump (or any controller button) to join first.</color>"
                    : "<color=#ffcc66>That dummy isn't here. Dummies tab → Respawn missing dummies.</color>", small);
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("Search", small, GUILayout.Width(50));
            search = GUILayout.TextField(search);
            if (GUILayout.Button("×", GUILayout.Width(24)))
            {
                search = "";
                // Focus is cleared so the field shows the emptied text at once and the input lock
                // can release.
                GUIUtility.keyboardControl = 0;
            }
            GUILayout.EndHorizontal();

            // Refreshed before the mod grid is drawn so modNames and categories are current for
            // this frame.
            RefreshCards();

            int modIdx = System.Array.IndexOf(modNames, modFilter);
            if (modIdx < 0) { modIdx = 0; modFilter = AllMods; }
            // The grid has at most 3 columns, so 5 mod names wrap onto 2 rows.
            int modPick = GUILayout.SelectionGrid(modIdx, modNames, Mathf.Min(3, modNames.Length));
            modFilter = modNames[modPick];

            // Matching is a case-insensitive substring test on cardName, so "bo" matches "Bounce".
            string f = search.Trim().ToLower();
            // The list is 20 units shorter when the mod grid wraps onto more than one row.
            cardScroll = GUILayout.BeginScrollView(cardScroll, GUILayout.Height(modNames.Length > 3 ? 290 : 310));
            foreach (CardInfo card in cards)
            {
                if (f.Length > 0 && !card.cardName.ToLower().Contains(f)) continue;
                // A card missing from categories gets a null category, so it shows no mod name and
                // is hidden by any specific mod filter.
                categories.TryGetValue(card, out string category);
                if (modFilter != AllMods && category != modFilter) continue;
                string label = $"{card.cardName}   <size=11><color=#8fa0b0>{card.rarity} · {category}</color></size>";
                GUI.enabled = target != null && Time.time >= busyUntil;
                if (GUILayout.Button(label, richButton)) AddCard(target, card);
                GUI.enabled = true;
            }
            GUILayout.EndScrollView();

            GUILayout.Space(6);
            // Reads the target's live currentCards list, so loadout changes made elsewhere show at
            // once; an empty list stands in when there is no target.
            List<CardInfo> loadout = target != null ? target.data.currentCards : new List<CardInfo>();
            GUILayout.Label($"Loadout ({loadout.Count} cards)" + (Time.time < busyUntil ? "  <color=#8fa0b0>updating…</color>" : ""), bold);
            loadoutScroll = GUILayout.BeginScrollView(loadoutScroll, GUILayout.Height(230));
            for (int i = 0; i < loadout.Count; i++)
            {
                CardInfo card = loadout[i];
                // Null entries are skipped, but the label and RemoveCard keep the real list index,
                // so removal hits the right slot.
                if (card == null) continue;
                GUILayout.BeginHorizontal();
                GUILayout.Label($"{i + 1}. {card.cardName}", small);
                GUI.enabled = Time.time >= busyUntil;
                if (GUILayout.Button("Remove", GUILayout.Width(70))) RemoveCard(target, i);
                GUI.enabled = true;
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
            GUI.enabled = target != null && loadout.Count > 0 && Time.time >= busyUntil;
            if (GUILayout.Button("Remove all cards")) RemoveAll(target);
            GUI.enabled = true;

            GUILayout.Label("<color=#8fa0b0>Sandbox chat still works too: press Enter, type a card name, then shoot the card.</color>", small);
        }

        /// <summary>
        /// Rebuilds the card list, categories and mod names from CardManager.cards, at most once
        /// every 5 seconds.
        /// </summary>
        private void RefreshCards()
        {
            if (cards != null && Time.time - cardsRefreshedAt < 5f) return;
            cardsRefreshedAt = Time.time;

            categories = new Dictionary<CardInfo, string>();
            foreach (var kvp in CardManager.cards)
            {
                CardInfo info = kvp.Value?.cardInfo;
                // When the same CardInfo appears under several entries, the first category seen
                // wins.
                if (info != null && !categories.ContainsKey(info))
                    categories[info] = kvp.Value.category;
            }
            cards = categories.Keys.Where(c => c != null).OrderBy(c => c.cardName).ToList();
            // "Vanilla" sorts under the empty string so it comes right after "All mods"; for
            // example Vanilla, Zeta and Alpha give All mods, Vanilla, Alpha, Zeta.
            modNames = new[] { AllMods }.Concat(
                categories.Values.Where(v => !string.IsNullOrEmpty(v))
                    .Distinct().OrderBy(v => v == "Vanilla" ? "" : v)).ToArray();
        }

        // ---------------------------------------------------------------- Objects / Dummies

        private void DrawObjectsTab()
        {
            // Toggle returns its current state every frame, so SetPropEnabled is called only when
            // the state actually changes.
            GUILayout.Label("Physics objects", bold);
            foreach (string prop in TestMap.PropList)
            {
                bool on = TestMap.IsPropEnabled(prop);
                bool toggled = GUILayout.Toggle(on, " " + TestMap.PropLabel(prop));
                if (toggled != on) TestMap.SetPropEnabled(prop, toggled);
            }
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Enable all"))
                foreach (string p in new List<string>(TestMap.PropList)) TestMap.SetPropEnabled(p, true);
            if (GUILayout.Button("Disable all"))
                foreach (string p in new List<string>(TestMap.PropList)) TestMap.SetPropEnabled(p, false);
            GUILayout.EndHorizontal();
            GUILayout.Label("<color=#8fa0b0>Turning one back on spawns a fresh copy in its spot. Leftover debris goes away with Tools → Reset physics objects.</color>", small);

            GUILayout.Space(10);
            GUILayout.Label("Dummies", bold);
            foreach (DummyKind kind in new[] { DummyKind.Target, DummyKind.Shooter })
            {
                Player dummy = TestMap.Dummy(kind);
                // The leading space pads the toggle label; Trim strips it again for the
                // missing-dummy message.
                string name = kind == DummyKind.Target ? " Target dummy" : " Shooter dummy";
                if (dummy == null)
                {
                    GUILayout.Label($"<color=#ffcc66>{name.Trim()} missing (Dummies tab → Respawn)</color>", small);
                    continue;
                }
                bool on = TestMap.IsDummyEnabled(kind);
                bool toggled = GUILayout.Toggle(on, name);
                if (toggled != on) TestMap.SetDummyEnabled(kind, toggled);
            }
            GUILayout.Label("<color=#8fa0b0>A disabled dummy is hidden and out of play: bullets pass through and cards like One Man Army don't count it.</color>", small);
        }

        /// <summary>
        /// Unlike the removals, adding a card doesn't start a busy period.
        /// </summary>
        private void AddCard(Player target, CardInfo card)
        {
            if (target == null || card == null) return;
            Cards.instance.AddCardToPlayer(target, card, false, "", 0f, 0f, true);
        }

        private void RemoveCard(Player target, int index)
        {
            if (target == null) return;
            // Reversible effects on the player are cleared before the card is removed, then card
            // buttons are disabled for 0.5 s.
            CustomEffects.ClearAllReversibleEffects(target.gameObject);
            Cards.instance.RemoveCardFromPlayer(target, index, true);
            busyUntil = Time.time + 0.5f;
        }

        /// <summary>
        /// There is no null check here; the only caller's button is disabled when there is no
        /// target.
        /// </summary>
        private void RemoveAll(Player target)
        {
            CustomEffects.ClearAllReversibleEffects(target.gameObject);
            Cards.instance.RemoveAllCardsFromPlayer(target, true);
            busyUntil = Time.time + 0.3f;
        }

        // ---------------------------------------------------------------- Dummies tab

        private void DrawDummiesTab()
        {
            // These toggles write straight into TestMap's shared settings each frame.
            TestMap.DummiesImmortal = GUILayout.Toggle(TestMap.DummiesImmortal, " Immortal (lethal hits refill HP instead of killing)");
            TestMap.DummiesAutoHeal = GUILayout.Toggle(TestMap.DummiesAutoHeal, " Auto-heal 2.5s after the last hit");
            TestMap.DummiesWalkBack = GUILayout.Toggle(TestMap.DummiesWalkBack, " Walk back to their spot after being knocked away");
            GUILayout.Label("<color=#8fa0b0>Turn immortality off to test kill effects (Detonater, Bloodthirsty). The sandbox revives them after 2.5s.</color>", small);

            GUILayout.Space(8);
            DrawDummy(TestMap.Dummy(DummyKind.Target));
            GUILayout.Space(8);
            Player shooter = TestMap.Dummy(DummyKind.Shooter);
            DrawDummy(shooter);

            if (shooter != null)
            {
                TestMap.ShooterFiring = GUILayout.Toggle(TestMap.ShooterFiring, " Shooting at you");
                GUILayout.BeginHorizontal();
                GUILayout.Label($"Fires every {TestMap.ShooterInterval:0.0#}s", small, GUILayout.Width(150));
                // Steps are 0.5 s above 1 s and 0.1 s otherwise, with a floor of 0.1: 1.5 goes to
                // 1.0, and 1.0 goes to 0.9.
                if (GUILayout.Button("−", GUILayout.Width(30))) TestMap.ShooterInterval = Mathf.Max(0.1f, TestMap.ShooterInterval - (TestMap.ShooterInterval > 1 ? 0.5f : 0.1f));
                // Steps are 0.5 s from 1 s up and 0.1 s below, capped at 5: 0.9 goes to 1.0, and
                // 1.0 goes to 1.5.
                if (GUILayout.Button("+", GUILayout.Width(30))) TestMap.ShooterInterval = Mathf.Min(5f, TestMap.ShooterInterval + (TestMap.ShooterInterval >= 1 ? 0.5f : 0.1f));
                GUILayout.EndHorizontal();

                // Multiplier on the gun base (bullets hit for 55 x damage).
                Gun gun = shooter.data.weaponHandler.gun;
                GUILayout.BeginHorizontal();
                // Shown as 55 × damage, so a multiplier of 2 reads 110.
                GUILayout.Label($"Bullet damage {gun.damage * 55f:0.#}", small, GUILayout.Width(150));
                if (GUILayout.Button("÷2", GUILayout.Width(36))) gun.damage *= 0.5f;
                if (GUILayout.Button("×2", GUILayout.Width(36))) gun.damage *= 2f;
                // Resets the multiplier to 1, which shows as 55.
                if (GUILayout.Button("55", GUILayout.Width(36))) gun.damage = 1f;
                GUILayout.EndHorizontal();
                GUILayout.Label("<color=#8fa0b0>Give the shooter cards from the Cards tab to test what they do to you.</color>", small);
            }

            GUILayout.Space(10);
            if (GUILayout.Button("Respawn missing dummies")) TestMap.RespawnMissingDummies();
            if (GUILayout.Button("Send dummies back to their spots"))
                foreach (DummyKind kind in new[] { DummyKind.Target, DummyKind.Shooter })
                {
                    Player d = TestMap.Dummy(kind);
                    // Each dummy's TestDummy component supplies the home position it is sent back
                    // to.
                    if (d != null) TestMap.Teleport(d, d.GetComponent<TestDummy>().Home);
                }
        }

        /// <summary>
        /// Shows one dummy's name, live stats, max-HP presets and a stats reset, or a notice when
        /// the dummy is missing.
        /// </summary>
        private void DrawDummy(Player p)
        {
            if (p == null)
            {
                GUILayout.Label("<color=#ffcc66>(dummy missing)</color>", small);
                return;
            }
            TestDummy d = p.GetComponent<TestDummy>();
            GUILayout.Label(d.Name, bold);
            // The stats line is replaced while the dummy is dead, since it is revived after a
            // delay.
            string hp = p.data.dead ? "Dead (reviving…)" : $"HP {p.data.health:0.#} / {p.data.maxHealth:0.#}    DPS (3s) {d.Dps:0.#}\n"
                + $"Total {d.TotalDamage:0.#} over {d.Hits} hits    Biggest hit {d.BiggestHit:0.#}";
            GUILayout.Label(hp, small);
            GUILayout.BeginHorizontal();
            GUILayout.Label("Max HP", small, GUILayout.Width(55));
            foreach (float hpv in new[] { 100f, 250f, 500f, 1000f })
                if (GUILayout.Button(hpv.ToString("0"), GUILayout.Width(50)))
                {
                    // Current health is set along with the maximum so the dummy starts the new
                    // range at full HP.
                    p.data.maxHealth = hpv;
                    p.data.health = hpv;
                }
            if (GUILayout.Button("Reset stats")) d.ResetStats();
            GUILayout.EndHorizontal();
        }

        // ---------------------------------------------------------------- Tools tab

        private void DrawToolsTab()
        {
            if (GUILayout.Button("Reset physics objects")) TestMap.ResetProps();
            if (GUILayout.Button("Clear bullets and lingering effects")) TestMap.ClearBullets();
            if (GUILayout.Button("Reset everything (props, bullets, HP, positions, log)")) TestMap.ResetEverything();
            // Places the Treasure map marker on demand.
            if (GUILayout.Button("Place Treasure map X (normally happens each round)")) TreasureMap.PlaceNow();

            GUILayout.Space(8);
            GUILayout.Label("You", bold);
            TestMap.GodMode = GUILayout.Toggle(TestMap.GodMode, " God mode (lethal hits refill your HP)");
            GUILayout.BeginHorizontal();
            Player human = TestMap.Human;
            GUI.enabled = human != null;
            // Each action also checks human for null, on top of the buttons being disabled.
            if (GUILayout.Button("Heal to full") && human != null) human.data.health = human.data.maxHealth;
            if (GUILayout.Button("Back to spawn") && human != null) TestMap.Teleport(human, TestMap.PlayerSpawn);
            if (GUILayout.Button("Refill block") && human != null) human.data.block.ResetCD(false);
            GUI.enabled = true;
            GUILayout.EndHorizontal();

            GUILayout.Space(8);
            GUILayout.Label("Game speed", bold);
            // The match is exact; if TestMap.TimeScale is in no slot, the toolbar shows 1×, and
            // the comparison below at once sets the time scale to 1.
            int speedIndex = System.Array.IndexOf(Speeds, TestMap.TimeScale);
            int picked = GUILayout.Toolbar(speedIndex < 0 ? 2 : speedIndex, SpeedNames);
            if (Speeds[picked] != TestMap.TimeScale) TestMap.SetTimeScale(Speeds[picked]);
            GUILayout.Label("<color=#8fa0b0>Slows players and bullets; boxes still fall at normal speed.</color>", small);

            GUILayout.Space(8);
            GUILayout.Label("Stats of:", bold);
            // Same targetIndex as the Cards tab, so the stats follow whoever gets cards.
            targetIndex = GUILayout.Toolbar(targetIndex, Targets);
            statsScroll = GUILayout.BeginScrollView(statsScroll, GUILayout.Height(330));
            GUILayout.Label(StatsText(SelectedPlayer()), small);
            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Builds a multi-line text summary of a player's health, gun, ammo, block and movement
        /// stats and current card names.
        /// </summary>
        private static string StatsText(Player p)
        {
            if (p == null) return "(not here)";
            CharacterData d = p.data;
            Gun gun = d.weaponHandler.gun;
            GunAmmo ammo = gun.GetComponentInChildren<GunAmmo>();
            CharacterStatModifiers s = d.stats;
            // For example, reloadTime 2, reloadTimeAdd 0.5 and reloadTimeMultiplier 0.5 give 1.25
            // s; with no GunAmmo it shows 0.
            float reload = ammo != null ? (ammo.reloadTime + ammo.reloadTimeAdd) * ammo.reloadTimeMultiplier : 0f;
            return $"HP  {d.health:0.#} / {d.maxHealth:0.#}    regen {d.healthHandler.regeneration:0.#}/s\n"
                + $"Bullet damage  {gun.damage * 55f:0.#}  (×{gun.damage:0.##})\n"
                + $"Bullets per shot  {gun.numberOfProjectiles}    bounces {gun.reflects}\n"
                + $"Attack speed  {gun.attackSpeed:0.###}s  (lower = faster)\n"
                + $"Bullet speed  ×{gun.projectileSpeed:0.##}    sim speed ×{gun.projectielSimulatonSpeed:0.##}\n"
                + $"Ammo  {(ammo != null ? ammo.maxAmmo : 0)}    reload {reload:0.##}s\n"
                + $"Block cooldown  {d.block.cooldown:0.##}s\n"
                + $"Move speed  ×{s.movementSpeed:0.##}    jump ×{s.jump:0.##}    extra jumps {s.numberOfJumps}\n"
                + $"Lifesteal  {s.lifeSteal:0.##}    size ×{s.sizeMultiplier:0.##}\n\n"
                + "Cards: " + string.Join(", ", d.currentCards.Where(c => c != null).Select(c => c.cardName));
        }

        // ---------------------------------------------------------------- Damage log

        private bool logOnlyDummies;

        /// <summary>
        /// Window callback listing DamageLog.Records in stored order, each with its steps and a
        /// result line.
        /// </summary>
        private void DrawLog(int id)
        {
            GUILayout.BeginHorizontal();
            logOnlyDummies = GUILayout.Toggle(logOnlyDummies, " Only hits on dummies");
            if (GUILayout.Button("Clear", GUILayout.Width(60))) DamageLog.Records.Clear();
            GUILayout.EndHorizontal();

            logScroll = GUILayout.BeginScrollView(logScroll);
            int shown = 0;
            foreach (DamageRecord r in DamageLog.Records)
            {
                // A hit counts as on a dummy when the victim has a TestDummy component.
                bool onDummy = r.victim != null && r.victim.GetComponent<TestDummy>() != null;
                if (logOnlyDummies && !onDummy) continue;
                shown++;

                // The age is worked out each time the window is drawn, so it keeps growing while
                // the window is open.
                GUILayout.Label($"{r.source}: {NameOf(r.attacker)} → {NameOf(r.victim)}   <color=#8fa0b0>{Time.time - r.time:0.0}s ago</color>", bold);
                foreach (string step in r.steps) GUILayout.Label("    " + step, small);
                // A negative applied amount marks damage spread over time; for a refilled lethal
                // hit, HP after shows as 0, e.g. "HP 40 → 0 (−60 of 100 max)".
                string result = r.blocked
                    ? "<color=#66ccff>Blocked: no damage</color>"
                    : r.applied < 0
                        ? $"<color=#b0ff66>Spread over time: {r.current:0.#} total (shows as separate ticks)</color>"
                        : $"<color=#ff7766>HP {r.hpBefore:0.#} → {(r.refilled ? 0 : r.hpAfter):0.#}  (−{r.applied:0.#} of {r.maxHp:0} max)</color>"
                          + (r.refilled ? "\n    <color=#ffd633>Lethal: refilled to full (immortal)</color>" : "");
                GUILayout.Label("    " + result, small);
                GUILayout.Space(6);
            }
            // The placeholder also appears when the dummy filter hides every record.
            if (shown == 0) GUILayout.Label("No hits yet. Shoot a dummy!", smallDim);
            GUILayout.EndScrollView();
            GUI.DragWindow(new Rect(0, 0, 10000, 22));
        }

        /// <summary>
        /// Checks in order: a dummy's own name, then a copy's master via DoublingCherry.MasterOf,
        /// then you or a player number shown 1-based from playerID.
        /// </summary>
        private static string NameOf(Player p)
        {
            if (p == null) return "?";
            TestDummy d = p.GetComponent<TestDummy>();
            if (d != null) return d.Name;
            Player parent = DoublingCherry.MasterOf(p);
            if (parent != null) return parent == TestMap.Human ? "Your copy" : "Copy of player " + (parent.playerID + 1);
            return p == TestMap.Human ? "You" : "Player " + (p.playerID + 1);
        }

        // ---------------------------------------------------------------- World text

        private void DrawWorldText()
        {
            // Without a main camera, neither the floating numbers nor the nameplates are drawn.
            Camera cam = MainCam.instance != null ? MainCam.instance.cam : null;
            if (cam == null) return;

            // Goes backwards so RemoveAt doesn't skip the entry that slides into the freed index.
            for (int i = DamageLog.Numbers.Count - 1; i >= 0; i--)
            {
                DamageLog.FloatingNumber n = DamageLog.Numbers[i];
                float age = Time.time - n.born;
                if (age > NumberLifetime) { DamageLog.Numbers.RemoveAt(i); continue; }
                // Numbers rise 1.5 world units per second, so at 0.6 s a number sits 0.9 units
                // above where it spawned.
                Vector2 g = ToGui(cam, n.pos + Vector3.up * (age * 1.5f));
                Rect r = new Rect(g.x - 100, g.y - 15, 200, 30);
                // Opacity falls linearly, e.g. 0.5 at age 0.6 s, and the shadow uses 80% of that.
                float alpha = 1f - age / NumberLifetime;
                shadow.normal.textColor = new Color(0, 0, 0, alpha * 0.8f);
                // The black shadow is drawn 2 units down and right before the coloured number.
                GUI.Label(new Rect(r.x + 2, r.y + 2, r.width, r.height), n.text, shadow);
                worldNumber.normal.textColor = new Color(n.color.r, n.color.g, n.color.b, alpha);
                GUI.Label(r, n.text, worldNumber);
            }

            // Nameplates over dummies while in the test map.
            if (PlayerManager.instance == null) return;
            foreach (Player p in PlayerManager.instance.players)
            {
                if (p == null) continue;
                TestDummy d = p.GetComponent<TestDummy>();
                if (d == null || p.data.dead) continue;
                // Nameplates sit 1.6 world units below each living dummy.
                Vector2 g = ToGui(cam, p.transform.position + Vector3.down * 1.6f);
                string text = $"<b>{d.Name}</b>\n{p.data.health:0} / {p.data.maxHealth:0} HP   DPS {d.Dps:0}";
                GUI.Label(new Rect(g.x - 120, g.y, 240, 40), text, worldLabel);
            }
        }

        /// <summary>
        /// Flips y, since screen points start at the bottom and GUI starts at the top, then divides
        /// by scale: s.y = 1000 on a 1440-pixel screen gives (1440 - 1000) / 1.333 = 330.
        /// </summary>
        private Vector2 ToGui(Camera cam, Vector3 world)
        {
            Vector3 s = cam.WorldToScreenPoint(world);
            return new Vector2(s.x / scale, (Screen.height - s.y) / scale);
        }
    }
}
