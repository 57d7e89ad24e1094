// Stand-in for ROUNDS' Player, CharacterData, CharacterStatModifiers, PlayerAPI and the team colours (PlayerSkin, PlayerSkinBank, SetTeamColor).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using InControl;
using Photon.Pun;
using UnityEngine;

public class Player : MonoBehaviour
{
    public int playerID;
    public int teamID;
    public CharacterData data;

    // Joins the game's player list (the mod skips this for Doubling cherry copies).
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        if (PlayerManager.instance != null && !PlayerManager.instance.players.Contains(this))
        {
            PlayerManager.instance.PlayerJoined(this);
        }
    }

    public void AssignTeamID(int ID)
    {
        teamID = ID;
    }

    // The face is cosmetic; there is none to load here.
    public void GetFaceOffline()
    {
    }
}

public class CharacterData : MonoBehaviour
{
    public Player player;
    public PlayerActions playerActions;
    public GeneralInput input;
    public HealthHandler healthHandler;
    public PlayerVelocity playerVel;
    public WeaponHandler weaponHandler;
    public Block block;
    public CharacterStatModifiers stats;
    public PhotonView view;
    public List<CardInfo> currentCards = new List<CardInfo>();
    public float maxHealth = 100f;
    public float health = 100f;
    public bool dead;
    public bool isPlaying;
    public bool isGrounded;
    public int currentJumps;
    public Vector3 aimDirection = Vector3.right;
    public Player lastSourceOfDamage;

    private void Update()
    {
        if (input != null && input.aimDirection != Vector3.zero)
        {
            aimDirection = input.aimDirection;
        }
    }

    // From now on this player's input is written by someone else (an AI, or the mod's copies).
    public void SetAI(Player aiPlayer = null)
    {
        input.controlledElseWhere = true;
    }
}

// On a player: its stats. On a card: what the card multiplies (1) or adds (0) to them.
public class CharacterStatModifiers : MonoBehaviour
{
    public float health = 1f;
    public float movementSpeed = 1f;
    public float jump = 1f;
    public float gravity = 1f;
    public float sizeMultiplier = 1f;
    public float lifeSteal;
    public int numberOfJumps;
    public int respawns;
    public int remainingRespawns;
}

// The game's AI steering hooks; nothing here steers (TestMap disables it on its dummies).
public class PlayerAPI : MonoBehaviour
{
}

public class PlayerSkin
{
    public Color color;
}

public static class PlayerSkinBank
{
    private static readonly Color[] Colors =
    {
        new Color(1f, 0.55f, 0.2f),
        new Color(0.2f, 0.5f, 1f),
        new Color(1f, 0.25f, 0.25f),
        new Color(0.3f, 0.85f, 0.35f),
    };

    public static PlayerSkin GetPlayerSkinColors(int team)
    {
        int i = ((team % Colors.Length) + Colors.Length) % Colors.Length;
        return new PlayerSkin { color = Colors[i] };
    }
}

public class SetTeamColor : MonoBehaviour
{
    // Tints every sprite of the object with the team's colour.
    public static void TeamColorThis(GameObject go, PlayerSkin teamColor)
    {
        if (go == null || teamColor == null)
        {
            return;
        }
        foreach (SpriteRenderer sprite in go.GetComponentsInChildren<SpriteRenderer>(true))
        {
            Color c = teamColor.color;
            c.a = sprite.color.a;
            sprite.color = c;
        }
    }
}
