/*
 * Describes the Transcendence card and, when it is added to a player, has CardUtils.Ensure give
 * that player a TranscendenceBehaviour. The other overrides give its title, description, Rare
 * rarity, one negative stat line and pink theme.
 */
namespace CustomCards.Cards
{
    /// <summary>Transcendence: your health drains away, 15 HP a second per card.</summary>
    public class TranscendenceCard : SimpleCard
    {
        public const string CardName = "Transcendence";

        /// <summary>
        /// Unlike GreedCard's OnAddCard, this makes no clone check, so every player the card is
        /// added to gets the call. Removal is SimpleCard's empty override.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            CardUtils.Ensure<CustomCards.Effects.TranscendenceBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Your health constantly drains away.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Health drain", "15 HP/s", positive: false),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.MagicPink;
        }
    }
}
