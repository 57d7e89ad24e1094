/*
 * Tests the test map panel tab by tab: Cards, Dummies, Objects, Tools and the damage log. It
 * clicks buttons, types and moves the mouse by command, then checks the panel text and the objects
 * in the scene. Dispose turns the shooter's firing back on and returns the Cards tab to You with
 * All mods selected, since the panel's state outlives a fresh game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class PanelTests : System.IDisposable
    {
        private readonly Game game;

        public PanelTests(Game game)
        {
            this.game = game;
            game.Fresh();
        }

        // The panel and the shooter's firing outlive a fresh game: give them back as they start.
        public void Dispose()
        {
            if (game.Do("click Dummies", "screen").Contains("[ ] Shooting")) game.Do("click Shooting at you");
            game.Do("click Cards", "click You", "click All mods");
        }

        private string Shoot(int frames = 20) => game.Do("aim 0 1 0", "hold 0 fire", "release 0 fire", "frames " + frames, "screen");

        private static NetworkPhysicsObject[] Props() => Object.FindObjectsOfType<NetworkPhysicsObject>();

        [Fact]
        public void F2HidesAndShowsThePanelAndTheMouseOverItLocksControls()
        {
            game.OpenTestMap();
            string s = game.Do("key F2", "screen");
            Assert.Contains("F2: show test map panel", s);
            Assert.DoesNotContain("TEST MAP", s);
            Assert.Contains("TEST MAP   (F2 hides)", game.Do("key F2", "screen"));
            Player you = game.Player(0);
            // With the mouse over the panel, holding right leaves you at x 0. Moving the mouse to
            // the screen centre frees the controls, and you move right.
            game.Do("mouse 100 500", "hold 0 right", "frames 20");
            Assert.Equal(0f, you.transform.position.x);
            game.Do("mouse 960 540", "frames 20", "release 0 right");
            Assert.True(you.transform.position.x > 1f);
        }

        [Fact]
        public void CardsTabListsFiltersAndGivesAndRemovesCards()
        {
            // The map opens without anyone joined, so the panel asks you to join, while the card
            // list already shows each card's rarity and source.
            game.Do("frames 70", "click TEST MAP", "frames 2");
            string s = game.Do("screen");
            Assert.Contains("Press jump (or any controller button) to join first.", s);
            Assert.Contains("[Bloodthirsty   Common · HC]", s);
            Assert.Contains("[Grow   Uncommon · Vanilla]", s);
            // Three frames after joining, the target dummy is not there yet, so choosing it gives
            // the respawn hint.
            s = game.Do("key Space", "frames 3", "click Target dummy", "screen");
            Assert.Contains("That dummy isn't here. Dummies tab → Respawn missing dummies.", s);
            // Searching "sh" lists Force push and Quick shot; the HC filter then narrows the list
            // to Force push.
            s = game.Do("frames 60", "type Search sh", "screen");
            Assert.Equal(new[] { "[Force push   Uncommon · HC]", "[Quick shot   Common · Vanilla]" }, s.Split('\n').Where(l => l.Contains(" · ")));
            s = game.Do("click HC", "screen");
            Assert.Equal(new[] { "[Force push   Uncommon · HC]" }, s.Split('\n').Where(l => l.Contains(" · ")));
            // Both cards go to the target dummy. The first Remove button takes off Force push, and
            // after 31 frames only Plating is left.
            game.Do("click Force push", "click ×", "click Plating");
            Player target = game.Player(1);
            Assert.Contains("Loadout (2 cards)\n1. Force push\n[Remove]\n2. Plating\n[Remove]", game.Do("screen"));
            game.Do("click Remove", "frames 31");
            Assert.Equal("Plating", target.data.currentCards.Single().cardName);
            // Remove all cards empties the hands of both the target and you.
            game.Do("click Remove all cards", "frames 20");
            Assert.Empty(target.data.currentCards);
            Assert.Empty(game.Player(0).data.currentCards);
        }

        [Fact]
        public void DummiesTabShowsStatsAndSetsHealthFiringAndPlaces()
        {
            game.OpenTestMap();
            game.Do("click Dummies", "click Shooting at you");
            // One 55 hit leaves 45 HP, and over a 3 s window that is 55 / 3 ≈ 18.3 DPS.
            Assert.Contains("HP 45 / 100    DPS (3s) 18.3\nTotal 55 over 1 hits    Biggest hit 55", Shoot());
            Assert.Contains("HP 500 / 500    DPS (3s) 0\nTotal 0 over 0 hits    Biggest hit 0", game.Do("click Reset stats", "click 500", "frames 1", "screen"));
            // The interval stops at 0.1 s going down and at 5.0 s going up. Eight steps down from
            // 5.0 reach 1.0, so each step there is 0.5 s.
            Assert.Contains("Fires every 0.1s", game.Do(Enumerable.Repeat("click −", 12).Append("screen").ToArray()));
            Assert.Contains("Fires every 5.0s", game.Do(Enumerable.Repeat("click +", 20).Append("screen").ToArray()));
            Assert.Contains("Fires every 1.0s", game.Do(Enumerable.Repeat("click −", 8).Append("frames 1").Append("screen").ToArray()));
            Gun gun = game.Player(2).data.weaponHandler.gun;
            // Halving the shooter's damage gives 0.5. Doubling it twice gives 2, and 55 × 2 = 110.
            // The 55 button sets it back to 1.
            game.Do("click ÷2");
            Assert.Equal(0.5f, gun.damage);
            Assert.Contains("Bullet damage 110", game.Do("click ×2", "click ×2", "frames 1", "screen"));
            game.Do("click 55");
            Assert.Equal(1f, gun.damage);

            Object.Destroy(game.Player(1).gameObject);
            // After the target is destroyed, respawning makes a new dummy, player id 3, at its
            // spot x 14.
            game.Do("frames 1", "click Respawn missing dummies", "frames 40");
            Assert.Equal(14f, game.Player(3).transform.position.x);
            game.Player(2).transform.position = new Vector3(-20f, -8f, 0f);
            // The shooter, moved away to x −20, is sent back to (−14, −7).
            game.Do("click Send dummies back to their spots");
            Assert.Equal(new Vector2(-14f, -7f), (Vector2)game.Player(2).transform.position);
        }

        [Fact]
        public void ObjectsTabTakesPropsAndDummiesOutAndBack()
        {
            game.OpenTestMap();
            // Clicking Box Big takes it out, leaving 5 props, and a second click puts it back at x
            // −18.2; Disable all and Enable all go from 0 props to 6.
            game.Do("click Objects", "click Box Big");
            Assert.Equal(5, Props().Length);
            game.Do("click Box Big");
            Assert.Equal(-18.2f, Props().Single(p => p.name.StartsWith("box_big")).transform.position.x, 2);
            game.Do("click Disable all");
            Assert.Empty(Props());
            game.Do("click Enable all");
            Assert.Equal(6, Props().Length);

            Player target = game.Player(1);
            target.data.health = 10f;
            // Taking a dummy out deactivates it. Putting it back restores full health and its spot
            // (14, −7).
            game.Do("click Target dummy");
            Assert.False(target.gameObject.activeSelf || target.data.isPlaying);
            game.Do("click Target dummy");
            Assert.True(target.gameObject.activeSelf && target.data.isPlaying);
            Assert.Equal(100f, target.data.health);
            Assert.Equal(new Vector2(14f, -7f), (Vector2)target.transform.position);
        }

        [Fact]
        public void ToolsTabResetsHealsMovesAndSetsSpeed()
        {
            game.OpenTestMap();
            Player you = game.Player(0);
            game.Do("click Treasure map", "click Tools", "frames 50");
            // 50 frames of the shooter's fire leave you at 45 before Heal to full.
            Assert.Equal(45f, you.data.health, 2);
            game.Do("click Heal to full");
            Assert.Equal(100f, you.data.health);
            // With the shooter's damage doubled, God mode keeps you alive through 60 frames of
            // fire, and you end up off spawn x 0.
            game.Do("click Dummies", "click ×2", "click Tools", "click God mode", "frames 60", "click God mode");
            Assert.False(you.data.dead);
            Assert.True(you.transform.position.x > 0.2f);
            game.Do("click Back to spawn");
            Assert.Equal(new Vector2(0f, -7f), (Vector2)you.transform.position);
            game.Do("hold 0 block", "release 0 block", "click Refill block");
            // Refill block sets the block counter to at least the cooldown right after a block
            // used it.
            Assert.True(you.data.block.counter >= you.data.block.Cooldown());
            game.Do("click Place Treasure map X");
            Assert.NotNull(GameObject.Find("CustomCards_TreasureX"));

            Props()[0].transform.position = new Vector3(40f, 40f, 0f);
            game.Do("click Reset physics objects", "frames 1");
            // Reset puts all six props back at y −5, including the one moved to (40, 40).
            Assert.Equal(6, Props().Count(p => p.transform.position.y == -5f));
            Shoot(2);
            Assert.NotEmpty(Object.FindObjectsOfType<ProjectileHit>());
            game.Do("click Clear bullets", "frames 20");
            Assert.Empty(Object.FindObjectsOfType<ProjectileHit>());
            Shoot(30);
            Assert.True(game.Player(1).data.health < 100f);
            // s is read before the speed buttons. It shows that Reset everything clears the log
            // and restores the target's health and spot but keeps your Treasure map.
            string s = game.Do("click Reset everything", "screen");
            Assert.Contains("No hits yet", s);
            Assert.Equal(100f, game.Player(1).data.health);
            Assert.Equal(14f, game.Player(1).transform.position.x);

            game.Do("click 0.25×");
            Assert.Equal(0.25f, Time.timeScale);
            game.Do("click 1×");
            Assert.Contains("Cards: Treasure map", s);
        }

        [Fact]
        public void DamageLogRecordsEachHitWithItsStepsAndFloatsItsNumber()
        {
            game.OpenTestMap();
            // The explosive bullet logs two hits: the bullet's 55 (100 → 45) and the explosion's
            // 40 (45 → 5), each with its floating number.
            string s = game.Do("click Explosive bullet", "aim 0 1 0", "hold 0 fire", "release 0 fire", "frames 14", "screen");
            Assert.Contains("Bullet: You → Target dummy   0.0s ago\nBullet fired with 55 damage\nHit for 55\nHP 100 → 45  (−55 of 100 max)", s);
            Assert.Contains("Explosion: You → Target dummy   0.0s ago\nHit for 40\nHP 45 → 5  (−40 of 100 max)", s);
            Assert.Contains("-40\n-40\n-55\n-55\nTarget dummy\n5 / 100 HP   DPS 32", s);
            // Seventy-five frames later the floating numbers have faded, and a blocked shooter
            // bullet is logged as no damage.
            s = game.Do("frames 20", "hold 0 block", "release 0 block", "frames 55", "screen");
            Assert.DoesNotContain("-40", s);
            Assert.Contains("Bullet: Shooter dummy → You", s);
            Assert.Contains("Blocked: no damage", s);
            // The filter hides hits on you; a second click turns it off, and Clear empties the
            // log.
            s = game.Do("click Only hits on dummies", "screen");
            Assert.DoesNotContain("→ You", s);
            Assert.Contains("→ Target dummy", s);
            Assert.Contains("No hits yet. Shoot a dummy!", game.Do("click Only hits on dummies", "click Clear", "screen"));
        }
    }
}
