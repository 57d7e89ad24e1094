// Stand-in for UnboundLib's CustomCard: the base of the mod's cards, and BuildCard, which makes and registers a card object.
using System;
using Photon.Pun;
using UnboundLib.Utils;
using UnityEngine;

namespace UnboundLib.Cards
{
    public abstract class CustomCard : MonoBehaviour
    {
        protected abstract string GetTitle();
        protected abstract string GetDescription();
        protected abstract GameObject GetCardArt();
        protected abstract CardInfo.Rarity GetRarity();
        protected abstract CardInfoStat[] GetStats();
        protected abstract CardThemeColor.CardThemeColorType GetTheme();

        public virtual string GetModName()
        {
            return "Modded";
        }

        public virtual void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public virtual void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        public virtual void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        // Makes the card object (inactive, kept across scenes and engine resets), fills its CardInfo from the Get* methods,
        // runs SetupCard, registers it under GetModName() and hands it to the callback.
        public static void BuildCard<T>(Action<CardInfo> callback = null) where T : CustomCard
        {
            GameObject obj = new GameObject(typeof(T).Name);
            obj.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(obj);
            CardInfo info = obj.AddComponent<CardInfo>();
            Gun cardGun = obj.AddComponent<Gun>();
            ApplyCardStats stats = obj.AddComponent<ApplyCardStats>();
            CharacterStatModifiers modifiers = obj.AddComponent<CharacterStatModifiers>();
            Block cardBlock = obj.AddComponent<Block>();
            obj.AddComponent<PhotonView>();
            T card = obj.AddComponent<T>();

            info.cardName = card.GetTitle();
            info.rarity = card.GetRarity();
            info.cardStats = card.GetStats() ?? new CardInfoStat[0];
            info.allowMultiple = true;
            info.sourceCard = info;
            string modName = card.GetModName();
            obj.name = "__" + modName + "__" + info.cardName;

            card.SetupCard(info, cardGun, stats, modifiers, cardBlock);
            CardManager.Register(info, modName);
            callback?.Invoke(info);
        }
    }
}
