using System;

namespace Example
{
    // Starts ROUNDS (the stand-in) at its main menu with Marlow's Deck loaded, then reads
    // commands, one a line, until standard input ends.
    public static class Program
    {
        public static void Main()
        {
            Host host = new Host();
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                string reply = host.Run(line);
                if (reply.Length > 0)
                {
                    Console.WriteLine(reply);
                }
            }
        }
    }
}
