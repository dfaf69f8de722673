using System;
using System.IO;
using Microsoft.Xna.Framework;
using RENNONEX.Core;
using RENNONEX.Objects;
using Fruitizer.Core.Data.Games;
using Fruitizer.Logic;
using Fruitizer.Reels;
using Xunit;

// the sound stand-in writes on the console, which the tests capture
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fruitizer.Tests
{
    /// <summary>
    /// A Slotmachine as the start makes it, driven frame by frame without a window.
    /// </summary>
    internal class TestMachine
    {
        public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        // no symbol on reel 0 is on reel 1, and no bonus: no line wins, no scatter
        public static readonly int[][] NoWinStrips =
        {
            new[] { 0, 1, 0, 1, 1 }, new[] { 2, 3, 3, 2 }, new[] { 0, 4, 5, 6 }, new[] { 1, 2, 3, 4, 5, 6 }, new[] { 6, 5, 4 }
        };

        public readonly WidgetManager Manager = new WidgetManager(new GameServiceContainer(), "Content");
        public readonly Slotmachine Machine;
        public int Finished;

        public TestMachine(int[][] strips)
        {
            Machine = new Slotmachine(Manager, null);
            Machine.Player = new Player();
            Machine.OnFinished += (sender, e) => Finished++;
            Machine.Initialize();
            Machine.PARSheet.Strips = strips;
        }

        public static int[][] Strips(int reel0, int reel1, int reel2)
        {
            return new[] { new[] { reel0 }, new[] { reel1 }, new[] { reel2 }, NoWinStrips[3], NoWinStrips[4] };
        }

        public void Update(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Manager.Update(Frame);
                Machine.Update(Frame);
            }
        }

        public void RunUntilReady()
        {
            for (int i = 0; i < 2000 && Machine.SlotState != SlotMachineState.Ready; i++)
                Update();

            Assert.Equal(SlotMachineState.Ready, Machine.SlotState);
        }

        /// <summary>
        /// Runs a started game to Ready as a game without a line won (the win path loads
        /// textures, which need a window); its TotalWin stays as Start booked it.
        /// </summary>
        public void FinishAsLoss()
        {
            SlotMatrix loss = new SlotMatrix();
            loss.SetValues(1, 1, SlotSymbol.Lemon);
            loss.SetValues(1, 0, SlotSymbol.Lemon);
            loss.SetValues(1, 2, SlotSymbol.Lemon);
            Machine.PayLines.CalculateWinning(loss);

            RunUntilReady();
        }

        public static void SetRtp(bool met)
        {
            while (PlayerAccount.CheckRTP != met)
            {
                if (met)
                    PlayerAccount.AddStake(1000000);
                else
                    PlayerAccount.AddWin(1000000);
            }
        }

        /// <summary>
        /// The lines the code writes on the console while action runs.
        /// </summary>
        public static string[] Console(Action action)
        {
            TextWriter old = System.Console.Out;
            StringWriter writer = new StringWriter();
            System.Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(old);
            }
            return writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
