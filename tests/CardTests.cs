/*
 * Drives the shared game with text commands to give the keyboard player cards on the test map,
 * then reads its Player data directly: two Bloodthirsty and Rocket Boots leave three cards, gun
 * damage 3 and jump 1.5.
 */
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class CardTests
    {
        private readonly Game game;

        public CardTests(Game game)
        {
            this.game = game;
            game.Fresh();
        }

        [Fact]
        public void BloodthirstyAddsDamageLinearlyAndRocketBootsJump()
        {
            game.OpenTestMap();
            Assert.Equal("", game.Do("click Bloodthirsty"));
            Assert.Equal("", game.Do("click Bloodthirsty", "click Rocket Boots", "frames 5"));
            Player you = game.Player(0);
            Assert.Equal(3, you.data.currentCards.Count);
            Assert.Equal(3f, you.data.weaponHandler.gun.damage, 3);
            Assert.Equal(1.5f, you.data.stats.jump, 3);
        }
    }
}
