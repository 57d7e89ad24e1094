using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Tesla: bullets that hit can arc to another target nearby, including objects, at half
    /// damage. More stacks make an arc more likely.
    /// </summary>
    public class TeslaCard : SimpleCard
    {
        public const string CardName = "Tesla";
        /// <summary>Chance per stack for a hit to arc.</summary>
        public const float ChancePerStack = 0.3f;
        /// <summary>How far the arc reaches.</summary>
        public const float Range = 7f;
        /// <summary>How many more things an arc can jump to, however many stacks.</summary>
        public const int MaxTargets = 2;
        /// <summary>What each further hit is worth, as a share of the shot that set it off.</summary>
        public const float DamageShare = 0.5f;

        /// <summary>
        /// Tints the shots of whoever takes the card.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // electric blue shots
            gun.projectileColor = new Color(0.4f, 0.8f, 1f);
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Bullet hits can arc lightning to nearby targets, including objects.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            // The text is ChancePerStack and DamageShare at one stack; two stacks give a 60%
            // chance, and a 100-damage hit arcs for 50, to at most two more targets.
            return new CardInfoStat[]
            {
                Stat("Arc chance", "30%"),
                Stat("Arc damage", "50%"),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.TechWhite;
        }
    }
}
