using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The game with Marlow's Deck loaded once for the whole run, as the example loads it; each test
    // starts from a fresh game at the main menu.
    public sealed class Game
    {
        /// <summary>
        /// One host for the whole run; Fresh restarts its game rather than making a new one.
        /// </summary>
        public readonly Host Host = new Host();

        public Game()
        {
            Host.Start();
        }

        /// <summary>
        /// The seed fixes the game's randomness. Some match tests pick one for a known outcome.
        /// </summary>
        public void Fresh(int seed = 0)
        {
            Host.Start(seed);
        }

        // Runs each command as the example would, and returns what the last one answered.
        public string Do(params string[] commands)
        {
            string reply = "";
            foreach (string command in commands)
            {
                reply = Host.Run(command);
            }
            return reply;
        }

        public Player Player(int id)
        {
            // Throws if no player has that id, for instance before anyone has joined.
            return PlayerManager.instance.players.First(p => p != null && p.playerID == id);
        }

        // The test map's shooter dummy firing or not, back on the Cards tab; says whether it fired (the setting outlives a fresh game).
        public bool Shooting(bool on)
        {
            // Each click toggles the setting, so it is clicked only when the panel shows the other
            // state.
            bool was = Do("click Dummies", "screen").Contains("[x] Shooting at you");
            if (was != on) Do("click Shooting at you");
            Do("click Cards");
            return was;
        }

        // The test map opened with the keyboard player joined and both dummies in.
        public void OpenTestMap()
        {
            // Ends on the Cards tab with You chosen, so cards clicked next go to player 0.
            Do("frames 70", "click TEST MAP", "frames 10", "key Space", "frames 60", "click Cards", "click You");
        }
    }

    /// <summary>
    /// xUnit makes one Game for this collection and hands it to every test class in it.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<Game>
    {
    }
}
