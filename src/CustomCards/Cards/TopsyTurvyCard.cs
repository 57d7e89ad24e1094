/*
 * Gives the Topsy Turvy card its title, description, Uncommon rarity, one stat line and pink
 * theme. It keeps SimpleCard's empty setup, add and remove, so this class handles nothing about
 * hits.
 */
namespace CustomCards.Cards
{
    /// <summary>Topsy Turvy: enemies your bullets hit have fire and block swapped until the next point.</summary>
    public class TopsyTurvyCard : SimpleCard
    {
        public const string CardName = "Topsy Turvy";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Enemies you hit have their fire and block swapped until the next point.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Enemies hit", "Fire and block swapped"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.MagicPink;
        }
    }
}
