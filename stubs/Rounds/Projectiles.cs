// Stand-in for ROUNDS' bullets and what they do: HitInfo, HasToReturn, ProjectileHit, MoveTransform, RayCastTrail, ProjectileCollision, hit effects, RemoveAfterSeconds, ScaleTrailFromDamage, ObjectsToSpawn, SpawnedAttack, TrickShot (Grow's settings), Explosion, the bullet builder.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using Sonigon;
using UnityEngine;
using Object = UnityEngine.Object;

public class HitInfo
{
    public Vector2 point;
    public Vector2 normal;
    public Collider2D collider;
    public Transform transform;
}

public enum HasToReturn
{
    /// <summary>
    /// The game's enum also has hasToReturn; this stub has only canContinue.
    /// </summary>
    canContinue
}

// Something a bullet does where it hits.
public abstract class RayHitEffect : MonoBehaviour
{
    public abstract HasToReturn DoHitEffect(HitInfo hit);
}

public class RayHitBulletSound : RayHitEffect
{
    public SoundEvent soundHit;

    public override HasToReturn DoHitEffect(HitInfo hit)
    {
        if (soundHit != null)
        {
            SoundManager.Instance.Play(soundHit, transform);
        }
        return HasToReturn.canContinue;
    }
}

// Empower's burst: spawns its effect at the first hit only.
public class ProjectileHitEmpower : RayHitEffect
{
    public GameObject effect;

    private bool done;

    public override HasToReturn DoHitEffect(HitInfo hit)
    {
        if (done)
        {
            return HasToReturn.canContinue;
        }
        done = true;
        if (effect != null)
        {
            Object.Instantiate(effect, hit.point, Quaternion.identity).SetActive(true);
        }
        return HasToReturn.canContinue;
    }
}

// Something a bullet can run into that decides what happens itself.
public abstract class ProjectileHitSurface : MonoBehaviour
{
    public enum HasToStop
    {
        HasToStop
    }

    public abstract HasToStop HitSurface(HitInfo hit, GameObject projectile);
}

// A bullet's own collider: another bullet running into it stops both.
public class ProjectileCollision : ProjectileHitSurface
{
    private float damageTaken;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override HasToStop HitSurface(HitInfo hit, GameObject projectile)
    {
        ProjectileCollision other = projectile.GetComponentInChildren<ProjectileCollision>();
        if (other != null)
        {
            other.TakeDamage(float.MaxValue);
        }
        TakeDamage(float.MaxValue);
        return HasToStop.HasToStop;
    }

    // A bullet holds out for as much damage as it deals.
    public void TakeDamage(float dmg)
    {
        ProjectileHit own = GetComponentInParent<ProjectileHit>();
        damageTaken += dmg;
        if (own != null && damageTaken >= own.damage)
        {
            own.End();
        }
    }
}

public class ProjectileHit : MonoBehaviour
{
    public float damage = Gun.BaseDamage;
    public float force = 300f;
    public float shake = 1f;
    public float percentageDamage;
    public float dealDamageMultiplierr = 1f;
    public bool isAllowedToSpawnObjects = true;
    public Color projectileColor = Color.white;
    public Player ownPlayer;
    public GameObject ownWeapon;
    public PlayerSkin team;
    public PhotonView view;
    public List<ObjectsToSpawn> objectsToSpawn = new List<ObjectsToSpawn>();
    public List<RayHitEffect> effects = new List<RayHitEffect>();
    public Action<HitInfo> hitActionWithData;

    private bool hasControl = true;
    private bool ended;

    internal bool Ended => ended;

    private void Start()
    {
        view = GetComponent<PhotonView>();
        hasControl = view == null || view.IsMine;
        effects = new List<RayHitEffect>(GetComponentsInChildren<RayHitEffect>(true));
    }

    public void AddHitActionWithData(Action<HitInfo> action)
    {
        hitActionWithData += action;
    }

