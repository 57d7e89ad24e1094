// Stand-in for ROUNDS' GeneralInput, PlayerVelocity, Gravity, PlayerCollision, Holding, Holdable and FollowInactiveHand: input, walking, jumping, standing on the floor, holding the gun.
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Each frame, GeneralInput clears its inputs and then reads the player's actions from
/// CharacterData into direction, aim and button flags; a player steered elsewhere keeps what was
/// written into it. A stick below 0.3 reads as no direction, and any other stick snaps to the
/// nearest of eight directions; the aim is raised by 0.13 divided by the gun's projectile speed,
/// clamped to 1–100. PlayerVelocity eases horizontal speed toward the input times 10 times
/// movementSpeed, starts a jump from the ground or from a spare currentJumps, and moves the
/// transform itself; Gravity lowers that velocity while the player is airborne. PlayerCollision
/// casts down along the feet's sweep since the last frame and sets the player on the highest solid
/// top it crossed, zeroing fall speed, refilling jumps and setting isGrounded. Holding springs the
/// gun's Rigidbody2D toward a hand point 0.9 along the aim (leading it by 0.04 of the player's
/// velocity), and FollowInactiveHand puts the block orb on the hand opposite the aim.
/// </summary>
public class GeneralInput : MonoBehaviour
{
    public enum InputType
    {
        Controller,
        Keyboard
    }

    public Vector3 direction;
    public Vector3 latestPressedDirection;
    public Vector3 aimDirection;
    public Vector3 lastAimDirection = Vector3.right;
    public bool jumpIsPressed;
    public bool jumpWasPressed;
    public bool shootIsPressed;
    public bool shootWasPressed;
    public bool shootWasReleased;
    public bool shieldWasPressed;
    public bool controlledElseWhere;
    public bool stunnedInput;
    public bool silencedInput;
    public InputType inputType;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    // Reads the player's actions; a player steered elsewhere keeps what was written into it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (controlledElseWhere || data.playerActions == null)
        {
            return;
        }
        ResetInput();
        if (GameManager.lockInput || stunnedInput || data.dead || !data.isPlaying)
        {
            return;
        }
        var actions = data.playerActions;
        inputType = actions.Device == null ? InputType.Keyboard : InputType.Controller;
        direction = MakeEightDirections(new Vector3(actions.Move.X, actions.Move.Y, 0f));
        if (direction != Vector3.zero)
        {
            latestPressedDirection = direction;
        }
        Vector3 aim = new Vector3(actions.Aim.X, actions.Aim.Y, 0f);
        if (aim != Vector3.zero)
        {
            // bullets fall: aim a touch higher, less so for fast bullets
            Gun gun = data.weaponHandler != null ? data.weaponHandler.gun : null;
            aim = aim.normalized + Vector3.up * 0.13f / Mathf.Clamp(gun != null ? gun.projectileSpeed : 1f, 1f, 100f);
            aimDirection = aim;
            lastAimDirection = aim;
        }
        jumpIsPressed = actions.Jump.IsPressed;
        jumpWasPressed = actions.Jump.WasPressed;
        if (!silencedInput)
        {
            shootIsPressed = actions.Fire.IsPressed;
            shootWasPressed = actions.Fire.WasPressed;
            shootWasReleased = actions.Fire.WasReleased;
            shieldWasPressed = actions.Block.WasPressed;
        }
    }

    public void ResetInput()
    {
        direction = Vector3.zero;
        aimDirection = Vector3.zero;
        jumpIsPressed = false;
        jumpWasPressed = false;
        shootIsPressed = false;
        shootWasPressed = false;
        shootWasReleased = false;
        shieldWasPressed = false;
    }

    // Snaps a stick direction to the nearest of eight; small ones count as none.
    private Vector3 MakeEightDirections(Vector3 dir)
    {
        if (dir.magnitude < 0.3f)
        {
            return Vector3.zero;
        }
        float angle = Mathf.Round(Mathf.Atan2(dir.y, dir.x) / (Mathf.PI / 4f)) * (Mathf.PI / 4f);
        return new Vector3(Mathf.Round(Mathf.Cos(angle) * 1000f) / 1000f, Mathf.Round(Mathf.Sin(angle) * 1000f) / 1000f, 0f);
    }
}

// The player's own body: walks by the input, jumps, and carries knock-backs that fade out.
public class PlayerVelocity : MonoBehaviour
{
    public const float WalkSpeed = 10f;
    public const float JumpSpeed = 15f;

    internal Vector2 velocity;
    internal float mass = 100f;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    private void Update()
    {
        if (data.dead || !data.isPlaying)
        {
            return;
        }
        float dt = Time.deltaTime;
        float target = data.input.direction.x * WalkSpeed * data.stats.movementSpeed;
        velocity.x += (target - velocity.x) * Mathf.Min(1f, 10f * dt);
        if (data.input.jumpWasPressed && (data.isGrounded || data.currentJumps > 0))
        {
            if (!data.isGrounded)
            {
                data.currentJumps--;
            }
            velocity.y = JumpSpeed * data.stats.jump;
            data.isGrounded = false;
        }
        transform.position += (Vector3)(velocity * dt);
    }

