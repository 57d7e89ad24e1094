/*
 * Describes the One Man Army card and, when a player gains it, has CardUtils.Ensure put a
 * OneManArmyBehaviour on that player. The title, description, Uncommon rarity, stat line and
 * yellow theme are what the card shows.
 */
namespace CustomCards.Cards
{
    /// <summary>One Man Army: bullets do +30% damage per card for each enemy close to you.</summary>
    public class OneManArmyCard : SimpleCard
    {
        public const string CardName = "One Man Army";

        /// <summary>
        /// Takes no note of how many copies the player already holds. Removal falls to SimpleCard's
        /// empty OnRemoveCard, which does nothing about the behaviour.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            CardUtils.Ensure<CustomCards.Effects.OneManArmyBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Your bullets do more damage for every enemy near you.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Damage per nearby enemy", "+30%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.FirepowerYellow;
        }
    }
}
