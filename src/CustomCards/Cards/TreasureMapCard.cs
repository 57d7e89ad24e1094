using CustomCards.Effects;
using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Treasure map: each round an X appears somewhere on the map, visible only to you. Reach it
    /// for a burst of boosted stats.
    /// </summary>
    public class TreasureMapCard : SimpleCard
    {
        public const string CardName = "Treasure map";
        /// <summary>How close you need to be to dig it up.</summary>
        public const float PickupRadius = 1.5f;
        /// <summary>
        /// Buff at one stack; three stacks give 8 + 2 × 4 = 16 seconds.
        /// </summary>
        public const float BuffDuration = 8f;
        /// <summary>Extra buff time per stack beyond the first.</summary>
        public const float BuffDurationPerExtraStack = 4f;

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Each round an X marks a spot only you can see. Reach it for a burst of boosted stats.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            // "8s" is BuffDuration at one stack; the text doesn't grow with stacks.
            return new CardInfoStat[]
            {
                Stat("Treasure", "All stats up 8s"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.NatureBrown;
        }
    }
}
