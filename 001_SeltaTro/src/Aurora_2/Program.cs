using System;

namespace Aurora_2
{
    /// <summary>
    /// The start of the game: one Aurora, run until it exits.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (Aurora game = new Aurora())
            {
                game.Run();
            }
        }
    }
}
