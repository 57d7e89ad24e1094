// Stand-in for UnboundLib's Unbound plugin (its input locks) and its Player extensions (colour ids).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnboundLib
{
    // While any lockInputBools value is true, the game's input is locked (checked each frame by a
    // kept "Unbound" object, made when first used and again whenever a scene loads without it).
    public class Unbound : MonoBehaviour
    {
        public static readonly Dictionary<string, bool> lockInputBools = new Dictionary<string, bool>();

        private static Unbound instance;
        private static bool locked;

        static Unbound()
        {
            SceneManager.sceneLoaded += (scene, mode) => Ensure();
            Ensure();
        }

        private static void Ensure()
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("Unbound");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<Unbound>();
            }
        }

        private void Update()
        {
            if (lockInputBools.Values.Any(b => b))
            {
                GameManager.lockInput = true;
                locked = true;
            }
            else if (locked)
            {
                GameManager.lockInput = false;
                locked = false;
            }
        }
    }
}

namespace UnboundLib.Extensions
{
    public static class PlayerExtensions
    {
        private static readonly ConditionalWeakTable<Player, StrongBox<int>> colorIDs = new ConditionalWeakTable<Player, StrongBox<int>>();

        // A player's colour is its team's until one is assigned.
        public static int colorID(this Player player)
        {
            return colorIDs.TryGetValue(player, out StrongBox<int> box) ? box.Value : player.teamID;
        }

        public static void AssignColorID(this Player player, int colorID)
        {
            colorIDs.AddOrUpdate(player, new StrongBox<int>(colorID));
            SetTeamColor.TeamColorThis(player.gameObject, PlayerSkinBank.GetPlayerSkinColors(colorID));
        }
    }
}
