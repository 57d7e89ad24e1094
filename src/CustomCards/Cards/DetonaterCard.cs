using System.Linq;
using CustomCards.Effects;
using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Detonater: enemies you kill explode a moment after they die, knocking around anyone nearby.
    /// Stacks make the blast bigger and hit harder.
    /// </summary>
    public class DetonaterCard : SimpleCard
    {
        public const string CardName = "Detonater";
        /// <summary>Blast size at one stack, and the extra per stack beyond the first.</summary>
        public const float BaseScale = 1.875f;
        /// <summary>
        /// At three stacks the blast is 1.875 + 2 × 0.5625 = 3.0 in size.
        /// </summary>
        public const float ScalePerExtraStack = 0.5625f;
        /// <summary>Damage at one stack, and the extra per stack beyond the first.</summary>
        public const float BaseDamage = 80f;
        /// <summary>
        /// At three stacks the blast does 80 + 2 × 30 = 140 damage.
        /// </summary>
        public const float DamagePerExtraStack = 30f;
        /// <summary>
        /// Delay between the death and the blast.
        /// </summary>
        public const float FuseTime = 1f;

        /// <summary>An explosion borrowed from another card at load time.</summary>
        internal static GameObject ExplosionPrefab;

        /// <summary>
        /// Borrows a game explosion from the loaded cards at load time (preferring cards named
        /// explosive), so Detonater makes the same boom without an explosion prefab of its own.
        /// </summary>
        public static void FindExplosion(CardInfo[] allCards)
        {
            // Cards whose name contains "explosive" sort first (true orders above false); the sort
            // is stable, so the rest keep load order.
            ExplosionPrefab = allCards
                .Where(c => c != null && c.GetComponent<Gun>() != null && c.GetComponent<Gun>().objectsToSpawn != null)
                .OrderByDescending(c => c.cardName.ToLower().Contains("explosive"))
                .SelectMany(c => c.GetComponent<Gun>().objectsToSpawn)
                .FirstOrDefault(o => o != null && o.effect != null && o.effect.GetComponentInChildren<Explosion>(true) != null)
                ?.effect;

            // Left null when no spawn entry has an Explosion under its effect; anything spawning
            // the blast has to cope with that.
            if (ExplosionPrefab == null)
                CustomCardsPlugin.Log.LogWarning("Detonater: couldn't find an explosion to borrow.");
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Enemies explode a moment after they die.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Death explosion", "80 dmg"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }
    }
}
