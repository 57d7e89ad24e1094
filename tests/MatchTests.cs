/*
 * Plays real versus matches. Join joins the keyboard player with Space and a second player with
 * Pad1, and the commands then pick cards, start "versus", aim and fire for both ids. The tests
 * cover effects that span points and pick phases: Greed's picks, Roulette's stat changes, Doubling
 * cherry copies, health and ammo at a point's start, Phoenix, Treasure map and the point-end
 * cleanup. Fresh with a seed fixes the random outcomes that some tests depend on. Stats and Rolled
 * check Roulette by comparing nine stats before and after.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CustomCards.Effects;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class MatchTests
    {
        /// <summary>
        /// Order matches the array Stats returns. Index 3, Ammo, changes by a count; every other
        /// entry changes by a percentage.
        /// </summary>
        private static readonly string[] Names = { "Damage", "Attack speed", "Reload speed", "Ammo", "HP", "Movement speed", "Bullet speed", "Block cooldown", "Jump height" };
        private readonly Game game;

        public MatchTests(Game game)
        {
            this.game = game;
            game.Fresh();
        }

        [Fact]
        public void GreedGivesTwoPicksAtOnceThenSkipsALaterPickButNotOthers()
        {
            game.Fresh(6);
            Join("pick 0 Greed", "pick 1 Careful planning", "versus", "frames 300");
            // Greed hands over two more picks at once, so player 0 holds Greed and two others (3)
            // while player 1 has one card.
            Assert.Equal(new[] { 3, 1 }, Hands());
            // player 1 wins the point; with this seed player 0's next pick is skipped
            Assert.Contains("Shown: GREED - PICK SKIPPED", game.Do("aim 1 -1 0.08", "hold 1 fire", "frames 90", "screen"));
            game.Do("frames 130");
            // Player 1 gets its next pick (2) while player 0 stays at 3: the skip hits only the
            // Greed holder.
            Assert.Equal(new[] { 3, 2 }, Hands());
        }

        [Fact]
        public void RouletteAppliesTheFourChangesItShows()
        {
            Join("pick 0 Roulette", "versus", "frames 30");
            Player you = game.Player(0);
            // The offer line reads "Offered: Roulette (…)". The slice [19..^1] drops the
            // 19-character prefix and the closing bracket, leaving rows split by ", ".
            string offered = game.Do("screen").Split('\n').First(l => l.StartsWith("Offered: Roulette ("));
            float[] before = Stats(you);
            game.Do("frames 40");
            Rolled(offered[19..^1].Split(", "), before, Stats(you));
            // outside a pick: spun, applied and shown for a while; the Doubling cherry copy takes the new hand and replays it
            game.Fresh();
            game.OpenTestMap();
            game.Do("click Dummies", "click Shooting at you", "click Cards", "click Doubling cherry", "frames 30");
            you = game.Player(0);
            before = Stats(you);
            // The banner line "Shown: ROULETTE: " is 17 characters long, and its rows are split by
            // three spaces.
            string shown = game.Do("click Roulette", "frames 35", "screen").Split('\n')[0];
            Assert.StartsWith("Shown: ROULETTE: ", shown);
            Rolled(shown[17..].Split("   "), before, Stats(you));
            // The copy's nine stats equal the holder's, so the copy replayed the newly rolled
            // hand.
            Assert.Equal(Stats(you), Stats(Copies().Single()));
            Assert.DoesNotContain("ROULETTE", game.Do("frames 160", "screen"));
        }

        [Fact]
        public void DoublingCherryCopyJoinsTheBattleAndMirrorsItsHolder()
        {
            // After 175 frames the copy has joined with half health, 50/50, and damage x0.5.
            Assert.Contains("HP 50/50, alive, cards: Doubling cherry; damage x0.5", Join("pick 0 Doubling cherry", "versus", "frames 175", "status"));
            Player you = game.Player(0), copy = Copies().Single();
            Assert.True(copy.transform.position.y > you.transform.position.y);
            Assert.Equal(you.data.currentCards, copy.data.currentCards);
            // Damage from its own holder leaves the copy at 50.
            copy.data.healthHandler.CallTakeDamage(Vector2.up * 20, copy.transform.position, null, you);
            Assert.Equal(50, copy.data.health);
            game.Do("hold 0 right", "frames 30", "release 0 right", "aim 0 1 0.08", "hold 0 fire", "frames 3");
            Assert.True(copy.transform.position.x > -17);
            // After you walk right, the copy has left its start and tracks your x to one decimal.
            Assert.Equal(you.transform.position.x, copy.transform.position.x, 1);
            // A bullet owned by the copy shows that it fires alongside its holder.
            Assert.Contains(Object.FindObjectsOfType<ProjectileHit>(), b => b.ownPlayer == copy);
            // the two of them win the point: the copy goes, and comes back next battle
            game.Do("frames 60");
            Assert.Empty(Copies());
            game.Do("release 0 fire", "frames 200");
            Assert.Single(Copies());
        }

        [Fact]
        public void DoublingCherryGivenDuringABattleGivesEachCopyTheHandOnce()
        {
            game.OpenTestMap();
            // Stops the shooter and keeps the old setting, which outlives a fresh game, so it can
            // be restored at the end.
            bool firing = game.Shooting(false);
            string[] one = game.Do("click Doubling cherry", "frames 60", "status").Split('\n');
            // Two lines match, the holder and one copy, each at 50/50 with damage x0.5.
            Assert.Equal(2, one.Count(l => l.Contains("HP 50/50, alive, cards: Doubling cherry; damage x0.5,")));
            string[] two = game.Do("click Doubling cherry", "frames 60", "status").Split('\n');
            // A second cherry gives four lines at 25/25 with both cherries and damage x0.25. Each
            // player got the hand once rather than copies copying copies.
            Assert.Equal(4, two.Count(l => l.Contains("HP 25/25, alive, cards: Doubling cherry, Doubling cherry; damage x0.25,")));
            game.Shooting(firing);
        }

        [Fact]
        public void PlayersComeBackAfterThePicksWithFullHealthAndAFullMagazine()
        {
            // the Doubling cherry holder wins the point and its Roulette rolls HP +30% among others
            Assert.Contains("Player 0 (team 0): at (-18, -11), HP 65/65", Join("pick 0 Doubling cherry", "versus", "frames 175", "pick 0 Roulette",
                "aim 0 1 0.08", "hold 0 fire", "frames 90", "release 0 fire", "frames 230", "status"));
            // player 1 kills player 0, whose Roulette, taken while dead, rolls Ammo -1: the next point's first magazine holds two
            game.Fresh();
            // Player 1 wins the point while player 0 is dead, and player 0 then holds fire into
            // the next point.
            Join("pick 0 Quick shot", "pick 1 Tank", "versus", "frames 175", "pick 0 Roulette", "aim 1 -1 0.08", "hold 1 fire", "frames 60", "release 1 fire",
                "frames 250", "aim 0 1 0.08", "hold 0 fire");
            HashSet<ProjectileHit> shots = new HashSet<ProjectileHit>();
            // Polls every frame for 45 frames because bullets can vanish between snapshots. The
            // set counts each bullet once however many frames it was seen, so 2 means the first
            // magazine fired two shots.
            for (int i = 0; i < 45; i++)
            {
                shots.UnionWith(Object.FindObjectsOfType<ProjectileHit>().Where(b => b.ownPlayer == game.Player(0)));
                game.Do("frames 1");
            }
            Assert.Equal(2, shots.Count);
        }

        [Fact]
        public void APhoenixRespawnKeepsThePointGoing()
        {
            // Each pick waits 76 frames for the pick phase. Transcendence then drains player 0 to
            // death within 540 frames.
            Join("pick 0 Greed", "versus", "frames 30", "pick 0 Phoenix", "frames 76", "pick 0 Transcendence", "frames 76", "frames 540");
            Assert.True(game.Player(0).data.dead);
            game.Do("frames 130");
            Assert.False(game.Player(0).data.dead);
            // Player 0 is back within 130 frames and the battle never ended, so the respawn kept
            // the point going.
            Assert.True(GameManager.instance.battleOngoing);
        }

        [Fact]
        public void TreasureMapXGivesEightSecondsOfBoostedStats()
        {
            Join("pick 0 Treasure map", "versus", "frames 160");
            // The X is placed at x 8 or more, which 160 frames of walking right reaches.
            Assert.True(GameObject.Find("CustomCards_TreasureX").transform.position.x >= 8);
            string status = game.Do("hold 0 right", "frames 160", "release 0 right", "status");
            Assert.Null(GameObject.Find("CustomCards_TreasureX"));
            Assert.NotNull(GameObject.Find("CustomCards_TreasureChest"));
            // On reaching the X it turns into a chest and boosts the stats: attack speed 0.3 / 1.3
            // ≈ 0.231 s, along with the other listed multipliers and block cooldown 0.77.
            Assert.Contains("damage x1.3, attack speed 0.231s, move x1.25, jump x1.15, regen 10/s", status);
            Assert.Equal(0.77f, game.Player(0).data.block.cdMultiplier, 3);
            // 480 frames later every stat is back to its base value.
            Assert.Contains("damage x1, attack speed 0.3s, move x1, jump x1, regen 0/s", game.Do("frames 480", "status"));
        }

        [Fact]
        public void WoundedAndTopsyTurvyStartOverEachPoint()
        {
            Join("pick 0 Topsy Turvy", "pick 1 Greed", "versus", "frames 80", "pick 1 I've been wounded!", "frames 76", "pick 1 Tank", "frames 160",
                "pick 0 Piercer", "pick 1 Piercer", "aim 0 1 0.08", "aim 1 -1 0.08", "hold 0 fire", "frames 80");
            Player foe = game.Player(1);
            // three hits: below 25% and swapped, so fire blocks; the fourth ends the point
            Assert.True(WoundedBehaviour.Hidden(foe));
            Assert.False(Fires());
            game.Do("frames 300");
            // After 300 frames a new point has begun, and the foe is visible and can fire again,
            // so both effects were reset.
            Assert.False(WoundedBehaviour.Hidden(foe));
            Assert.True(Fires());
            game.Do("frames 80");
            // Player 0 is still holding fire, so the fresh point's hits bring the hiding back.
            Assert.True(WoundedBehaviour.Hidden(foe));
        }

        private string Join(params string[] commands)
        {
            // 70 frames reach the main menu before Space and Pad1 join the two players.
            game.Do("frames 70", "key Space", "key Pad1");
            return game.Do(commands);
        }

        /// <summary>
        /// Hand sizes in player id order: [player 0, player 1].
        /// </summary>
        private int[] Hands() => new[] { game.Player(0).data.currentCards.Count, game.Player(1).data.currentCards.Count };

        /// <summary>
        /// Copies are found by their CherryClone component, so holders never count.
        /// </summary>
        private static Player[] Copies() => Object.FindObjectsOfType<CherryClone>().Select(c => c.GetComponent<Player>()).ToArray();

        private bool Fires()
        {
            // Taps fire for two frames. The result is true if any bullet owned by player 1 exists,
            // so a blocked shot reads false.
            game.Do("hold 1 fire", "frames 2", "release 1 fire");
            return Object.FindObjectsOfType<ProjectileHit>().Any(b => b.ownPlayer == game.Player(1));
        }

        private static float[] Stats(Player p)
        {
            Gun g = p.data.weaponHandler.gun;
            GunAmmo a = g.GetComponentInChildren<GunAmmo>();
            // Attack speed and reload multiplier are inverted so that these entries also change by
            // the shown ratio 1 + v/100, like the others.
            return new[] { g.damage, 1 / g.attackSpeed, 1 / a.reloadTimeMultiplier, a.maxAmmo, p.data.maxHealth, p.data.stats.movementSpeed, g.projectileSpeed, p.data.block.cdMultiplier, p.data.stats.jump };
        }

        // each row ("Damage +30%", "Ammo -1") changed its stat by that much, the other stats stayed
        private static void Rolled(string[] rows, float[] before, float[] after)
        {
            Assert.Equal(4, rows.Length);
            for (int i = 0; i < 9; i++)
            {
                // A stat not among the rows gets v = 0, which means a ratio of 1 or an ammo
                // difference of 0, so it must be unchanged.
                string row = rows.FirstOrDefault(r => r.StartsWith(Names[i] + " "));
                // "Damage +30%" leaves " +30" after the name and the trimmed %, which parses to 30
                // and an expected ratio of 1.3. "Ammo -1" gives −1 as an expected difference.
                float v = row == null ? 0 : float.Parse(row[Names[i].Length..].TrimEnd('%'), CultureInfo.InvariantCulture);
                Assert.Equal(i == 3 ? v : 1 + v / 100, i == 3 ? after[i] - before[i] : after[i] / before[i], 2);
            }
        }

        [Fact]
        public void TreasureMarkersAndChestsGoAtPointEnd()
        {
            // Seed 2 gives both players Treasure map; player 0 walks to its X and leaves a chest.
            game.Fresh(2);
            Join("pick 0 Treasure map", "pick 1 Treasure map", "versus", "frames 160", "hold 0 right", "frames 160", "release 0 right");
            Assert.NotNull(GameObject.Find("CustomCards_TreasureX"));
            Assert.NotNull(GameObject.Find("CustomCards_TreasureChest"));
            // Player 0 shoots player 1 to end the point, and both the X and the chest are removed.
            game.Do("aim 0 1 0", "hold 0 fire", "frames 30");
            Assert.Null(GameObject.Find("CustomCards_TreasureX"));
            Assert.Null(GameObject.Find("CustomCards_TreasureChest"));
        }

        [Fact]
        public void BloodthirstyChargeEndsWhenTheNextPointStarts()
        {
            // three Greeds bring four Bloodthirsty: the kill's 4 s charge outlasts the 3 s between points
            Join("pick 0 Greed", "versus", "frames 30");
            foreach (string card in new[] { "Greed", "Greed", "Bloodthirsty", "Bloodthirsty", "Bloodthirsty", "Bloodthirsty" })
            {
                game.Do("pick 0 " + card, "frames 76");
            }
            game.Do("frames 140", "aim 0 1 0.08", "hold 0 fire", "frames 30", "release 0 fire", "frames 280");
            // Back at spawn x −18 after the next point starts, so the charge did not carry over.
            Assert.Equal(-18f, game.Player(0).transform.position.x, 1);
        }
    }
}
