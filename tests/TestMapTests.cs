/*
 * Drives the test map through the Game fixture's text commands and checks what the map builds. The
 * checks cover the build log line, the single floor collider, three spawn points, dynamic props
 * above the floor, how players join, dummy behaviour and cleanup on returning to the menu. Each
 * test starts from Fresh. Several wait 70 frames before clicking TEST MAP, matching the
 * menu-button test in StartTests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Log = BepInEx.Logging.Logger;

namespace Tests
{
    [Collection("game")]
    public class TestMapTests
    {
        private readonly Game game;

        public TestMapTests(Game game)
        {
            this.game = game;
            game.Fresh();
        }

        /// <summary>
        /// Takes the newest build log line, so a map built earlier in the run can't satisfy the
        /// check; LINQ Last throws if no line matches.
        /// </summary>
        private static string Built() => Log.Lines.Last(l => l.Contains("Test map: built"));

        [Fact]
        public void OpeningRebuildsTheFirstLevelWithFloorSpawnsAndProps()
        {
            game.Do("frames 70", "click TEST MAP");
            Assert.DoesNotContain("Menu:", game.Do("screen"));
            Assert.EndsWith("built from 'Level_Plateau' using floor template 'Ground'.", Built());
            game.Do("frames 10");
            Assert.True(GM_Test.instance.isRunning);
            MapWrapper level = MapManager.instance.currentMap;
            // Single fails if the rebuilt level has anything other than exactly one collider,
            // including colliders on inactive objects.
            Bounds floor = level.Scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<Collider2D>(true)).Single().bounds;
            Assert.Equal(100f, floor.size.x, 3);
            Assert.Equal(-9f, floor.max.y, 3);
            // Spawn order is 0, then 14 and -14, the x positions the two dummies later take.
            Assert.Equal(new[] { 0f, 14f, -14f }, level.Map.GetComponentsInChildren<SpawnPoint>().Select(s => s.transform.position.x));
            // Props are sorted by x so the joined name list has a fixed order; "(Clone)" is
            // stripped from instantiated names.
            var props = Object.FindObjectsOfType<NetworkPhysicsObject>().OrderBy(p => p.transform.position.x).ToList();
            Assert.Equal("box box_medium box_destructible box_destructible_small box_big ball_big", string.Join(" ", props.Select(p => p.name.Replace("(Clone)", ""))));
            Assert.All(props, p => Assert.Equal(RigidbodyType2D.Dynamic, p.GetComponent<Rigidbody2D>().bodyType));
            // Every prop must be simulated and placed above the floor top at -9.
            Assert.All(props, p => Assert.True(p.GetComponent<Rigidbody2D>().simulated && p.transform.position.y > -9f));
        }

        [Fact]
        public void ALevelWithoutAGroundBoxGetsAFloorFromTheBoxPrefab()
        {
            // Registers a scene holding only a bare Map with no collider and makes it level 0, so
            // the floor falls back to the box prefab.
            SceneManager.RegisterScene("Bare", () => new GameObject("Map").AddComponent<Map>());
            MapManager.instance.levels[0] = "Bare";
            game.OpenTestMap();
            Assert.EndsWith("built from 'Bare' using floor template 'box prefab'.", Built());
            Assert.Equal(-8f, game.Player(0).transform.position.y, 2);
        }

        [Fact]
        public void SpaceJoinsYouThenBothDummiesJoinTeamOneAndSpaceAgainJoinsNobody()
        {
            game.Do("frames 70", "click TEST MAP", "frames 10", "key Space", "frames 1");
            Player you = game.Player(0);
            // One frame after joining, the player stands at (0, -7), above the floor top.
            Assert.Equal(new Vector2(0f, -7f), (Vector2)you.transform.position);
            game.Do("frames 25");
            // 25 frames after the first Space, the player is still the only one.
            Assert.Single(PlayerManager.instance.players);
            game.Do("frames 10", "key Space", "frames 30");
            // After the second Space there are three players: you on team 0 at x 0 with input, and
            // two dummies on team 1 at 14 and -14 without input.
            Assert.Equal("0 0 True, 1 14 False, 1 -14 False", string.Join(", ", PlayerManager.instance.players.Select(p =>
                p.teamID + " " + p.transform.position.x + " " + (p.data.playerActions != null && p.GetComponent<PlayerAPI>().enabled))));
        }

        [Fact]
        public void DummiesAimShootWalkBackHealAndOnlyDieWhenMortal()
        {
            game.OpenTestMap();
            Player you = game.Player(0), target = game.Player(1), shooter = game.Player(2);
            // Each dummy aims toward x 0: the target at 14 aims left and the shooter at -14 aims
            // right.
            Assert.True(target.data.input.aimDirection.x < -0.9f && shooter.data.input.aimDirection.x > 0.9f);
            while (you.data.health == 100f) game.Do("frames 1");
            game.Do("frames 55");
            Assert.False(you.data.dead);
            // After these two clicks you are dead; 240 frames later you are back at full health.
            game.Do("frames 10", "click Dummies", "click Shooting at you");
            Assert.True(you.data.dead);
            game.Do("frames 240");
            Assert.Equal(100f, you.data.health);

            // The target is pushed 4 units past its spawn; 120 frames later it must be within 0.81
            // of x 14.
            target.transform.position = new Vector3(18f, -8f, 0f);
            game.Do("frames 120");
            Assert.InRange(target.transform.position.x, 13.19f, 14.81f);

            game.Do("aim 0 1 0", "hold 0 fire", "release 0 fire", "frames 20", "frames 120");
            // One shot leaves 45 of 100 health, and 40 frames later the target has healed fully.
            Assert.Equal(45f, target.data.health, 2);
            game.Do("frames 40");
            Assert.Equal(100f, target.data.health);
            // Two more shots would total 110 damage, yet the target ends at full health and alive.
            game.Do("hold 0 fire", "release 0 fire", "frames 20", "hold 0 fire", "release 0 fire", "frames 20");
            Assert.Equal(100f, target.data.health, 2);
            Assert.False(target.data.dead);

            // After the Immortal click, the same two shots kill the target, which returns at 100
            // health 150 frames later.
            game.Do("click Immortal", "frames 130", "hold 0 fire", "release 0 fire", "frames 20", "hold 0 fire", "release 0 fire", "frames 20");
            Assert.True(target.data.dead);
            game.Do("frames 150");
            Assert.Equal(100f, target.data.health);
            // Clicks both toggles again and opens Cards.
            game.Do("click Immortal", "click Shooting at you", "click Cards");
        }

        [Fact]
        public void GoingBackToTheMenuClosesTheTestMap()
        {
            game.OpenTestMap();
            // Choosing 0.5× sets the time scale to 0.5 and locks input.
            game.Do("click Tools", "click 0.5×", "mouse 100 500", "frames 2");
            Assert.Equal(0.5f, Time.timeScale);
            Assert.True(GameManager.lockInput);
            game.Do("menu", "frames 2");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GameManager.lockInput);
            // After reopening, the screen text brackets 1× instead of 0.5×.
            game.Do("frames 70", "click TEST MAP", "frames 2");
            Assert.Contains("0.25× 0.5× <1×> 1.5×", game.Do("screen"));
            game.Do("click Cards");
        }
    }
}
