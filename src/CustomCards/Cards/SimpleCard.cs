using UnityEngine;
using UnboundLib.Cards;

namespace CustomCards.Cards
{
    /// <summary>
    /// The base of the mod's cards: no card art, the mod's initials, and nothing done on setup,
    /// add or remove until a card overrides it.
    /// </summary>
    public abstract class SimpleCard : CustomCard
    {
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        public override void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        /// <summary>A stat line on the card.</summary>
        protected static CardInfoStat Stat(string stat, string amount, bool positive = true)
        {
            return new CardInfoStat { positive = positive, stat = stat, amount = amount };
        }

        /// <summary>
        /// The factor that takes a stat from 1 + perStack * stacks to 1 + perStack * (stacks + 1),
        /// neither side below floor, so each card adds the same amount rather than compounding.
        /// </summary>
        protected static float LinearStep(int stacks, float perStack, float floor)
        {
            return Mathf.Max(floor, 1f + perStack * (stacks + 1)) / Mathf.Max(floor, 1f + perStack * stacks);
        }

        protected override GameObject GetCardArt()
        {
            return null;
        }
        public override string GetModName()
        {
            return CustomCardsPlugin.ModInitials;
        }
    }
}
