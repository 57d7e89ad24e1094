namespace CustomCards.Cards
{
    /// <summary>
    /// Bloodthirsty: raises your damage a lot, but after a kill you can't control yourself —
    /// you charge at the closest enemy.
    /// </summary>
    public class BloodthirstyCard : SimpleCard
    {
        public const string CardName = "Bloodthirsty";
        /// <summary>Forced charge per stack.</summary>
        public const float DurationPerStack = 1f;
        /// <summary>Damage bonus per stack.</summary>
        public const float DamageBonusPerStack = 1f;

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Runs on every gain and multiplies the current damage again, with the factor worked
            // out from how many Bloodthirsty cards the player holds.
            gun.damage *= LinearStep(CardUtils.CountCard(player, CardName), DamageBonusPerStack, 0.1f);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Huge damage, but after a kill you can't stop yourself charging at the closest enemy.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // The stat text is written by hand; keep it in step with DamageBonusPerStack and
            // DurationPerStack.
            return new CardInfoStat[]
            {
                Stat("Damage", "+100%"),
                Stat("Forced charge after a kill", "1s", positive: false),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }
    }
}