    // What the ray ran into: another surface decides for itself, anything else takes the hit. True stops the ray.
    internal bool Hit(HitInfo hit)
    {
        ProjectileHitSurface[] surfaces = hit.collider.GetComponents<ProjectileHitSurface>();
        if (surfaces.Length > 0)
        {
            bool stop = false;
            foreach (ProjectileHitSurface surface in surfaces)
            {
                stop |= surface.HitSurface(hit, gameObject) == ProjectileHitSurface.HasToStop.HasToStop;
            }
            return stop;
        }
        Player target = hit.collider.GetComponentInParent<Player>();
        PhotonView targetView = hit.collider.GetComponentInParent<PhotonView>();
        int viewID = targetView != null && targetView.ViewID != 0 ? targetView.ViewID : -1;
        bool blocked = target != null && target.data.block.IsBlocking();
        // Called directly, so the hit runs on this client only; the game sends RPCA_DoHit as an
        // RPC to every client.
        RPCA_DoHit(hit.point, hit.normal, GetComponent<MoveTransform>().velocity, viewID, hit.collider.GetInstanceID(), blocked);
        return true;
    }

    // The hit itself: effects and spawned objects, damage along the flight, a push, then the bullet is gone.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_DoHit(Vector2 hitPoint, Vector2 hitNormal, Vector2 vel, int viewID = -1, int colliderID = -1, bool wasBlocked = false)
    {
        HitInfo hit = new HitInfo { point = hitPoint, normal = hitNormal };
        PhotonView targetView = viewID != -1 ? PhotonNetwork.GetPhotonView(viewID) : null;
        hit.collider = FindCollider(targetView, colliderID);
        hit.transform = targetView != null ? targetView.transform : hit.collider != null ? hit.collider.transform : null;
        HealthHandler health = hit.transform != null ? hit.transform.GetComponent<HealthHandler>() : null;

        if (isAllowedToSpawnObjects)
        {
            if (DynamicParticles.instance != null)
            {
                DynamicParticles.instance.PlayBulletHit(damage, transform, hit, projectileColor);
            }
            SpawnedAttack spawned = GetComponent<SpawnedAttack>();
            foreach (ObjectsToSpawn spawn in objectsToSpawn)
            {
                ObjectsToSpawn.SpawnObject(transform, hit, spawn, health, team, damage, spawned, wasBlocked);
            }
        }

        Vector2 dir = vel != Vector2.zero ? vel.normalized : -hitNormal;
        Damagable damagable = hit.collider != null ? hit.collider.GetComponentInParent<Damagable>() : null;
        if (damagable != null && hasControl)
        {
            float amount = damage * dealDamageMultiplierr;
            CharacterData targetData = damagable.GetComponent<CharacterData>();
            if (percentageDamage != 0f && targetData != null)
            {
                amount += percentageDamage * targetData.maxHealth;
            }
            damagable.CallTakeDamage(dir * amount, hitPoint, ownWeapon, ownPlayer, true);
            if (health != null && !wasBlocked)
            {
                health.TakeForce(dir * force);
            }
        }
        NetworkPhysicsObject physics = hit.collider != null ? hit.collider.GetComponentInParent<NetworkPhysicsObject>() : null;
        if (physics != null && hasControl)
        {
            physics.BulletPush(dir * (force + damage * 100f), physics.transform.InverseTransformPoint(hitPoint), ownPlayer != null ? ownPlayer.data : null);
        }

        foreach (RayHitEffect effect in effects)
        {
            if (effect != null)
            {
                effect.DoHitEffect(hit);
            }
        }
        hitActionWithData?.Invoke(hit);
        End();
    }

    internal void End()
    {
        if (!ended)
        {
            ended = true;
            Destroy(gameObject);
        }
    }

    private static Collider2D FindCollider(PhotonView targetView, int colliderID)
    {
        Collider2D[] pool = targetView != null ? targetView.GetComponentsInChildren<Collider2D>() : Object.FindObjectsOfType<Collider2D>();
        foreach (Collider2D c in pool)
        {
            if (c.GetInstanceID() == colliderID)
            {
                return c;
            }
        }
        return targetView != null ? targetView.GetComponentInChildren<Collider2D>() : null;
    }
}

public class MoveTransform : MonoBehaviour
{
    public Vector3 velocity;
    public float gravity = 30f;
    public float simulationSpeed = 1f;

