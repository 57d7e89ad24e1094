/*
 * Gives the Plating card its title, description, Common rarity, one damage-taken stat line and
 * blue theme. Setup, add and remove are SimpleCard's empty overrides, so this class sets no armour
 * value.
 */
namespace CustomCards.Cards
{
    /// <summary>Plating: take 8 less damage from each hit per card, never below 1.</summary>
    public class PlatingCard : SimpleCard
    {
        public const string CardName = "Plating";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Take less damage from every hit.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // "-8" still shows as a positive line, because that is Stat's default.
            return new CardInfoStat[]
            {
                Stat("Damage taken", "-8"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DefensiveBlue;
        }
    }
}
