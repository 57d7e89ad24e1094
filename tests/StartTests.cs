/*
 * Tests plugin start-up and the text command channel. Both tests share the "game" collection
 * fixture, and each calls Fresh first. The first test checks the start-up log lines, the card
 * count and where the test-map menu button goes. The second checks that status, unknown commands
 * and unknown card names each get a text reply.
 */
using System.Linq;
using UnboundLib.Utils;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class StartTests
    {
        private readonly Game game;

        public StartTests(Game game)
        {
            this.game = game;
            game.Fresh();
        }

        [Fact]
        public void PluginLoadsBuildsCardsAndAddsTheMenuButton()
        {
            Assert.Contains("[Info   :Marlow's Deck] Patches applied.", BepInEx.Logging.Logger.Lines);
            Assert.Contains("[Info   :Marlow's Deck] Balloon copied 1 effect(s) from Grow.", BepInEx.Logging.Logger.Lines);
            // No start-up log line may contain "couldn't find".
            Assert.DoesNotContain(BepInEx.Logging.Logger.Lines, l => l.Contains("couldn't find"));
            Assert.Equal(24, CardManager.cards.Values.Count(c => c.category == "HC"));

            game.Do("frames 70");
            Transform content = GameObject.Find("/Game/UI/UI_MainMenu/Canvas/ListSelector/LOCAL/Group/Grid/Scroll View/Viewport/Content").transform;
            // The test-map entry must be the sibling directly after the existing "Test" entry.
            int test = content.Find("Test").GetSiblingIndex();
            Assert.Equal("CC Test Map", content.GetChild(test + 1).name);
            // After another 70 frames there must still be exactly one such entry.
            game.Do("frames 70");
            Assert.Single(content.Cast<Transform>(), t => t.name == "CC Test Map");
        }

        [Fact]
        public void StatusShowsWhoJoinedAndOddInputIsAnswered()
        {
            Assert.Equal("Nobody has joined.", game.Do("status"));
            string status = game.Do("key Space", "status");
            Assert.StartsWith("Player 0 (team 0)", status);
            Assert.Contains("HP 100/100, alive, no cards", status);
            Assert.StartsWith("Unknown command", game.Do("jump around"));
            Assert.Equal("No card called 'Nope'.", game.Do("pick 0 Nope"));
        }
    }
}
