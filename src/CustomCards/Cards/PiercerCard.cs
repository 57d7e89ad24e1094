namespace CustomCards.Cards
{
    /// <summary>
    /// Piercer: your bullets clash with bullets they meet at 45° or more. More Piercer cuts the
    /// other bullet; equal Piercer bounces both.
    /// </summary>
    public class PiercerCard : SimpleCard
    {
        public const string CardName = "Piercer";

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Bullets clash with bullets they meet. More Piercer cuts through, equal Piercer bounces both.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Bullet clash", "Cuts weaker bullets"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.FirepowerYellow;
        }
    }
}
