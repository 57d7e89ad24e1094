// Stand-in for ROUNDS' Damagable, HealthHandler (damage, death, revive, regeneration, knock-back), Block and BlockTrigger.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

// Anything bullets and explosions can damage. Used as is (with its own health pool) by destructible map objects.
public class Damagable : MonoBehaviour
{
    public float currentHP = 100f;

    public virtual void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true)
    {
        currentHP -= damage.magnitude;
        if (currentHP <= 0f && lethal)
        {
            Destroy(gameObject);
        }
    }
}

public class HealthHandler : Damagable
{
    public float regeneration;
    public bool DestroyOnDeath;
    public bool isRespawning;
    public Action reviveAction;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    private void Update()
    {
        if (regeneration > 0f && !data.dead && data.isPlaying && data.health < data.maxHealth)
        {
            Heal(regeneration * Time.deltaTime);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true)
    {
        if (damage == Vector2.zero)
        {
            return;
        }
        DoDamage(damage, position, new Color(1f, 0.3f, 0.3f), damagingWeapon, damagingPlayer, false, lethal, false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoDamage(Vector2 damage, Vector2 position, Color blinkColor, GameObject damagingWeapon = null, Player damagingPlayer = null, bool healthRemoval = false, bool lethal = true, bool ignoreBlock = false)
    {
        if (!data.isPlaying || data.dead || isRespawning)
        {
            return;
        }
        if (data.block.IsBlocking() && !ignoreBlock)
        {
            return;
        }
        data.lastSourceOfDamage = damagingPlayer;
        data.health -= damage.magnitude;
        if (!lethal && data.health < 1f)
        {
            data.health = 1f;
        }
        if (data.health <= 0f)
        {
            if (data.stats.remainingRespawns > 0)
            {
                RPCA_Die_Phoenix(damage);
            }
            else
            {
                RPCA_Die(damage);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_Die(Vector2 deathDirection)
    {
        if (!data.isPlaying || data.dead)
        {
            return;
        }
        data.dead = true;
        data.health = 0f;
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.PlayerDied(data.player);
        }
        if (DestroyOnDeath)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    // Dies, then comes back where it fell after a moment, one respawn fewer.
    public void RPCA_Die_Phoenix(Vector2 deathDirection)
    {
        if (!data.isPlaying || data.dead)
        {
            return;
        }
        data.dead = true;
        data.health = 0f;
        data.stats.remainingRespawns--;
        isRespawning = true;
        StartCoroutine(DelayRevive());
    }

    private IEnumerator DelayRevive()
    {
        yield return new WaitForSeconds(2f);
        if (isRespawning)
        {
            Revive(false);
        }
    }

    public void Revive(bool isFullRevive = true)
    {
        if (isFullRevive)
        {
            data.stats.remainingRespawns = data.stats.respawns;
        }
        isRespawning = false;
        data.dead = false;
        data.health = data.maxHealth;
        data.playerVel.velocity = Vector2.zero;
        data.weaponHandler.gun.GetComponentInChildren<GunAmmo>().ReloadAmmo(false);
        gameObject.SetActive(true);
        reviveAction?.Invoke();
    }

    public void Heal(float healAmount)
    {
        data.health = Mathf.Min(data.health + healAmount, data.maxHealth);
    }

    public void TakeForce(Vector2 force, ForceMode2D forceMode = ForceMode2D.Impulse, bool forceIgnoreMass = false, bool ignoreBlock = false, float setFlying = 0f)
    {
        if (data.block.IsBlocking() && !ignoreBlock)
        {
            return;
        }
        data.playerVel.AddForce(forceIgnoreMass ? force * data.playerVel.mass : force, forceMode);
    }
}

public class Block : MonoBehaviour
{
    public Action<BlockTrigger.BlockTriggerType> BlockAction;
    public float cooldown = 4f;
    public float cdMultiplier = 1f;
    public float counter = 1000f;
    public float sinceBlock = 1000f;

    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    private void Update()
    {
        // a card's Block only carries numbers
        if (data == null)
        {
            return;
        }
        counter += Time.deltaTime;
        sinceBlock += Time.deltaTime;
        if (data.input.shieldWasPressed && !data.dead && data.isPlaying && counter >= Cooldown())
        {
            counter = 0f;
            sinceBlock = 0f;
            BlockAction?.Invoke(BlockTrigger.BlockTriggerType.Default);
        }
    }

    public float Cooldown()
    {
        return cooldown * cdMultiplier;
    }

    public bool IsBlocking()
    {
        return sinceBlock < 0.3f;
    }

    /// <summary>
    /// soundPlay is ignored in this stub, which only sets the counter; ROUNDS' Block plays a sound
    /// when it is true.
    /// </summary>
    public void ResetCD(bool soundPlay)
    {
        counter = Cooldown();
    }
}

public class BlockTrigger : MonoBehaviour
{
    public enum BlockTriggerType
    {
        Default,
        None,
        Empower
    }
}
