using Photon.Pun;
using UnityEngine;

namespace CustomCards.Cards
{
    /// <summary>
    /// Doubling cherry: doubles how many of you there are. Your copies copy every move you make
    /// and carry your cards, but everyone is weaker.
    /// </summary>
    public class DoublingCherryCard : SimpleCard
    {
        public const string CardName = "Doubling cherry";
        /// <summary>How high above you the copy appears.</summary>
        public const float SpawnHeight = 1.6f;
        /// <summary>Keep the number of copies sane with lots of stacks.</summary>
        public const int MaxCopies = 31;

        /// <summary>Twice as many of you each stack: 1=2, 2=4, 3=8...</summary>
        public static int CopiesFor(int stacks)
        {
            // Copies exclude you: 1 stack gives 1 copy, 2 give 3, 3 give 7, and from 5 stacks on
            // it stays at 31. Capping the shift at 10 keeps it well inside an int.
            return stacks > 0 ? Mathf.Min(MaxCopies, (1 << Mathf.Min(stacks, 10)) - 1) : 0;
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // everyone is weaker: half the damage and half the health
            gun.damage = 0.5f;
            // These are card stat multipliers, not absolute values.
            statModifiers.health = 0.5f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // clones of yourself can't make copies of themselves
            if (CustomCards.Effects.DoublingCherry.IsClone(player))
                return;

            // The clone check comes first, so a clone gaining this card neither spawns copies nor
            // logs the warning below. Online, no copies are spawned.
            if (!PhotonNetwork.OfflineMode)
            {
                CustomCardsPlugin.Log.LogWarning("Doubling cherry only works in local games for now.");
                return;
            }

            // The spawn is requested from the player's DoublingCherryOwner, which does the actual
            // spawning.
            CardUtils.Ensure<CustomCards.Effects.DoublingCherryOwner>(player).RequestSpawn();
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Doubles how many of you there are. Your copies copy your every move and carry your cards, but everyone's weaker.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Copies of you", "x2"),
                Stat("Damage", "-50%", false),
                Stat("HP", "-50%", false),
            };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }
    }
}
