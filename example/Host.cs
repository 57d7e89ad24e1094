using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CustomCards;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The host's part: starts the game at its main menu, loads the plugin as BepInEx does, and
    // turns each command (what a player does or looks at) into input, frames or a printout.
    public class Host
    {
        /// <summary>
        /// Invariant culture makes "0.5" parse and print with a dot whatever the machine's locale
        /// is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Boot runs on every Start, but this flag lets the plugin manager be built only once, so a
        /// second Start re-boots without adding a second plugin.
        /// </summary>
        private bool started;

        // The game at its main menu with the plugin loaded: its Awake at once, its Start on the first frame.
        public void Start(int seed = 0)
        {
            GameHost.Boot(seed);
            if (started)
            {
                return;
            }
            started = true;
            GameObject manager = new GameObject("BepInEx_Manager");
            // Kept across scene loads so the plugin survives later level changes.
            UnityEngine.Object.DontDestroyOnLoad(manager);
            manager.AddComponent<CustomCardsPlugin>();
            // GameHost.CardsLoaded is called only after this frame, that is, after the plugin's
            // Start has run.
            Engine.Frame();
            GameHost.CardsLoaded();
        }

        public string Run(string line)
        {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps, so
            // "  key   Space " gives ["key", "Space"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            // The arguments are rejoined with single spaces, so "click  Foo   Bar" passes "Foo
            // Bar".
            string rest = string.Join(" ", words.Skip(1));
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    // A missing count throws IndexOutOfRangeException and a non-number throws
                    // FormatException; both are turned into a reply below.
                    case "frames": Engine.Frames(int.Parse(words[1], Inv)); return "";
                    case "key": return Key(rest);
                    case "click": return Click(rest);
                    case "versus": GameHost.Versus(); Engine.Frame(); return "";
                    case "hold": return Hold(words, true);
                    case "release": return Hold(words, false);
                    case "aim": return Aim(words);
                    case "pick": return Pick(words);
                    case "mouse": Input.SetMouse(new Vector3(float.Parse(words[1], Inv), float.Parse(words[2], Inv), 0f)); Engine.Frame(); return "";
                    case "menu": GameHost.ToMenu(); Engine.Frame(); return "";
                    case "status": return Status();
                    case "screen": return Screen();
                    case "type": return Type(words);
                    default: return "Unknown command '" + words[0] + "'. Commands: frames, key, click, versus, hold, release, aim, pick, mouse, menu, status, screen, type.";
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
            {
                // Only parse and argument errors become replies; any other exception from the game
                // reaches the caller.
                return "Couldn't read '" + line.Trim() + "': " + e.Message;
            }
        }

        private static string Key(string name)
        {
            // `key Pad1`: pad 1 (plugged in on first use) presses its A button (Action1).
            if (name.StartsWith("Pad", StringComparison.OrdinalIgnoreCase) && name.Length > 3)
            {
                // "Pad1" becomes "Pad 1". A bare "Pad" fails the length check and is tried as a
                // KeyCode instead.
                string padName = "Pad " + name.Substring(3);
                // Matched by exact device name, so repeated presses reuse the pad attached on
                // first use.
                InputDevice pad = InputManager.ActiveDevices.FirstOrDefault(d => d.Name == padName);
                if (pad == null)
                {
                    pad = new InputDevice(padName);
                    InputManager.AttachDevice(pad);
                }
                // Pressed, one frame, released: the button is down for exactly one frame.
                pad.Action1.SetPressed(true);
                Engine.Frame();
                pad.Action1.SetPressed(false);
                return "";
            }
            // KeyCode names are matched case-insensitively, so "space" and "Space" both work.
            if (!Enum.TryParse(name, true, out KeyCode key))
            {
                return "No key called '" + name + "'.";
            }
            Input.Press(key);
            Engine.Frame();
            return "";
        }

        // A panel control first, else a menu button showing that text.
        private static string Click(string text)
        {
            if (GUI.Click(text))
            {
                Engine.Frame();
                return "";
            }
            // FindObjectsOfType skips inactive objects, so hidden buttons never match. When
            // several labels match, the first one found is clicked.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>()
                .FirstOrDefault(b => string.Equals(Label(b), text, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                return "Nothing on screen shows '" + text + "'.";
            }
            button.onClick.Invoke();
            Engine.Frame();
            return "";
        }

        // Types into the panel's text field shown with that label ("type Search blood").
        private static string Type(string[] words)
        {
            // words[1] is the field label and the remaining words form the text; "type Search"
            // alone types an empty string.
            if (!GUI.Type(words[1], string.Join(" ", words.Skip(2))))
            {
                return "No field '" + words[1] + "' on screen.";
            }
            Engine.Frame();
            return "";
        }

        private static string Label(Button button)
        {
            TextMeshProUGUI text = button.GetComponentInChildren<TextMeshProUGUI>();
            // Uses the first text in the button's children, falling back to the GameObject's name
            // when the button has none.
            return text != null ? text.text : button.name;
        }

        private static Player Find(string id)
        {
            int playerID = int.Parse(id, Inv);
            // Gives null when there is no PlayerManager or no player with that ID. Players without
            // controls are skipped, so they cannot be held or aimed.
            return PlayerManager.instance == null ? null : PlayerManager.instance.players.FirstOrDefault(p => p != null && p.playerID == playerID && p.data.playerActions != null);
        }

        private static string Hold(string[] words, bool down)
        {
            Player player = Find(words[1]);
            if (player == null)
            {
                return "No player " + words[1] + ".";
            }
            PlayerActions actions = player.data.playerActions;
            PlayerAction action;
            // A missing action word throws IndexOutOfRangeException here, after the player lookup.
            switch (words[2].ToLowerInvariant())
            {
                case "fire": action = actions.Fire; break;
                case "block": action = actions.Block; break;
                case "jump": action = actions.Jump; break;
                case "left": action = actions.Left; break;
                case "right": action = actions.Right; break;
                default: return "No action '" + words[2] + "' (fire, block, jump, left, right).";
            }
            // Nothing here releases the action; it stays in the set state until a matching release
            // command.
            action.SetPressed(down);
            Engine.Frame();
            return "";
        }

        private static string Aim(string[] words)
        {
            Player player = Find(words[1]);
            if (player == null)
            {
                return "No player " + words[1] + ".";
            }
            // For example, "aim 0 1 0" sets player 0's aim to (1, 0).
            player.data.playerActions.Aim.SetValue(new Vector2(float.Parse(words[2], Inv), float.Parse(words[3], Inv)));
            Engine.Frame();
            return "";
        }

        private static string Pick(string[] words)
        {
            string card = string.Join(" ", words.Skip(2));
            // "pick 1 Greed" targets player 1 with card "Greed". Unlike most commands, no frame is
            // advanced here.
            if (!GameHost.PickFor(int.Parse(words[1], Inv), card))
            {
                return "No card called '" + card + "'.";
            }
            return "";
        }

        public static string Status()
        {
            // the joined players, then any others in play (such as Doubling cherry copies)
            List<Player> players = PlayerManager.instance == null ? new List<Player>() : PlayerManager.instance.players.Where(p => p != null).ToList();
            // Adds active Player objects that are not in the manager's list; Except compares by
            // reference, so nobody is listed twice.
            players.AddRange(UnityEngine.Object.FindObjectsOfType<Player>().Except(players));
            if (players.Count == 0)
            {
                return "Nobody has joined.";
            }
            return string.Join("\n", players.Select(p =>
            {
                CharacterData d = p.data;
                Gun gun = d.weaponHandler.gun;
                string cards = d.currentCards.Count == 0 ? "no cards" : "cards: " + string.Join(", ", d.currentCards.Select(c => c.cardName));
                // Positions show up to two decimals, health one, and multipliers three; for
                // example, a y of -3.00 prints as "-3".
                return string.Format(Inv, "Player {0} (team {1}{2}): at ({3:0.##}, {4:0.##}), HP {5:0.#}/{6:0.#}, {7}, {8}; damage x{9:0.###}, attack speed {10:0.###}s, move x{11:0.###}, jump x{12:0.###}, regen {13:0.#}/s",
                    p.playerID, p.teamID, d.playerActions == null ? ", no controls" : "", p.transform.position.x, p.transform.position.y,
                    d.health, d.maxHealth, d.dead ? "dead" : !p.gameObject.activeInHierarchy ? "out of play" : p.GetComponent<SpriteRenderer>().enabled ? "alive" : "alive, unseen", cards,
                    gun.damage, gun.attackSpeed, d.stats.movementSpeed, d.stats.jump, d.healthHandler.regeneration);
            }));
        }

        public static string Screen()
        {
            List<string> lines = new List<string>();
            // Lines come in a fixed order: the join prompt, then menu buttons, then offered cards,
            // then panel lines.
            string join = GameHost.JoinGameText();
            if (!string.IsNullOrEmpty(join))
            {
                lines.Add("Shown: " + join);
            }
            // The menu line appears only when the object at this exact hierarchy path exists and
            // is active.
            GameObject menu = GameObject.Find("/Game/UI/UI_MainMenu/Canvas/ListSelector/LOCAL/Group/Grid/Scroll View/Viewport/Content");
            if (menu != null && menu.activeInHierarchy)
            {
                lines.Add("Menu: " + string.Join(", ", menu.GetComponentsInChildren<Button>().Select(Label)));
            }
            foreach (string card in GameHost.OfferedCards())
            {
                lines.Add("Offered: " + card);
            }
            lines.AddRange(GUI.Shown);
            return lines.Count == 0 ? "(nothing shown)" : string.Join("\n", lines);
        }
    }
}
