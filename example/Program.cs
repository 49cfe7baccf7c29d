using System;

namespace ZalbeTix.Example
{
    /// <summary>
    /// The game's start: builds the scene, then runs the commands typed on standard input, one a line. The end of
    /// input quits as the 'quit' command does.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var player = new Player();
            Console.WriteLine("Scene started. Commands: down X Y, move X Y, up, tap X Y, press NAME [SECONDS], key 1|2, wait SECONDS, screen W H, pause, resume, quit, show");
            string line;
            while (!player.quit && (line = Console.ReadLine()) != null)
            {
                string output = player.Run(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            if (!player.quit)
            {
                player.Run("quit");
            }
        }
    }
}