    private void Update()
    {
        float dt = Time.deltaTime * simulationSpeed;
        velocity += Vector3.down * gravity * dt;
        Vector3 step = velocity * dt;
        transform.position += step;
        if (velocity != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(velocity, Vector3.forward);
        }
    }
}

// Looks along the bullet's last step for what it passed through.
public class RayCastTrail : MonoBehaviour
{
    // a young bullet passes through its own team
    public const float TeamIgnoreTime = 0.2f;
    // how wide a bullet is
    public const float Radius = 0.25f;

    private float timeAtSpawn;
    private Vector2 lastPos;
    private ProjectileHit projectile;

    private void Awake()
    {
        timeAtSpawn = Time.time;
        lastPos = transform.position;
    }

    private void Update()
    {
        MoveRay();
    }

    public void MoveRay()
    {
        if (projectile == null)
        {
            projectile = GetComponent<ProjectileHit>();
        }
        Vector2 from = lastPos;
        Vector2 to = transform.position;
        lastPos = to;
        float dist = (to - from).magnitude;
        if (dist < 0.0001f || projectile.Ended)
        {
            return;
        }
        RaycastHit2D[] hits = Physics2D.CircleCastAll(from, Radius, (to - from) / dist, dist);
        foreach (RaycastHit2D hit in hits)
        {
            if (projectile.Ended)
            {
                return;
            }
            if (Ignored(hit.collider))
            {
                continue;
            }
            HitInfo info = new HitInfo { point = hit.point, normal = hit.normal, collider = hit.collider, transform = hit.collider.transform };
            if (projectile.Hit(info))
            {
                return;
            }
        }
    }

    private bool Ignored(Collider2D c)
    {
        if (c == null)
        {
            return true;
        }
        ProjectileHit other = c.GetComponentInParent<ProjectileHit>();
        Player player = c.GetComponentInParent<Player>();
        if (other == projectile || (other != null && other.Ended) || (player != null && player.data.dead) || (c.isTrigger && other == null))
        {
            return true;
        }
        Player owner = projectile.ownPlayer;
        if (owner != null && Time.time - timeAtSpawn < TeamIgnoreTime)
        {
            if (player != null && player.teamID == owner.teamID)
            {
                return true;
            }
            if (other != null && other.ownPlayer != null && other.ownPlayer.teamID == owner.teamID)
            {
                return true;
            }
        }
        return false;
    }
}

public class RemoveAfterSeconds : MonoBehaviour
{
    public float seconds = 4f;

    private float counter;

    private void Update()
    {
        counter += Time.deltaTime;
        if (counter >= seconds)
        {
            Destroy(gameObject);
        }
    }
}

// Sizes the bullet's trail by its damage.
public class ScaleTrailFromDamage : MonoBehaviour
{
    private ProjectileHit projectile;

    private void Start()
    {
        Rescale();
    }

    public void Rescale()
    {
        if (projectile == null)
        {
            projectile = GetComponentInParent<ProjectileHit>();
        }
        if (projectile != null)
        {
            transform.localScale = Vector3.one * Mathf.Sqrt(Mathf.Max(0f, projectile.damage) / Gun.BaseDamage);
        }
    }
}

// Who made a bullet or an effect.
public class SpawnedAttack : MonoBehaviour
{
    public Player spawner;
    public PhotonView view;
}

// A gun's (or card's) extra: an object put on each bullet, and/or an effect spawned where it hits.
[Serializable]
public class ObjectsToSpawn
{
    public GameObject effect;
    public GameObject AddToProjectile;
    public int stacks;

    public static GameObject[] SpawnObject(Transform spawnerTransform, HitInfo hit, ObjectsToSpawn objectToSpawn, HealthHandler playerHealth, PlayerSkin team, float damage = 55f, SpawnedAttack spawnedAttack = null, bool wasBlocked = false)
    {
        if (objectToSpawn == null || objectToSpawn.effect == null)
        {
            return new GameObject[0];
        }
        GameObject go = Object.Instantiate(objectToSpawn.effect, hit.point, Quaternion.identity);
        SpawnedAttack attack = go.GetComponent<SpawnedAttack>();
        if (attack == null)
        {
            attack = go.AddComponent<SpawnedAttack>();
        }
        if (spawnedAttack != null)
        {
            attack.spawner = spawnedAttack.spawner;
        }
        SetTeamColor.TeamColorThis(go, team);
        go.SetActive(true);
        return new[] { go };
    }
}

