// Stand-in for ROUNDS' Gun, GunAmmo, WeaponHandler and ProjectileInit: shooting, ammo and reload, and handing a new bullet its stats.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnboundLib.Extensions;

// On a player: its gun. On a card: what the card multiplies (1) or adds (0) to the player's gun.
public class Gun : MonoBehaviour
{
    public const float BaseDamage = 55f;
    public const float BaseBulletSpeed = 50f;

    public Player player;
    public Transform shootPosition;
    public float damage = 1f;
    public float attackSpeed = 1f;
    public float projectileSpeed = 1f;
    public float projectielSimulatonSpeed = 1f;
    public float gravity = 1f;
    public float knockback = 1f;
    public int numberOfProjectiles;
    public int reflects;
    public int ammo;
    public float reloadTime = 1f;
    public float destroyBulletAfter;
    public Color projectileColor = Color.black;
    public ObjectsToSpawn[] objectsToSpawn = new ObjectsToSpawn[0];
    public bool isReloading;

    private float sinceAttack = 1000f;
    private GunAmmo gunAmmo;

    private void Awake()
    {
        gunAmmo = GetComponentInChildren<GunAmmo>(true);
    }

    private void Update()
    {
        sinceAttack += Time.deltaTime;
    }

    // Fires a shot when the attack delay has passed and there is ammo.
    public bool Attack(float charge, bool forceAttack = false, float damageM = 1f, float recoilMultiplier = 1f, bool useAmmo = true)
    {
        if (player == null || (!forceAttack && (sinceAttack < attackSpeed || isReloading)))
        {
            return false;
        }
        sinceAttack = 0f;
        Vector3 aim = player.data.input.aimDirection;
        if (aim == Vector3.zero)
        {
            aim = player.data.aimDirection;
        }
        aim.z = 0f;
        aim.Normalize();
        Vector3 from = shootPosition != null ? shootPosition.position : transform.position;
        int count = Mathf.Max(1, numberOfProjectiles);
        for (int i = 0; i < count; i++)
        {
            // Every projectile here leaves along the same aim and from the same point, so extra
            // projectiles overlap; in the game, extra projectiles fan out by the gun's spread.
            Vector3 dir = aim;
            GameObject bullet = Bullets.Make(new Vector3(from.x, from.y, 0f), dir);
            ProjectileInit init = bullet.GetComponent<ProjectileInit>();
            if (i == 0 && useAmmo)
            {
                init.OFFLINE_Init(player.playerID, count, damageM, Random.value);
            }
            else
            {
                init.OFFLINE_Init_noAmmoUse(player.playerID, count, damageM, Random.value);
            }
        }
        return true;
    }

    public void BulletInit(GameObject bullet, int usedNrOfProjectiles, float damageM, float randomSeed, bool useAmmo = true)
    {
        if (useAmmo && gunAmmo != null)
        {
            gunAmmo.Shoot(bullet);
        }
        ApplyProjectileStats(bullet, usedNrOfProjectiles, damageM, randomSeed);
    }

    // Gives a fresh bullet this gun's damage, owner, speed along its facing, lifetime, colour and effects.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyProjectileStats(GameObject obj, int numOfProj = 1, float damageM = 1f, float randomSeed = 0f)
    {
        ProjectileHit hit = obj.GetComponent<ProjectileHit>();
        hit.ownWeapon = gameObject;
        hit.ownPlayer = player;
        hit.team = PlayerSkinBank.GetPlayerSkinColors(player != null ? player.colorID() : 0);
        hit.damage *= damage * damageM;
        hit.force *= knockback;
        hit.projectileColor = projectileColor != Color.black ? projectileColor : hit.team.color;
        obj.GetComponent<SpawnedAttack>().spawner = player;

        MoveTransform move = obj.GetComponent<MoveTransform>();
        move.velocity = obj.transform.forward * BaseBulletSpeed * projectileSpeed;
        move.gravity *= gravity;
        move.simulationSpeed = projectielSimulatonSpeed;

        if (destroyBulletAfter > 0f)
        {
            obj.GetComponent<RemoveAfterSeconds>().seconds = destroyBulletAfter;
        }

        hit.objectsToSpawn = new List<ObjectsToSpawn>();
        foreach (ObjectsToSpawn spawn in objectsToSpawn)
        {
            if (spawn == null)
            {
                continue;
            }
            if (spawn.AddToProjectile != null)
            {
                GameObject added = Instantiate(spawn.AddToProjectile, obj.transform);
                added.transform.position = obj.transform.position;
                added.transform.rotation = obj.transform.rotation;
                added.SetActive(true);
            }
            if (spawn.effect != null)
            {
                hit.objectsToSpawn.Add(spawn);
            }
        }
    }
}

public class GunAmmo : MonoBehaviour
{
    public int maxAmmo = 3;
    public float reloadTime = 2f;
    public float reloadTimeAdd;
    public float reloadTimeMultiplier = 1f;

    private int currentAmmo = 3;
    private float reloadCounter;
    private Gun gun;

    private void Awake()
    {
        gun = GetComponentInParent<Gun>();
        currentAmmo = maxAmmo;
    }

    private void Update()
    {
        if (!gun.isReloading)
        {
            return;
        }
        reloadCounter -= Time.deltaTime;
        if (reloadCounter <= 0f)
        {
            ReloadAmmo();
        }
    }

    public void Shoot(GameObject projectile)
    {
        currentAmmo--;
        if (currentAmmo <= 0)
        {
            gun.isReloading = true;
            reloadCounter = (reloadTime + reloadTimeAdd) * reloadTimeMultiplier;
        }
    }

    public void ReloadAmmo(bool playSound = true)
    {
        // playSound is ignored here, so no reload sound ever plays; the game's own reload plays a
        // sound when asked to.
        currentAmmo = maxAmmo;
        gun.isReloading = false;
    }
}

// On the player: fires its gun while the shoot input is pressed.
public class WeaponHandler : MonoBehaviour
{
    public Gun gun;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    private void Update()
    {
        if (gun == null || data.dead || !data.isPlaying)
        {
            return;
        }
        if (data.input.shootWasPressed || data.input.shootIsPressed)
        {
            gun.Attack(0f);
        }
    }
}

// On a bullet: finds the sender's gun, which gives the bullet its stats.
public class ProjectileInit : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OFFLINE_Init(int senderID, int nrOfProj, float dmgM, float randomSeed)
    {
        Gun gun = SenderGun(senderID);
        if (gun != null)
        {
            gun.BulletInit(gameObject, nrOfProj, dmgM, randomSeed, true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OFFLINE_Init_noAmmoUse(int senderID, int nrOfProj, float dmgM, float randomSeed)
    {
        Gun gun = SenderGun(senderID);
        if (gun != null)
        {
            gun.BulletInit(gameObject, nrOfProj, dmgM, randomSeed, false);
        }
    }

    private static Gun SenderGun(int senderID)
    {
        Player sender = PlayerManager.instance.players.Find(p => p != null && p.playerID == senderID);
        return sender != null && sender.data.weaponHandler != null ? sender.data.weaponHandler.gun : null;
    }
}
