/*
 * Defines the Chicken card. Gaining it only passes the player to CardUtils.Ensure with
 * ChickenBehaviour, and the overrides below supply the card's title, description, rarity, stat
 * line and theme.
 */
using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>Chicken: run much faster while running away from the nearest enemy.</summary>
    public class ChickenCard : SimpleCard
    {
        public const string CardName = "Chicken";
        /// <summary>Extra speed added per stack, on top of the base movement speed.</summary>
        public const float SpeedBonusPerStack = 0.6f;

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // No gun or stat values change here when the card is gained; the behaviour is the only
            // thing requested.
            CardUtils.Ensure<CustomCards.Effects.ChickenBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Run much faster while running away from the nearest enemy.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // The "+60%" text is a fixed string matching SpeedBonusPerStack (0.6), so changing the
            // constant won't update this line.
            return new CardInfoStat[]
            {
                Stat("Speed when fleeing", "+60%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.NatureBrown;
        }
    }
}
