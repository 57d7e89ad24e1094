/*
 * Gives the Neo card its title, description, Common rarity, one bullet-lifetime stat line and
 * yellow theme. With SimpleCard's empty setup, add and remove, holding the card alters no stat
 * through this class.
 */
namespace CustomCards.Cards
{
    /// <summary>Neo: bullets live twice as long for each card.</summary>
    public class NeoCard : SimpleCard
    {
        public const string CardName = "Neo";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Bullets live twice as long.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // The +100% is display text only; no lifetime value is set here.
            return new CardInfoStat[]
            {
                Stat("Bullet lifetime", "+100%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.FirepowerYellow;
        }
    }
}