    internal void AddForce(Vector2 force, ForceMode2D forceMode)
    {
        if (forceMode == ForceMode2D.Force)
        {
            force *= Time.deltaTime;
        }
        velocity += force / mass;
    }
}

public class Gravity : MonoBehaviour
{
    public float gravityForce = 30f;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    private void Update()
    {
        if (!data.dead && data.isPlaying && !data.isGrounded)
        {
            data.playerVel.velocity.y -= gravityForce * data.stats.gravity * Time.deltaTime;
        }
    }
}

// Keeps the player on top of whatever solid collider is under it.
public class PlayerCollision : MonoBehaviour
{
    private CharacterData data;
    private Collider2D body;
    private Vector2 lastPos;
    private int ignoreWallFrames;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
        body = GetComponent<Collider2D>();
        lastPos = transform.position;
    }

    public void IgnoreWallForFrames(int frames)
    {
        ignoreWallFrames = frames;
    }

    private void Update()
    {
        Vector2 pos = transform.position;
        if (data.dead || !data.isPlaying || ignoreWallFrames > 0)
        {
            if (ignoreWallFrames > 0)
            {
                ignoreWallFrames--;
            }
            lastPos = pos;
            return;
        }
        if ((pos - lastPos).magnitude > 5f)
        {
            // moved there (spawned, teleported), didn't fall there
            lastPos = pos;
        }
        float half = body != null ? body.bounds.extents.y : 1f;
        bool grounded = false;
        if (data.playerVel.velocity.y <= 0f)
        {
            // the feet swept from where they were to where they are; the highest floor top they crossed holds them
            float startFeet = Mathf.Max(lastPos.y, pos.y) - half;
            Vector2 origin = new Vector2(pos.x, startFeet + 0.5f);
            float reach = origin.y - (pos.y - half) + 0.05f;
            float top = float.NegativeInfinity;
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, Vector2.down, reach))
            {
                if (IsSolid(hit.collider) && hit.point.y <= startFeet + 0.05f && hit.point.y > top)
                {
                    top = hit.point.y;
                }
            }
            if (!float.IsNegativeInfinity(top) && pos.y - half <= top + 0.02f)
            {
                pos.y = top + half;
                transform.position = new Vector3(pos.x, pos.y, transform.position.z);
                data.playerVel.velocity.y = 0f;
                data.currentJumps = data.stats.numberOfJumps;
                grounded = true;
            }
        }
        data.isGrounded = grounded;
        lastPos = pos;
    }

    private static bool IsSolid(Collider2D c)
    {
        return c != null && !c.isTrigger && c.GetComponentInParent<Player>() == null && c.GetComponentInParent<ProjectileHit>() == null;
    }
}

// Pulls the held gun towards the hand, which follows the aim. As in the game, the gun leaves the
// player's hierarchy once it starts, so it stays in play while the player is dead, and goes with the player.
public class Holding : MonoBehaviour
{
    public Holdable holdable;
    public float force = 400f;
    public float drag = 40f;

    private Transform handPos;
    private PlayerVelocity rig;
    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
        rig = GetComponent<PlayerVelocity>();
        handPos = transform.Find("HandPos");
    }

    private void Start()
    {
        if (holdable)
        {
            holdable.transform.SetParent(null, true);
        }
    }

    private void OnDestroy()
    {
        if (holdable)
        {
            Destroy(holdable.gameObject);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FixedUpdate()
    {
        if (!holdable || !holdable.rig)
        {
            return;
        }
        Rigidbody2D body = holdable.rig;
        body.AddForce((handPos.position + (Vector3)rig.velocity * 0.04f - holdable.transform.position) * force * body.mass);
        body.AddForce(body.velocity * -drag * body.mass);
        body.transform.rotation = Quaternion.LookRotation(Vector3.forward, handPos.forward);
    }

    private void Update()
    {
        Vector3 aim = data.aimDirection == Vector3.zero ? Vector3.right : data.aimDirection.normalized;
        handPos.position = transform.position + aim * 0.9f;
        handPos.rotation = Quaternion.LookRotation(aim, Vector3.forward);
    }
}

public class Holdable : MonoBehaviour
{
    public Rigidbody2D rig;
}

// The block orb: sits at the hand that isn't holding the gun.
public class FollowInactiveHand : MonoBehaviour
{
    public GameObject leftHand;
    public GameObject rightHand;
    public Vector3 offSet;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponentInParent<CharacterData>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        GameObject hand = data.aimDirection.x < 0f ? rightHand : leftHand;
        transform.position = hand.transform.TransformPoint(offSet);
    }
}
