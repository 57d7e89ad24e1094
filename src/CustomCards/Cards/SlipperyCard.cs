/*
 * Gives the Slippery card its title, description, Common rarity, one stat line and cold blue
 * theme. SimpleCard's empty setup, add and remove mean this class applies no damage reduction
 * itself.
 */
namespace CustomCards.Cards
{
    /// <summary>Slippery: take 25% less damage per card while moving, at most 75%.</summary>
    public class SlipperyCard : SimpleCard
    {
        public const string CardName = "Slippery";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Take less damage while moving.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Damage taken while moving", "-25%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.ColdBlue;
        }
    }
}
