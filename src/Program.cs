using System;

namespace WindowsGame1
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Run returns when the game exits, and the using block then disposes it.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
