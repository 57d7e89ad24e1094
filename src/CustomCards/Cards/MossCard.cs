using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Moss: while you stand still for a while your health comes back.
    /// </summary>
    public class MossCard : SimpleCard
    {
        public const string CardName = "Moss";
        /// <summary>Regen per stack, in health per second.</summary>
        public const float RegenPerStack = 15f;
        /// <summary>Standing still this long before the regen kicks in.</summary>
        public const float StillDelay = 1f;

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Stillness tracking and healing live in MossBehaviour; the card only makes sure the
            // player has one.
            CardUtils.Ensure<CustomCards.Effects.MossBehaviour>(player);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Regenerate health while standing still.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // "+15 HP/s" is RegenPerStack at one stack; two stacks would heal 30 HP/s.
            return new CardInfoStat[]
            {
                Stat("Regen while still", "+15 HP/s"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.NatureBrown;
        }
    }
}
