namespace CustomCards.Cards
{
    /// <summary>
    /// Normalize: each hit takes the same share of the target's max health that it would take
    /// of the game's base 100 HP, once per card.
    /// </summary>
    public class NormalizeCard : SimpleCard
    {
        public const string CardName = "Normalize";

        /// <summary>The share of the target's max health a hit becomes.</summary>
        public static float PercentFor(float damage, int stacks)
        {
            return damage * stacks / 100f;
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Hits take a share of the target's max HP, however much health they have.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Hit damage", "Share of max HP"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.MagicPink;
        }
    }
}
