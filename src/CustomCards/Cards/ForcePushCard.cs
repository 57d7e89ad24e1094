using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Force push: blocking throws out an invisible wave that shoves enemies and objects in
    /// front of your gun out of the way. Stacks widen the push.
    /// </summary>
    public class ForcePushCard : SimpleCard
    {
        public const string CardName = "Force push";
        /// <summary>Push reach at one stack.</summary>
        public const float Radius = 10.9f;
        /// <summary>Extra reach per stack after the first.</summary>
        public const float RangeBonusPerExtraStack = 0.25f;
        /// <summary>Half-width of the forward cone, in degrees.</summary>
        public const float ConeHalfAngle = 15f;
        /// <summary>Delay between the block press and the shove.</summary>
        public const float WindUp = 0.3f;
        /// <summary>Shove strength per stack.</summary>
        public const float ForcePerStack = 40000f;
        /// <summary>Flat extra object speed per stack, so pushed objects travel further too.</summary>
        public const float ObjectSpeedPerStack = 30f;

        /// <summary>
        /// Reach grows by a quarter of the base per extra stack: 1 stack gives 10.9, 3 stacks give
        /// 10.9 × 1.5 = 16.35.
        /// </summary>
        public static float RadiusFor(int stacks)
        {
            // Zero or negative stacks give the one-stack reach rather than shrinking it.
            return Radius * (1f + RangeBonusPerExtraStack * Mathf.Max(0, stacks - 1));
        }

        /// <summary>
        /// The shove on block lives in ForcePushBehaviour; the card only makes sure the player has
        /// one.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            CardUtils.Ensure<CustomCards.Effects.ForcePushBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Blocking pushes enemies and objects in front of your gun away.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Block", "Pushes enemies and objects"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DefensiveBlue;
        }
    }
}
