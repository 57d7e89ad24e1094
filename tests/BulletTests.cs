/*
 * Runs bullet-card scenarios on the shared Game fixture: each test resets the game, opens the test
 * map, drives player 0 with scripted commands, steps frames, and then checks bullets, health,
 * tesla arcs or recorded sounds. All tests are in the "game" collection, so xUnit runs them one at
 * a time on the same game. The helpers find live bullets by owner id, step single frames until a
 * condition holds, and read a player's health.
 */
using System;
using System.Linq;
using Sonigon;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class BulletTests
    {
        private readonly Game game;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a fresh game on the
        /// test map.
        /// </summary>
        public BulletTests(Game game)
        {
            this.game = game;
            game.Fresh();
            game.OpenTestMap();
        }

        private static ProjectileHit[] Bullets(int owner)
        {
            // Player 2 is the shooter dummy, whose bullets Duel waits for.
            return UnityEngine.Object.FindObjectsOfType<ProjectileHit>().Where(b => b.ownPlayer.playerID == owner).ToArray();
        }

        private void Until(Func<bool> done)
        {
            // Stops after 200 frames without failing, so a condition that never comes true is
            // caught by the asserts that follow.
            for (int i = 0; i < 200 && !done(); i++)
            {
                game.Do("frames 1");
            }
        }

        private float Hp(int id)
        {
            return game.Player(id).data.health;
        }

        // The shooter dummy fires; you fire back at once, so the two bullets meet head-on.
        private void Duel()
        {
            Until(() => Bullets(2).Length > 0);
            game.Do("hold 0 fire", "release 0 fire", "frames 8");
        }

        [Fact]
        public void NeoDoublesBulletLifetimePerCard()
        {
            game.Do("click Neo", "aim 0 1 0", "hold 0 fire", "release 0 fire");
            // One Neo card gives an 8 second lifetime, and a second card doubles it to 16.
            Assert.Equal(8f, Bullets(0).Single().GetComponent<RemoveAfterSeconds>().seconds);
            game.Do("frames 30", "click Neo", "hold 0 fire", "release 0 fire");
            Assert.Equal(16f, Bullets(0).Single().GetComponent<RemoveAfterSeconds>().seconds);
        }

        [Fact]
        public void BalloonFarHitOutdamagesNearHitAndPlaysGrowSounds()
        {
            SoundManager.Instance.Calls.Clear();
            game.Do("click Balloon", "aim 0 -1 0", "hold 0 fire", "release 0 fire", "frames 30");
            game.Do("aim 0 1 0", "hold 0 right", "frames 40", "release 0 right", "hold 0 fire", "release 0 fire", "frames 30");
            // Both targets start at 100 health, so damage is 100 minus health. Player 2's damage
            // must beat player 1's, and player 1's must exceed 55; the message shows both values
            // if the check fails.
            float far = 100f - Hp(2), near = 100f - Hp(1);
            Assert.True(far > near && near > 55f, far + " " + near);
            // The strings follow the format the Sonigon stub records in Calls.
            Assert.Contains("Play Grow wail", SoundManager.Instance.Calls);
            Assert.Contains(SoundManager.Instance.Calls, c => c.StartsWith("PlayAtPosition Grow explosion"));
        }

        [Fact]
        public void BalloonGrowsAsMuchInSlowMotion()
        {
            game.Do("click Balloon", "aim 0 1 0", "hold 0 fire", "release 0 fire");
            Until(() => Hp(1) < 100f);
            float normal = 100f - Hp(1);
            // Reset everything restores health, so the slow-motion shot is also measured from 100.
            // At 0.25× the damage must land within 1 of the normal-speed damage.
            game.Do("click Tools", "click Reset everything", "click 0.25×", "hold 0 fire", "release 0 fire");
            Until(() => Hp(1) < 100f);
            // Sets the speed back to 1×.
            game.Do("click 1×", "click Cards");
            Assert.True(normal > 60f && Math.Abs(100f - Hp(1) - normal) < 1f, normal + " " + Hp(1));
        }

        [Fact]
        public void PiercerCutsWeakerBulletAndBouncesEquals()
        {
            game.Do("aim 0 -1 0");
            Duel();
            // Without Piercer, the two bullets destroy each other and no bullet is left.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ProjectileHit>());
            game.Do("click Piercer");
            Duel();
            Assert.Empty(Bullets(2));
            Assert.Single(Bullets(0));
            game.Do("frames 20");
            Assert.Equal(100f, Hp(0));
            // With Piercer only your bullet survives. It goes on to hit player 2 for 55 (100 − 45)
            // and leaves you at 100.
            Assert.Equal(45f, Hp(2), 2);
            game.Do("click Shooter dummy", "click Piercer");
            Duel();
            // Once the shooter dummy also has Piercer, the two bullets are equal and bounce. You
            // aim left, so your bullet ends up moving right and the dummy's moves left.
            Assert.True(Bullets(0).Single().GetComponent<MoveTransform>().velocity.x > 0f);
            Assert.True(Bullets(2).Single().GetComponent<MoveTransform>().velocity.x < 0f);
        }

        [Fact]
        public void TeslaArcsHalfDamageFromAPropToTheShooterDummy()
        {
            game.Do("click Tesla", "click Tesla", "click Tesla", "click Tesla", "aim 0 -1 0.3", "hold 0 fire", "release 0 fire");
            // Four Tesla cards tint the bullet (0.4, 0.8, 1).
            Assert.Equal(new Color(0.4f, 0.8f, 1f), Bullets(0).Single().projectileColor);
            Until(() => Bullets(0).Length == 0);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<LineRenderer>().Length);
            // The arc from the prop does half the 55 hit damage: 100 − 27.5 = 72.5.
            Assert.Equal(72.5f, Hp(2), 2);
            Assert.NotEqual(Vector2.zero, GameObject.Find("box_big(Clone)").GetComponent<Rigidbody2D>().velocity);
            game.Do("frames 20");
            // The arc lines are gone 20 frames later.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<LineRenderer>());
        }

        [Fact]
        public void TwoTeslaCardsArcOnSomeHitsAndNotOnOthers()
        {
            // 60%: each bullet rolls on its own view id; the shooter's bullets would meet ours
            bool firing = game.Shooting(false);
            // Shooting returns the previous state, which is restored at the end.
            game.Do("click Tesla", "click Tesla", "aim 0 -1 0.3", "click Tools");
            int arcs = 0;
            for (int i = 0; i < 8; i++)
            {
                // Putting the prop back each round gives every shot the same target.
                game.Do("click Reset physics objects", "frames 10", "hold 0 fire", "release 0 fire");
                Until(() => Bullets(0).Length == 0);
                arcs += UnityEngine.Object.FindObjectsOfType<LineRenderer>().Length > 0 ? 1 : 0;
                game.Do("frames 20");
            }
            // At about 60% per bullet, 8 shots give about 4.8 arcs on average; 2 to 6 leaves room
            // for the rolls.
            Assert.InRange(arcs, 2, 6);
            game.Shooting(firing);
        }

        [Fact]
        public void TopsyTurvySwapsButtonsAndHandsUntilTheNextUnblockedHit()
        {
            Player you = game.Player(0);
            Func<float> gunSide = () => you.data.weaponHandler.gun.transform.position.x - you.transform.position.x;
            game.Do("click Tank", "click Shooter dummy", "click Topsy Turvy", "aim 0 1 0");
            // Tank raises your health to 200, so this waits for the dummy's first Topsy Turvy hit.
            Until(() => Hp(0) < 200f);
            game.Do("frames 30");
            Assert.True(gunSide() < 0f);
            // The gun is on your left and the block orb on your right while you aim right: your
            // hands are swapped.
            Assert.True(you.transform.Find("BlockOrb").position.x > you.transform.position.x);
            Until(() => Bullets(2).Length > 0);
            game.Do("frames 6", "hold 0 fire", "release 0 fire", "frames 20");
            // Fire now blocks, so the dummy's next bullet does nothing. You stay at 145 (200 minus
            // one 55 hit) and player 1 is untouched.
            Assert.Equal(145f, Hp(0), 2);
            Assert.Equal(100f, Hp(1));
            game.Do("hold 0 block", "release 0 block", "frames 20");
            // Block now fires, and the shot hits player 1 for 55.
            Assert.Equal(45f, Hp(1), 2);
            Until(() => Hp(0) < 145f);
            game.Do("frames 30");
            // The next unblocked hit swaps the hands back.
            Assert.True(gunSide() > 0f);
        }

        [Fact]
        public void NormalizeLeavesTheTeslaArcOfItsHitAlone()
        {
            // the bullet hits the prop; rescaled by two Normalize, the arc would take 55
            game.Do("click Normalize", "click Normalize", "click Tesla", "click Tesla", "click Tesla", "click Tesla", "aim 0 -1 0.3", "hold 0 fire", "release 0 fire");
            Until(() => Bullets(0).Length == 0);
            // Same 72.5 as without Normalize, so the two Normalize cards leave the arc damage
            // unchanged.
            Assert.Equal(72.5f, Hp(2), 2);
        }

        [Fact]
        public void PiercerBulletsMeetingAtAShallowAnglePass()
        {
            // a high lob, then a flatter one that catches it at about 25°
            game.Do("click Piercer", "aim 0 0.42 0.91", "hold 0 fire", "release 0 fire", "frames 21", "aim 0 0.53 0.85", "hold 0 fire", "release 0 fire");
            ProjectileHit[] b = Bullets(0);
            float[] vx = b.Select(x => x.GetComponent<MoveTransform>().velocity.x).ToArray();
            game.Do("frames 100");
            // Unity's overloaded != treats destroyed objects as null, so this checks that neither
            // bullet was destroyed. Unchanged x velocities then show that they passed each other
            // without bouncing.
            Assert.All(b, x => Assert.True(x != null));
            Assert.Equal(vx, b.Select(x => x.GetComponent<MoveTransform>().velocity.x));
        }
    }
}
