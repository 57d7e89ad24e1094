namespace CustomCards.Cards
{
    /// <summary>
    /// Flame on!: when you take damage you catch fire for a while, leaving a short-lived trail of
    /// flames behind you, and anything caught in a flame takes fire damage.
    /// </summary>
    public class FlameOnCard : SimpleCard
    {
        public const string CardName = "Flame on!";
        /// <summary>How long you burn after taking damage.</summary>
        public const float BurnDuration = 2.5f;
        /// <summary>How long each flame lasts once spawned.</summary>
        public const float TrailLifetime = 1.5f;
        /// <summary>How wide a flame is, from its middle out.</summary>
        public const float TrailRadius = 0.8f;
        /// <summary>Fire damage per second to anything standing in one, per stack.</summary>
        public const float DpsPerStack = 35f;
        /// <summary>
        /// Fire damage comes in ticks this far apart; spread evenly, 35 DPS is 8.75 a tick.
        /// </summary>
        public const float TickInterval = 0.25f;

        /// <summary>
        /// The burning and the flames live in FlameOnBehaviour; the card only makes sure the player
        /// has one.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            CardUtils.Ensure<CustomCards.Effects.FlameOnBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Taking damage sets you on fire, leaving a short-lived trail of flames that burns enemies.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            // "35 DPS" is DpsPerStack at one stack; update it along with the constant.
            return new CardInfoStat[]
            {
                Stat("Fire trail", "35 DPS"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }
    }
}
