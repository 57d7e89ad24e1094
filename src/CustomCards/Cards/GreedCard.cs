using CustomCards.Patches;
using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Greed: two extra picks right away, but every pick phase after that may skip your pick.
    /// More stacks, more likely to be skipped.
    /// </summary>
    public class GreedCard : SimpleCard
    {
        public const string CardName = "Greed";

        /// <summary>Chance a pick is skipped: 25% a card, at most 1.</summary>
        public static float SkipChance(int stacks)
        {
            return Mathf.Clamp01(0.25f * stacks);
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // clones of yourself don't get extra picks
            if (CustomCards.Effects.DoublingCherry.IsClone(player))
                return;

            GreedPicks.AddBonusPicks(player.playerID, 2);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Take two extra picks now, but any pick after that might be skipped.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Extra picks now", "+2"),
                Stat("Chance a pick is skipped", "25%", positive: false),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.EvilPurple;
        }
    }
}
