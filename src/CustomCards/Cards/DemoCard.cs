/*
 * Supplies the Demo card's title, description, Common rarity, empty stat list and white theme to
 * the CustomCard base that SimpleCard extends. Setup, add and remove are SimpleCard's empty
 * overrides.
 */
namespace CustomCards.Cards
{
    /// <summary>Demo: a plain demo card with no effect.</summary>
    public class DemoCard : SimpleCard
    {
        public const string CardName = "Demo";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "A plain demo card. It does nothing.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // An empty array, so the card shows no stat lines at all.
            return new CardInfoStat[] { };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.TechWhite;
        }
    }
}