// Grow's settings on its bullet object (the mod reads them for Balloon).
public class TrickShot : MonoBehaviour
{
    public float muiltiplier = 1f;
    public float removeAt = 30f;
    public SoundEvent soundGrowExplosion;
    public SoundEvent soundGrowWail;
}

// Damages every Damagable within range and pushes players and bodies away from the centre.
public class Explosion : MonoBehaviour
{
    public float range = 2f;
    public float damage = 40f;
    public float force = 2000f;
    public bool auto = true;
    public bool ignoreTeam;
    public bool scaleDmg = true;
    public bool scaleRadius = true;

    private SpawnedAttack spawned;

    private void Start()
    {
        if (auto)
        {
            Explode();
        }
    }

    public void Explode()
    {
        if (spawned == null)
        {
            spawned = GetComponent<SpawnedAttack>();
        }
        float scale = transform.localScale.x;
        float radius = range * (scaleRadius ? scale : 1f);
        float dmg = damage * (scaleDmg ? scale : 1f);
        float push = force * scale;
        Player spawner = spawned != null ? spawned.spawner : null;
        Vector2 center = transform.position;
        HashSet<Object> done = new HashSet<Object>();
        foreach (Collider2D c in Physics2D.OverlapCircleAll(center, radius))
        {
            Vector2 away = (Vector2)c.transform.position - center;
            Vector2 dir = away.sqrMagnitude > 0.0001f ? away.normalized : Vector2.up;
            Damagable target = c.GetComponentInParent<Damagable>();
            if (target != null && done.Add(target))
            {
                Player player = target.GetComponent<Player>();
                if (player != null && ignoreTeam && spawner != null && player.teamID == spawner.teamID)
                {
                    continue;
                }
                target.CallTakeDamage(dir * dmg, center, gameObject, spawner, true);
                if (player != null)
                {
                    player.data.healthHandler.TakeForce(dir * push);
                }
            }
            Rigidbody2D body = c.attachedRigidbody;
            if (body != null && body.bodyType == RigidbodyType2D.Dynamic && c.GetComponentInParent<Player>() == null
                && c.GetComponentInParent<ProjectileHit>() == null && done.Add(body))
            {
                // the same change of speed a player of mass 100 gets
                body.AddForce(dir * push / 100f * body.mass, ForceMode2D.Impulse);
            }
        }
    }
}

// Builds the bullet every gun fires (the game's bullet prefab).
internal static class Bullets
{
    internal static GameObject Make(Vector3 position, Vector3 direction)
    {
        GameObject bullet = new GameObject("Bullet");
        bullet.transform.position = position;
        bullet.transform.rotation = Quaternion.LookRotation(direction, Vector3.forward);
        // a network object: its view gets an id of its own
        bullet.AddComponent<PhotonView>();
        bullet.AddComponent<ProjectileHit>();
        bullet.AddComponent<MoveTransform>();
        bullet.AddComponent<RayCastTrail>();
        bullet.AddComponent<RemoveAfterSeconds>();
        bullet.AddComponent<SpawnedAttack>();
        bullet.AddComponent<ProjectileInit>();
        bullet.AddComponent<RayHitBulletSound>();
        GameObject collision = new GameObject("Collision");
        collision.transform.SetParent(bullet.transform, false);
        // a circle: the bullet's facing turns its transform out of the 2D plane
        CircleCollider2D circle = collision.AddComponent<CircleCollider2D>();
        circle.isTrigger = true;
        circle.radius = 0.2f;
        collision.AddComponent<ProjectileCollision>();
        GameObject trail = new GameObject("Trail");
        trail.transform.SetParent(bullet.transform, false);
        trail.AddComponent<ScaleTrailFromDamage>();
        return bullet;
    }
}
