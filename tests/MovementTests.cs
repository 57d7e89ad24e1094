/*
 * Tests movement cards on the test map. Give opens the map and gives a card to You; the tests then
 * read movement speed, regeneration, health, spore blob counts and positions frame by frame. On
 * the Objects tab, clicking a dummy takes it out of the map, which changes which enemy is closest
 * or removes the incoming hits. Dispose turns the shooter's firing back on if a test left it off.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class MovementTests : System.IDisposable
    {
        private readonly Game game;

        public MovementTests(Game game)
        {
            this.game = game;
            game.Fresh();
        }

        // The panel's tab and settings outlive a fresh game: leave them as found.
        public void Dispose()
        {
            game.Do("click Dummies");
            // GUI.Shown holds the panel text after the click, so no "screen" command is needed.
            if (GUI.Shown.Contains("[ ] Shooting at you"))
            {
                game.Do("click Shooting at you");
            }
            game.Do("click Cards");
        }

        private void Give(string card)
        {
            game.OpenTestMap();
            game.Do("click Cards", "click You", "click " + card);
        }

        private static int Spores()
        {
            return Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "CustomCards_Blob");
        }

        [Fact]
        public void ChickenSpeedsUpOnlyWhileFleeingTheClosestEnemy()
        {
            Give("Chicken");
            // With the shooter taken out, the closest enemy is the target dummy to the right.
            // Moving left flees it (2.2), while standing (1) or moving toward it (1) gives no
            // boost.
            game.Do("click Chicken", "click Objects", "click Shooter dummy", "hold 0 left", "frames 20");
            CharacterStatModifiers stats = game.Player(0).data.stats;
            Assert.Equal(2.2f, stats.movementSpeed, 3);
            game.Do("release 0 left", "frames 30");
            Assert.Equal(1f, stats.movementSpeed, 3);
            game.Do("hold 0 right", "frames 30");
            Assert.Equal(1f, stats.movementSpeed, 3);
        }

        [Fact]
        public void MossHealsAfterStandingStillForASecondAndStopsOnTheMove()
        {
            Give("Moss");
            // The shooter is taken out so nothing hurts you and the health starts at the set 40.
            game.Do("click Objects", "click Shooter dummy");
            Player you = game.Player(0);
            you.data.health = 40f;
            game.Do("frames 50");
            Assert.Equal(0f, you.data.healthHandler.regeneration);
            Assert.InRange(Spores(), 9, 13);
            // At 50 frames there is no regeneration yet and 9 to 13 spores have grown. By 120
            // frames regeneration is 15 and health has risen to 55–60 with all 14 spores.
            game.Do("frames 70");
            Assert.Equal(15f, you.data.healthHandler.regeneration);
            Assert.InRange(you.data.health, 55f, 60f);
            Assert.Equal(14, Spores());
            game.Do("hold 0 right", "frames 3");
            // Three frames of movement drop regeneration to 0, and 30 frames later every spore is
            // gone.
            Assert.Equal(0f, you.data.healthHandler.regeneration);
            game.Do("frames 30");
            Assert.Equal(0, Spores());
        }

        // From x = -5: aiming right the shooter is 9 behind, the target 19 ahead; aiming left, death in the wind-up stops it.
        [Fact]
        public void ForcePushShovesWhatIsInTheConeAfterTheWindUp()
        {
            Give("Force push");
            game.Do("click Dummies", "click Shooting at you");
            Transform shooter = game.Player(2).transform, target = game.Player(1).transform;
            Rigidbody2D[] props = Object.FindObjectsOfType<NetworkPhysicsObject>().Select(p => p.GetComponent<Rigidbody2D>()).ToArray();
            game.Do("hold 0 left", "frames 30", "release 0 left", "frames 30", "aim 0 1 0", "hold 0 block", "release 0 block");
            // The block starts a wind-up that exists as one cone object before anything is pushed.
            Assert.Single(Object.FindObjectsOfType<CustomCards.Effects.ForcePushCone>());
            game.Do("frames 30");
            Assert.Equal(new Vector3(-14f, -8f), shooter.position);
            Assert.Equal(new Vector3(14f, -8f), target.position);
            game.Do("frames 240", "aim 0 -1 0", "hold 0 block", "release 0 block", "frames 5");
            Player you = game.Player(0);
            // 500 damage that ignores blocking kills you during the wind-up, so the shooter and
            // every prop stay still.
            you.data.healthHandler.DoDamage(Vector2.up * 500f, Vector2.zero, Color.white, ignoreBlock: true);
            game.Do("frames 30");
            Assert.Equal(new Vector3(-14f, -8f), shooter.position);
            Assert.All(props, b => Assert.Equal(Vector2.zero, b.velocity));
            // After 400 frames you are back and can block again. Ten frames in, the shooter has
            // not moved yet, since the wind-up is still running.
            game.Do("frames 400", "hold 0 block", "release 0 block", "frames 10");
            Assert.Equal(new Vector3(-14f, -8f), shooter.position);
            game.Do("frames 10");
            // Ten frames later the shooter is shoved left and up, and a prop flies left faster
            // than 25.
            Assert.True(shooter.position.x < -16f && shooter.position.y > -8f);
            Assert.Contains(props, b => b.velocity.x < -25f && b.velocity.y > 5f);
        }
    }
}
