/*
 * Makes the Rocket Boots card. SetupCard puts a jump multiplier on the card's stat modifiers, and
 * the other overrides supply its title, description, Common rarity, stat line and white theme.
 */
namespace CustomCards.Cards
{
    /// <summary>Rocket Boots: jump half again as high.</summary>
    public class RocketBootsCard : SimpleCard
    {
        public const string CardName = "Rocket Boots";

        /// <summary>
        /// Writes 1.5 to the card's own modifier rather than to a player, which matches the +50% in
        /// GetStats. Adding or removing the card runs SimpleCard's empty methods.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.jump = 1.5f;
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Jump much higher.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Jump height", "+50%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.TechWhite;
        }
    }
}
