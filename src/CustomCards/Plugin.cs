/*
 * Mod entry point that BepInEx loads. Awake stores the instance and logger, then applies the
 * Harmony patches. Start registers each card with UnboundLib and wires the hooks and callbacks
 * their effects use. Start then ends with the test map.
 */
using BepInEx;
using BepInEx.Logging;
using CustomCards.Cards;
using CustomCards.Effects;
using CustomCards.Patches;
using CustomCards.Testing;
using HarmonyLib;
using UnboundLib;
using UnboundLib.Cards;
using UnboundLib.Utils;

namespace CustomCards
{
    /// <summary>
    /// With hard dependencies BepInEx loads this plugin only when both plugins are present, and
    /// loads them first.
    /// </summary>
    [BepInDependency("com.willis.rounds.unbound", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("pykess.rounds.plugins.moddingutils", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(ModId, ModName, Version)]
    [BepInProcess("Rounds.exe")]
    public class CustomCardsPlugin : BaseUnityPlugin
    {
        public const string ModId = "com.custom.rounds.customcards";
        public const string ModName = "Marlow's Deck";
        public const string Version = "0.10.12";
        public const string ModInitials = "HC";

        /// <summary>
        /// Static, so static patch and effect classes can log; it stays null until Awake runs.
        /// </summary>
        internal static ManualLogSource Log;
        internal static CustomCardsPlugin Instance;

        private void Awake()
        {
            Instance = this;
            Log = Logger;
            // PatchAll applies every [HarmonyPatch] class in this assembly, the damage-log patches
            // among them, before Start builds any card.
            new Harmony(ModId).PatchAll();
            Log.LogInfo("Patches applied.");
        }

        void Start()
        {
            CustomCard.BuildCard<DemoCard>();
            CustomCard.BuildCard<NeoCard>();
            // The callback gets the built CardInfo and keeps it on BalloonCard.Card for code that
            // needs that card later.
            CustomCard.BuildCard<BalloonCard>(card => BalloonCard.Card = card);
            CustomCard.BuildCard<PiercerCard>();
            CustomCard.BuildCard<NormalizeCard>();
            CustomCard.BuildCard<GreedCard>();
            // A card's hook registration follows its BuildCard call, keeping each card's setup
            // together.
            GreedPicks.RegisterHooks();
            CustomCard.BuildCard<TopsyTurvyCard>();
            Patches.TopsyTurvy.RegisterHooks();
            CustomCard.BuildCard<PlatingCard>();
            CustomCard.BuildCard<MossCard>();
            CustomCard.BuildCard<TreasureMapCard>();
            CustomCard.BuildCard<BloodthirstyCard>();
            CustomCard.BuildCard<FragileCard>();
            CustomCard.BuildCard<OneManArmyCard>();
            CustomCard.BuildCard<DetonaterCard>();
            CustomCard.BuildCard<RocketBootsCard>();
            CustomCard.BuildCard<TeslaCard>();
            CustomCard.BuildCard<ChickenCard>();
            CustomCard.BuildCard<WoundedCard>();
            CustomCard.BuildCard<SlipperyCard>();
            CustomCard.BuildCard<ForcePushCard>();
            CustomCard.BuildCard<FlameOnCard>();
            CustomCard.BuildCard<RouletteCard>();
            CustomCard.BuildCard<TranscendenceCard>();
            CustomCard.BuildCard<DoublingCherryCard>();
            DoublingCherry.RegisterHooks();
            TreasureMap.RegisterHooks();
            PerPointResets.RegisterHooks();
            // These two methods are handed to CardManager to run against the loaded cards, not
            // just the ones built above.
            CardManager.AddAllCardsCallback(BalloonCard.CopyGrowEffect);
            CardManager.AddAllCardsCallback(DetonaterCard.FindExplosion);
            // Runs last, once every card and hook above is registered.
            TestMap.Init();
        }
    }
}
