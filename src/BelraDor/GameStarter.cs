namespace BelraDor
{
    /// <summary>
    /// The main class.
    /// </summary>
    class GameStarter
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static void Main(string[] args)
        {
            // Runs the game loop until the window closes.
            Game game = new Game();
            game.Run();
        }




    }
}
