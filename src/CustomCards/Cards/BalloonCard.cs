using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CustomCards.Effects;
using UnityEngine;
using UnboundLib.Cards;

namespace CustomCards.Cards
{
    /// <summary>
    /// Balloon: while the bullet stays in the air it grows in size and damage. The sizing is
    /// Grow's own effect; this card reuses Grow's visuals and sounds.
    /// </summary>
    public class BalloonCard : CustomCard
    {
        /// <summary>
        /// Nothing to copy onto until Balloon's own card is registered.
        /// </summary>
        public const string CardName = "Balloon";

        public static CardInfo Card;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // size and damage come from Grow's own effect (copied from the Grow card below)
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        public override void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        /// <summary>
        /// Balloon is Grow with a twist, so rather than maintaining a parallel copy of Grow's
        /// objects, it borrows Grow's own: Grow's objectsToSpawn are copied onto Balloon's gun,
        /// with each grow effect swapped for a <see cref="BalloonGrow"/>.
        /// </summary>
        public static void CopyGrowEffect(CardInfo[] allCards)
        {
            if (Card == null)
                return;

            // Grow is matched by name, ignoring case and surrounding spaces.
            CardInfo grow = allCards.FirstOrDefault(c => c != null && c.cardName != null && c.cardName.Trim().ToLower() == "grow");
            if (grow == null)
            {
                CustomCardsPlugin.Log.LogWarning("Couldn't find the Grow card; Balloon will have no effect.");
                return;
            }

            // Instantiated spawn templates must keep their default (inactive) state, as with Grow's own.
            GameObject templateHolder = new GameObject("CustomCards_Templates");
            // Objects instantiated under an inactive parent stay inactive and get no Awake or
            // Start, so the templates sit idle.
            templateHolder.SetActive(false);
            // Kept across scene loads, because Balloon's gun keeps pointing at these templates.
            UnityEngine.Object.DontDestroyOnLoad(templateHolder);

            Gun growGun = grow.GetComponent<Gun>();
            List<ObjectsToSpawn> effects = new List<ObjectsToSpawn>();
            foreach (ObjectsToSpawn source in growGun.objectsToSpawn)
            {
                // The clone is shallow: its references still point at Grow's objects unless they
                // are replaced below.
                ObjectsToSpawn copy = CloneObjectsToSpawn(source);
                copy.stacks = 0;

                // Only entries with a TrickShot, inactive children included, get a private copy;
                // the rest are shared with Grow.
                if (source.AddToProjectile && source.AddToProjectile.GetComponentInChildren<TrickShot>(true))
                {
                    GameObject growTemplate = UnityEngine.Object.Instantiate(source.AddToProjectile, templateHolder.transform);
                    growTemplate.name = "CustomCards_BalloonEffect";
                    foreach (TrickShot trickShot in growTemplate.GetComponentsInChildren<TrickShot>(true))
                    {
                        BalloonGrow delayed = trickShot.gameObject.AddComponent<BalloonGrow>();
                        delayed.soundGrowExplosion = trickShot.soundGrowExplosion;
                        delayed.soundGrowWail = trickShot.soundGrowWail;
                        delayed.multiplier = trickShot.muiltiplier;
                        delayed.removeAt = trickShot.removeAt;
                        // DestroyImmediate removes the TrickShot now rather than at frame end, so
                        // the template never holds both components.
                        UnityEngine.Object.DestroyImmediate(trickShot);
                    }
                    copy.AddToProjectile = growTemplate;
                }

                effects.Add(copy);
            }

            // Replaces the whole array, dropping anything Balloon's gun held before.
            Card.GetComponent<Gun>().objectsToSpawn = effects.ToArray();
            CustomCardsPlugin.Log.LogInfo($"Balloon copied {effects.Count} effect(s) from Grow.");
        }

        private static ObjectsToSpawn CloneObjectsToSpawn(ObjectsToSpawn source)
        {
            ObjectsToSpawn copy = new ObjectsToSpawn();
            // Every instance field, public or private, so fields added to ObjectsToSpawn come
            // along too.
            foreach (FieldInfo field in typeof(ObjectsToSpawn).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))
            {
                field.SetValue(copy, field.GetValue(source));
            }
            return copy;
        }

        protected override string GetTitle()
        {
            return CardName;
        }
        protected override string GetDescription()
        {
            return "Bullets grow in size and damage the longer they stay in the air.";
        }
        protected override GameObject GetCardArt()
        {
            return null;
        }
        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }
        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[] { };
        }
        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.FirepowerYellow;
        }
        public override string GetModName()
        {
            return CustomCardsPlugin.ModInitials;
        }
    }
}
