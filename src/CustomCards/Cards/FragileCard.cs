/*
 * Gives the Fragile card its title, description, Uncommon rarity, single stat line and red theme.
 * Setup, add and remove are SimpleCard's empty overrides, so picking the card changes nothing
 * through this class.
 */
namespace CustomCards.Cards
{
    /// <summary>Fragile: bullets do up to +100% damage per card, scaled by how much health you're missing.</summary>
    public class FragileCard : SimpleCard
    {
        public const string CardName = "Fragile";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "The less HP you have left, the more damage your bullets do.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            // The line is text only, and Stat marks it positive by default, so it shows as a gain.
            return new CardInfoStat[]
            {
                Stat("Damage at low HP", "Up to +100%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }
    }
}
