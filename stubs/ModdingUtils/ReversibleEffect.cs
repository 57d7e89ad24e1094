// Stand-in for ModdingUtils' ReversibleEffect: stat changes put on a player in Start and taken back in OnDestroy.
using UnityEngine;

namespace ModdingUtils.MonoBehaviours
{
    // Each stat becomes value * _mult + _add; the change made is kept so exactly it can be taken back.
    public class GunStatModifier
    {
        public float damage_add;
        public float damage_mult = 1f;
        public float attackSpeed_add;
        public float attackSpeed_mult = 1f;
        private float damage_delta;
        private float attackSpeed_delta;

        public void ApplyGunStatModifier(Gun gun)
        {
            damage_delta = ReversibleEffect.Delta(gun.damage, damage_add, damage_mult);
            attackSpeed_delta = ReversibleEffect.Delta(gun.attackSpeed, attackSpeed_add, attackSpeed_mult);
            gun.damage += damage_delta;
            gun.attackSpeed += attackSpeed_delta;
        }

        public void RemoveGunStatModifier(Gun gun)
        {
            gun.damage -= damage_delta;
            gun.attackSpeed -= attackSpeed_delta;
            damage_delta = attackSpeed_delta = 0f;
        }
    }

    public class GunAmmoStatModifier
    {
        public float reloadTimeMultiplier_add;
        public float reloadTimeMultiplier_mult = 1f;
        private float reloadTimeMultiplier_delta;

        public void ApplyGunAmmoStatModifier(GunAmmo gunAmmo)
        {
            reloadTimeMultiplier_delta = ReversibleEffect.Delta(gunAmmo.reloadTimeMultiplier, reloadTimeMultiplier_add, reloadTimeMultiplier_mult);
            gunAmmo.reloadTimeMultiplier += reloadTimeMultiplier_delta;
        }

        public void RemoveGunAmmoStatModifier(GunAmmo gunAmmo)
        {
            gunAmmo.reloadTimeMultiplier -= reloadTimeMultiplier_delta;
            reloadTimeMultiplier_delta = 0f;
        }
    }

    public class CharacterStatModifiersModifier
    {
        public float movementSpeed_add;
        public float movementSpeed_mult = 1f;
        public float jump_add;
        public float jump_mult = 1f;
        private float movementSpeed_delta;
        private float jump_delta;

        public void ApplyCharacterStatModifiersModifier(CharacterStatModifiers stats)
        {
            movementSpeed_delta = ReversibleEffect.Delta(stats.movementSpeed, movementSpeed_add, movementSpeed_mult);
            jump_delta = ReversibleEffect.Delta(stats.jump, jump_add, jump_mult);
            stats.movementSpeed += movementSpeed_delta;
            stats.jump += jump_delta;
        }

        public void RemoveCharacterStatModifiersModifier(CharacterStatModifiers stats)
        {
            stats.movementSpeed -= movementSpeed_delta;
            stats.jump -= jump_delta;
            movementSpeed_delta = jump_delta = 0f;
        }
    }

    public class BlockModifier
    {
        public float cdMultiplier_add;
        public float cdMultiplier_mult = 1f;
        private float cdMultiplier_delta;

        public void ApplyBlockModifier(Block block)
        {
            cdMultiplier_delta = ReversibleEffect.Delta(block.cdMultiplier, cdMultiplier_add, cdMultiplier_mult);
            block.cdMultiplier += cdMultiplier_delta;
        }

        public void RemoveBlockModifier(Block block)
        {
            block.cdMultiplier -= cdMultiplier_delta;
            cdMultiplier_delta = 0f;
        }
    }

    public class HealthHandlerModifier
    {
        public float regen_add;
        public float regen_mult = 1f;
        private float regen_delta;

        public void ApplyHealthHandlerModifier(HealthHandler health)
        {
            regen_delta = ReversibleEffect.Delta(health.regeneration, regen_add, regen_mult);
            health.regeneration += regen_delta;
        }

        public void RemoveHealthHandlerModifier(HealthHandler health)
        {
            health.regeneration -= regen_delta;
            regen_delta = 0f;
        }
    }

    // Added to a player's object; the modifiers are filled in after adding it and applied in Start.
    public class ReversibleEffect : MonoBehaviour
    {
        public GunStatModifier gunStatModifier = new GunStatModifier();
        public GunAmmoStatModifier gunAmmoStatModifier = new GunAmmoStatModifier();
        public CharacterStatModifiersModifier characterStatModifiersModifier = new CharacterStatModifiersModifier();
        public BlockModifier blockModifier = new BlockModifier();
        public HealthHandlerModifier healthHandlerModifier = new HealthHandlerModifier();

        public Player player;
        public CharacterData data;
        public Gun gun;
        public GunAmmo gunAmmo;
        public CharacterStatModifiers characterStatModifiers;
        public Block block;
        public HealthHandler health;
        private bool applied;

        internal static float Delta(float value, float add, float mult)
        {
            return value * mult + add - value;
        }

        private void Awake()
        {
            player = GetComponent<Player>();
            data = GetComponent<CharacterData>();
            gun = data.weaponHandler.gun;
            gunAmmo = gun.GetComponentInChildren<GunAmmo>();
            characterStatModifiers = data.stats;
            block = data.block;
            health = data.healthHandler;
        }

        private void Start()
        {
            ApplyModifiers();
        }

        public void ApplyModifiers()
        {
            if (applied)
            {
                return;
            }
            applied = true;
            gunStatModifier.ApplyGunStatModifier(gun);
            gunAmmoStatModifier.ApplyGunAmmoStatModifier(gunAmmo);
            characterStatModifiersModifier.ApplyCharacterStatModifiersModifier(characterStatModifiers);
            blockModifier.ApplyBlockModifier(block);
            healthHandlerModifier.ApplyHealthHandlerModifier(health);
        }

        public void ClearModifiers()
        {
            if (!applied)
            {
                return;
            }
            applied = false;
            gunStatModifier.RemoveGunStatModifier(gun);
            gunAmmoStatModifier.RemoveGunAmmoStatModifier(gunAmmo);
            characterStatModifiersModifier.RemoveCharacterStatModifiersModifier(characterStatModifiers);
            blockModifier.RemoveBlockModifier(block);
            healthHandlerModifier.RemoveHealthHandlerModifier(health);
        }

        private void OnDestroy()
        {
            ClearModifiers();
        }
    }
}
