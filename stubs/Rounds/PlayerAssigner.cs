// Stand-in for ROUNDS' PlayerAssigner: makes players from the player prefab and lets a keyboard player join on Space and a pad on its Action1.
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using InControl;
using UnityEngine;
using UnboundLib.Extensions;

public class PlayerAssigner : MonoBehaviour
{
    public static PlayerAssigner instance;
    public GameObject playerPrefab;
    public int maxPlayers = 4;
    public bool playersCanJoin = true;
    private bool waitingForPlayer;

    private void Awake()
    {
        instance = this;
        playerPrefab = GameWorld.playerPrefab;
    }

    // A player from the prefab: next playerID, its own team, keyboard actions when device is null,
    // none for AI players (their input is driven elsewhere). It joins the game on its first Start.
    public IEnumerator CreatePlayer(InputDevice device, bool isAI = false)
    {
        if (waitingForPlayer || PlayerManager.instance.players.Count >= maxPlayers)
        {
            yield break;
        }
        waitingForPlayer = true;
        int id = PlayerManager.instance.players.Count;
        GameObject obj = Instantiate(playerPrefab);
        obj.name = isAI ? "AI Player " + (id + 1) : "Player " + (id + 1);
        Player player = obj.GetComponent<Player>();
        player.playerID = id;
        player.teamID = id;
        CharacterData data = obj.GetComponent<CharacterData>();
        if (isAI)
        {
            data.SetAI();
        }
        else
        {
            data.playerActions = device == null ? PlayerActions.CreateWithKeyboardBindings() : PlayerActions.CreateWithControllerBindings();
            data.playerActions.Device = device;
        }
        obj.SetActive(true);
        player.AssignColorID(id);
        yield return null;
        waitingForPlayer = false;
        if (obj == null)
        {
            yield break;
        }
        PlayerManager.instance.PlayerJoined(player);
        if (GM_Test.instance != null && GM_Test.instance.isRunning)
        {
            GM_Test.instance.PlayerWasAdded(player);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdate()
    {
        if (!playersCanJoin || DevConsole.isTyping || PlayerManager.instance.players.Count >= maxPlayers)
        {
            return;
        }
        bool keyboardTaken = PlayerManager.instance.players.Any(p => p != null && p.data.playerActions != null && p.data.playerActions.Device == null);
        if (Input.GetKeyDown(KeyCode.Space) && !keyboardTaken)
        {
            StartCoroutine(CreatePlayer(null, false));
            return;
        }
        // A pad nobody uses joins on its Action1.
        InputDevice pad = InputManager.ActiveDevices.FirstOrDefault(d => d.Action1.WasPressed
            && !PlayerManager.instance.players.Any(p => p != null && p.data.playerActions != null && p.data.playerActions.Device == d));
        if (pad != null)
        {
            StartCoroutine(CreatePlayer(pad, false));
        }
    }
}
