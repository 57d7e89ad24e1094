/*
 * Tests cards that change or follow from a hit. Cards are given through the panel's Cards tab, the
 * dummies are set on the Dummies tab, and the keyboard player's gun is fired. Each test then reads
 * the damage log text from "screen" or the players' live state. Every test starts from a fresh
 * game with the map open and the Cards tab on You. Dispose turns shooting and immortality back on,
 * because those settings outlive a fresh game and later tests in the serial collection expect them
 * as they start.
 */
using System.Linq;
using CustomCards.Effects;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class HitTests : System.IDisposable
    {
        private readonly Game game;

        public HitTests(Game game)
        {
            this.game = game;
            game.Fresh();
            game.OpenTestMap();
            game.Do("click Cards", "click You");
        }

        // The panel and the dummies' settings outlive a fresh game: give them back as they start.
        public void Dispose()
        {
            Dummies(true);
            game.Do("click Cards", "click You");
        }

        // The Dummies tab with the dummies' settings as asked.
        private void Dummies(bool shooting, bool immortal = true)
        {
            // One screen snapshot feeds both checks, and a setting is clicked only when it differs
            // from what is asked, so calling this twice changes nothing.
            string s = game.Do("click Dummies", "screen");
            if (s.Contains("[x] Shooting") != shooting) game.Do("click Shooting");
            if (s.Contains("[x] Immortal") != immortal) game.Do("click Immortal");
        }

        private string Shoot(int frames = 40)
        {
            // Aims player 0 along +x toward the target dummy and taps fire once. It then waits the
            // given frames so the bullet lands, and returns the panel text holding the damage log.
            return game.Do("aim 0 1 0", "hold 0 fire", "release 0 fire", "frames " + frames, "screen");
        }

        private float X(int id) => game.Player(id).transform.position.x;

        private static int Blobs(System.Func<SpriteRenderer, bool> match)
        {
            // Every effect blob shares the name CustomCards_Blob, so callers tell flames, spores
            // or charge marks apart by colour or position through the match filter.
            return Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "CustomCards_Blob" && match(s));
        }

        [Fact]
        public void PlatingTakesEightOffEachHitPerCardDownToOne()
        {
            // Target dummy is picked first so the Plating goes to player 1, the one being shot.
            // Two cards take 2 × 8 = 16 off the 55 hit, leaving 39, so health is 100 − 39 = 61.
            game.Do("click Target dummy", "click Plating", "click Plating");
            Assert.Contains("Plating −16: 55 → 39", Shoot());
            Assert.Equal(61f, game.Player(1).data.health, 2);
            // Five more cards make seven, and 7 × 8 = 56 is more than the 55 hit, so the hit stops
            // at 1 instead of going below it.
            game.Do("click Plating", "click Plating", "click Plating", "click Plating", "click Plating");
            Assert.Contains("Plating −56: 55 → 1", Shoot());
        }

        [Fact]
        public void SlipperyCutsHitsOnlyWhileMoving()
        {
            game.Do("click Slippery");
            Dummies(true);
            // While you stand still, one shooter hit lands in full within 70 frames: 100 − 55 =
            // 45.
            game.Do("frames 70");
            Assert.Equal(45f, game.Player(0).data.health, 2);
            // While moving left, the next hit is cut by a quarter: 55 × 0.75 = 41.25, which the
            // log shows as 41.3.
            string log = game.Do("hold 0 left", "frames 60", "screen");
            Assert.Contains("Slippery −25%: 55 → 41.3", log);
            Assert.Contains("(−41.3 of 100 max)", log);
        }

        [Fact]
        public void FragileScalesBulletsByMissingHealth()
        {
            game.Do("click Fragile");
            Dummies(true);
            // One 55 hit leaves you with 55% missing, then the shooter is stopped. Your shot is
            // scaled by 1.55, so 55 × 1.55 = 85.25 and the target drops to 14.75.
            game.Do("frames 70", "click Shooting");
            Assert.Contains("Fragile ×1.55 (55% HP missing)", Shoot());
            Assert.Equal(100f - 55f * 1.55f, game.Player(1).data.health, 2);
        }

        [Fact]
        public void OneManArmyCountsNearbyEnemiesAndShowsItsRing()
        {
            game.Do("click One Man Army");
            Dummies(true);
            // Walking right brings the target dummy into range, so one enemy counts and the hit is
            // ×1.3.
            game.Do("hold 0 right", "frames 50", "release 0 right", "frames 10");
            Assert.Contains("One Man Army ×1.3 (1 enemies near)", Shoot(30));
            Player you = game.Player(0);
            RangeRing ring = Object.FindObjectsOfType<RangeRing>().Single();
            Assert.Equal(you.transform.position, ring.transform.position);
            Assert.True(ring.GetComponentInChildren<LineRenderer>().enabled);
            // The shooter keeps firing and immortality covers only the dummies, so you die, and
            // the ring's line is turned off once its holder is dead.
            game.Do("frames 120");
            Assert.True(you.data.dead);
            Assert.False(ring.GetComponentInChildren<LineRenderer>().enabled);
        }

        [Fact]
        public void NormalizeMakesTheHitAShareOfMaxHealth()
        {
            game.Do("click Normalize");
            Dummies(false);
            // Sets the dummies' max health to 250. Normalize turns the 55 hit, which is 55% of
            // your own 100 max, into 55% of 250 = 137.5, so the target ends at 250 − 137.5 =
            // 112.5.
            game.Do("click 250");
            Assert.Contains("Normalize (55% of 250 max HP): 55 → 137.5", Shoot());
            Assert.Equal(112.5f, game.Player(1).data.health, 2);
        }

        [Fact]
        public void BloodthirstyKillerChargesTheClosestEnemyForASecond()
        {
            game.Do("click Bloodthirsty");
            // With shooting and immortality off, the shot kills the target, and the kill starts a
            // charge toward the closest enemy, the shooter at x −14.
            Dummies(false, false);
            Shoot(25);
            Assert.True(game.Player(1).data.dead);
            Assert.True(X(0) < -0.5f);
            Assert.True(Blobs(s => s.color.r > 0.6f && s.color.g < 0.2f) > 0);
            // Mid-charge you pass x −8. Thirty frames later x has not changed and the red marks
            // are gone, so the charge has ended, and the shooter has not been moved from −14.
            game.Do("frames 90");
            float x = X(0);
            Assert.True(x < -8f);
            game.Do("frames 30");
            Assert.Equal(x, X(0), 2);
            Assert.Equal(0, Blobs(s => s.color.r > 0.6f && s.color.g < 0.2f));
            Assert.Equal(-14f, X(2), 2);
        }

        [Fact]
        public void DetonaterBlowsUpTheBodyAfterItsFuse()
        {
            // Immortality is off so the shot kills the target. That leaves one fuse line while the
            // fuse burns, and then an explosion at the body's spot.
            game.Do("click Detonater", "click Careful planning");
            Dummies(false, false);
            Shoot(30);
            Vector3 body = game.Player(1).transform.position;
            Assert.True(game.Player(1).data.dead);
            Assert.Single(Object.FindObjectsOfType<LineRenderer>(), l => l.transform.parent?.name == "CustomCards_DetonaterFuse");
            game.Do("frames 60");
            Assert.DoesNotContain(Object.FindObjectsOfType<LineRenderer>(), l => l.transform.parent?.name == "CustomCards_DetonaterFuse");
            Explosion e = Object.FindObjectsOfType<Explosion>().Single(x => x.transform.position == body);
            float scale = e.transform.localScale.x;
            // Damage and range are read scaled by the explosion's local scale: 160 damage and 2 ×
            // 1.875 = 3.75 range.
            Assert.Equal(160f, e.damage * scale, 2);
            Assert.Equal(2f * 1.875f, e.range * scale, 2);
            // Immortality goes back on so the next body's blast is logged as a hit on a living
            // target.
            game.Do("frames 120", "click Immortal");
            Shoot(90);
            string log = game.Do("screen");
            Assert.Contains("Detonater explosion: You → Target dummy", log);
            Assert.Contains("Hit for 160", log);
        }

        [Fact]
        public void FlameOnDropsBurningFlamesOnTheFloor()
        {
            game.Do("click Target dummy", "click Flame on!");
            Dummies(false);
            // The target dummy holds the card, and you hit it and then walk right across the floor
            // it burned for 82 frames.
            game.Do("aim 0 1 0", "hold 0 fire", "release 0 fire", "hold 0 right", "frames 82", "release 0 right", "frames 30");
            float lost = 100f - game.Player(0).data.health;
            Assert.True(lost > 8f);
            // A loss that divides evenly by 8.75 means health fell only in whole burn ticks of
            // 8.75; more than 8 lost means at least one tick landed.
            Assert.Equal(0f, lost % 8.75f, 2);
            Assert.Contains("Flame on! fire: Target dummy → You", game.Do("screen"));
            // Flames are the blobs lying near floor height, between y −9.01 and −8.4; after 300
            // more frames no blob of any kind is left.
            Assert.True(Blobs(s => s.transform.position.y > -9.01f && s.transform.position.y < -8.4f) > 0);
            game.Do("frames 300");
            Assert.Equal(0, Blobs(s => true));
        }

        [Fact]
        public void WoundedHidesTheHolderForThreeSeconds()
        {
            game.Do("click Careful planning", "click Target dummy", "click I've been wounded!");
            Dummies(false);
            game.Do("click 250");
            Shoot(50);
            // The first hit leaves the 250-max holder at 140 and visible; the second hit hides
            // every renderer on it.
            Assert.Equal(140f, game.Player(1).data.health);
            Shoot();
            Renderer[] renderers = game.Player(1).GetComponentsInChildren<Renderer>();
            Assert.All(renderers, r => Assert.False(r.enabled));
            game.Do("frames 140");
            // Still hidden after 140 frames and shown again 30 frames later, which bounds how long
            // the hiding lasts.
            Assert.All(renderers, r => Assert.False(r.enabled));
            game.Do("frames 30");
            Assert.All(renderers, r => Assert.True(r.enabled));
        }

        [Fact]
        public void TranscendenceDrainsHealthUntilDeath()
        {
            Dummies(false);
            // Your own health drains with no shooter: 85 after 60 frames and dead by 420.
            game.Do("click Cards", "click Transcendence", "frames 60");
            Assert.Equal(85f, game.Player(0).data.health, 0);
            game.Do("frames 360");
            Assert.True(game.Player(0).data.dead);
        }

        [Fact]
        public void TranscendenceAtZeroUsesARespawnAndComesBack()
        {
            Dummies(false);
            Player you = game.Player(0);
            // Phoenix's respawn counts from the next full revive: the sandbox's, 2.5 s after the first death
            game.Do("click Cards", "click Phoenix", "click Transcendence", "frames 420", "frames 160", "frames 420");
            Assert.True(you.data.dead);
            // Dead and respawning with no respawns left means Phoenix's respawn was spent on this
            // death; 130 frames later you are alive again.
            Assert.True(you.data.healthHandler.isRespawning);
            Assert.Equal(0, you.data.stats.remainingRespawns);
            game.Do("frames 130");
            Assert.False(you.data.dead);
        }
    }
}
