namespace CustomCards.Cards
{
    /// <summary>"I've been wounded!": once a round, turn invisible for a while when your health
    /// drops low. More stacks, longer invisibility.</summary>
    public class WoundedCard : SimpleCard
    {
        public const string CardName = "I've been wounded!";
        /// <summary>Fraction of health below which the invisibility kicks in.</summary>
        public const float HealthThreshold = 0.25f;
        /// <summary>Invisibility at 1 stack; each stack beyond the first adds <see cref="DurationPerExtraStack"/>.</summary>
        public const float BaseDuration = 3f;
        /// <summary>
        /// Three stacks give 3 + 2 × 1.5 = 6 seconds of invisibility.
        /// </summary>
        public const float DurationPerExtraStack = 1.5f;

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The health check and invisibility live in WoundedBehaviour; the card only makes sure
            // the player has one.
            CardUtils.Ensure<CustomCards.Effects.WoundedBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Once per round, turn invisible when your HP drops low.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            // "25%" and "3s" mirror HealthThreshold and BaseDuration; with 100 max health it
            // triggers below 25.
            return new CardInfoStat[]
            {
                Stat("Invisible below 25% HP", "3s"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.EvilPurple;
        }
    }
}
