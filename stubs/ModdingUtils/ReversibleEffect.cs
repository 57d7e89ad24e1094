// Stand-in for ModdingUtils' ReversibleEffect: stat changes put on a player in Start and taken back in OnDestroy.
using UnityEngine;

namespace ModdingUtils.MonoBehaviours
{
    /// <summary>
    /// These modifier classes hold only a handful of stats, while ModdingUtils' own cover many
    /// more.
    /// </summary>
    public class GunStatModifier
    {
        public float damage_mult = 1f;
        public float attackSpeed_mult = 1f;
    }

    public class GunAmmoStatModifier
    {
        public float reloadTimeMultiplier_mult = 1f;
    }

    public class CharacterStatModifiersModifier
    {
        public float movementSpeed_mult = 1f;
        public float jump_mult = 1f;
    }

    public class BlockModifier
    {
        public float cdMultiplier_mult = 1f;
    }

    public class HealthHandlerModifier
    {
        public float regen_add;
    }

    // Added to a player's object; the modifiers are filled in after adding it and applied in Start.
    // Each stat becomes value * _mult + _add; the change made is kept, so exactly it is taken back.
    public class ReversibleEffect : MonoBehaviour
    {
        public GunStatModifier gunStatModifier = new GunStatModifier();
        public GunAmmoStatModifier gunAmmoStatModifier = new GunAmmoStatModifier();
        public CharacterStatModifiersModifier characterStatModifiersModifier = new CharacterStatModifiersModifier();
        public BlockModifier blockModifier = new BlockModifier();
        public HealthHandlerModifier healthHandlerModifier = new HealthHandlerModifier();

        public CharacterData data;
        public Gun gun;
        public GunAmmo gunAmmo;
        private float[] deltas;

        private void Awake()
        {
            data = GetComponent<CharacterData>();
            gun = data.weaponHandler.gun;
            gunAmmo = gun.GetComponentInChildren<GunAmmo>();
        }

        /// <summary>
        /// The stub has no OnStart or other virtual hooks. ModdingUtils' ReversibleEffect calls
        /// hooks such as OnStart for subclasses before applying its modifiers.
        /// </summary>
        private void Start()
        {
            ApplyModifiers();
        }

        public void ApplyModifiers()
        {
            if (deltas != null)
            {
                return;
            }
            deltas = new float[7];
            Change(ref gun.damage, gunStatModifier.damage_mult, 0f, 0);
            Change(ref gun.attackSpeed, gunStatModifier.attackSpeed_mult, 0f, 1);
            Change(ref gunAmmo.reloadTimeMultiplier, gunAmmoStatModifier.reloadTimeMultiplier_mult, 0f, 2);
            Change(ref data.stats.movementSpeed, characterStatModifiersModifier.movementSpeed_mult, 0f, 3);
            Change(ref data.stats.jump, characterStatModifiersModifier.jump_mult, 0f, 4);
            Change(ref data.block.cdMultiplier, blockModifier.cdMultiplier_mult, 0f, 5);
            Change(ref data.healthHandler.regeneration, 1f, healthHandlerModifier.regen_add, 6);
        }

        public void ClearModifiers()
        {
            if (deltas == null)
            {
                return;
            }
            gun.damage -= deltas[0];
            gun.attackSpeed -= deltas[1];
            gunAmmo.reloadTimeMultiplier -= deltas[2];
            data.stats.movementSpeed -= deltas[3];
            data.stats.jump -= deltas[4];
            data.block.cdMultiplier -= deltas[5];
            data.healthHandler.regeneration -= deltas[6];
            deltas = null;
        }

        private void Change(ref float value, float mult, float add, int index)
        {
            deltas[index] = value * mult + add - value;
            value += deltas[index];
        }

        private void OnDestroy()
        {
            ClearModifiers();
        }
    }
}
