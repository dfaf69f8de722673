/*
 * Creates the game, runs its loop, and disposes it when Run returns.
 */
using System;

namespace Fruitizer
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (FruitizerGame game = new FruitizerGame())
                game.Run();
        }
    }
}
