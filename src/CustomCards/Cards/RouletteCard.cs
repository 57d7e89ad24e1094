using System.Linq;
using CustomCards.Effects;
using UnboundLib.Cards;

namespace CustomCards.Cards
{
    /// <summary>
    /// Roulette: changes four random stats, good or bad, with nothing telling you which. The
    /// roll is applied when the card is gained.
    /// </summary>
    public class RouletteCard : SimpleCard
    {
        public const string CardName = "Roulette";

        /// <summary>
        /// Each card instance carries its own RouletteRoll, which OnAddCard reads back through
        /// GetComponent.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // the roll rides on the card itself
            cardInfo.gameObject.AddComponent<RouletteRoll>();
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // clones of yourself replay your rolls instead
            Player owner = CustomCards.Effects.DoublingCherry.MasterOf(player);
            // A clone replays the owner's rolls by position: holding n Roulette cards already, it
            // takes the owner's roll n. If the owner has fewer rolls, nothing is applied, and a
            // clone never spins.
            if (owner != null)
            {
                RouletteHistory ownerHistory = owner.GetComponent<RouletteHistory>();
                int copyCount = CardUtils.CountCard(player, CardName);
                if (ownerHistory != null && copyCount < ownerHistory.rolls.Count)
                    Roulette.Apply(player, ownerHistory.rolls[copyCount], showText: false);
                return;
            }

            // a first card starts a fresh history (so later gains line up too)
            if (CardUtils.CountCard(player, CardName) == 0)
            {
                // Clearing the history on the first card keeps roll indices starting at zero,
                // which the clone replay above relies on.
                RouletteHistory stale = player.GetComponent<RouletteHistory>();
                if (stale != null)
                    stale.rolls.Clear();
            }

            // Without a stored roll, only an offline game or the master client spins, so just one
            // client rolls and sends it.
            RouletteRoll roll = GetComponent<RouletteRoll>();
            if (roll != null && roll.TryGetRoll(out Roulette.Roll spun))
            {
                Roulette.Apply(player, spun, showText: false);
            }
            else if (Photon.Pun.PhotonNetwork.OfflineMode || Photon.Pun.PhotonNetwork.IsMasterClient)
            {
                // no roll on the card: roll here, so the spin still happens for whoever gains it
                Roulette.SpinAndSend(player);
            }
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Four random stats change, good or bad. What you see is what you get.";
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }
        protected override CardInfoStat[] GetStats()
        {
            // One placeholder line per changed stat, so the card shows how many stats change but
            // not which.
            return Enumerable.Range(0, Roulette.StatCount).Select(_ => Stat(RouletteRoll.Placeholder, "?")).ToArray();
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.ColdBlue;
        }
    }
}
