/*
 * Unit tests for the game rules: stepping along reel strips, generating a slot matrix with a
 * locked reel, counting bonus scatters, paying lines from the left, the win alert threshold, the
 * win animation map, the mapping from symbols to animations, and a run-once symbol movie. Most
 * tests build a matrix by hand with SetValues and pay it through PayLines at a stake of 10.
 * Expected wins are therefore paytable factors times 10.
 */
using System;
using Fruitizer.Core;
using Fruitizer.Logic;
using Fruitizer.Objects;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Animation;
using Xunit;

namespace Fruitizer.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Initialized with 5 and 3 to match the five reels and three rows that the matrices here
        /// use.
        /// </summary>
        private static PARS Pars()
        {
            PARS pars = new PARS();
            pars.Initialize(5, 3);
            return pars;
        }

        [Fact]
        public void GenerateStripeStepsOnAndWrapsAtTheStripsEnd()
        {
            PARS pars = Pars();
            int[] strip = pars.Strips[0];
            int[] slots = new int[3];

            // The index starts two before the strip's end. One call steps it to the last index and
            // fills the slots from there, wrapping to entries 0 and 1. A second call steps past
            // the end to 0.
            int reelIndex = strip.Length - 2;
            pars.GenerateStripe(slots, 0, 3, ref reelIndex);
            Assert.Equal(strip.Length - 1, reelIndex);
            Assert.Equal(new[] { strip[^1], strip[0], strip[1] }, slots);

            pars.GenerateStripe(slots, 0, 3, ref reelIndex);
            Assert.Equal(0, reelIndex);
        }

        [Fact]
        public void GenerateLeavesLockedReelsAsTheyWere()
        {
            PARS pars = Pars();
            SlotMatrix matrix = new SlotMatrix();
            matrix.Generate(pars, false);
            SlotMatrix before = new SlotMatrix();
            matrix.CopyTo(before);

            // With reel 2 locked, each of the twenty Generate calls with true must keep reel 2's
            // strip index and all three of its cells as they were copied.
            matrix.setIsLocked(2, true);
            for (int i = 0; i < 20; i++)
            {
                matrix.Generate(pars, true);
                Assert.Equal(before.ReelIndex[2], matrix.ReelIndex[2]);
                for (int row = 0; row < 3; row++)
                    Assert.Equal(before.GetValues(2, row), matrix.GetValues(2, row));
            }
        }

        [Fact]
        public void ScatterCountCountsBonusReelsFromTheLeftUpToTheFirstWithout()
        {
            SlotMatrix matrix = new SlotMatrix();
            // Bonus on reels 0, 1 and 3 but not on 2 counts 2, because counting stops at the first
            // reel without one. Replacing reel 0's bonus then gives 0.
            matrix.SetValues(0, 2, SlotSymbol.Bonus);
            matrix.SetValues(1, 0, SlotSymbol.Bonus);
            matrix.SetValues(3, 1, SlotSymbol.Bonus);
            Assert.Equal(2, matrix.ScatterCount);

            matrix.SetValues(0, 2, SlotSymbol.Cherry);
            Assert.Equal(0, matrix.ScatterCount);
        }

        /// <summary>
        /// Reel 0 all cherries, reel 1 all lemons: no line wins until the middle row is set.
        /// </summary>
        private static SlotMatrix MiddleRow(params SlotSymbol[] symbols)
        {
            // The middle-row symbols are written after the lemons, so reel 1's middle cell takes
            // the given symbol.
            SlotMatrix matrix = new SlotMatrix();
            for (int row = 0; row < 3; row++)
                matrix.SetValues(1, row, SlotSymbol.Lemon);
            for (int reel = 0; reel < symbols.Length; reel++)
                matrix.SetValues(reel, 1, symbols[reel]);
            return matrix;
        }

        private static PayLines Pay(SlotMatrix matrix)
        {
            PayLines payLines = new PayLines();
            // At a stake of 10, a paytable factor of 5 pays 50.
            payLines.Einsatz = 10;
            payLines.CalculateWinning(matrix);
            return payLines;
        }

        [Theory]
        [InlineData(3, 5)]
        [InlineData(4, 20)]
        [InlineData(5, 50)]
        public void ALineOfThreeOrMoreFromTheLeftPaysThePaytable(int count, int times)
        {
            SlotSymbol[] symbols = new SlotSymbol[count];
            Array.Fill(symbols, SlotSymbol.Seven);
            SlotMatrix matrix = MiddleRow(symbols);
            PayLines payLines = Pay(matrix);

            Assert.Equal(1, payLines.WinCount);
            Assert.Equal(times * 10, payLines.CalcTotalWin());
            Assert.True(payLines.CheckWin(matrix));
            for (int reel = 0; reel < 5; reel++)
                Assert.Equal(reel < count, payLines.Lines[0].Won(reel));
        }

        [Fact]
        public void ALineBrokenOnTheSecondReelOrStartingThereWinsNothing()
        {
            // In broken, a lemon on reel 1 cuts the sevens off after one reel. In late, the sevens
            // begin on reel 1 after a cherry, so no run starts at reel 0.
            SlotMatrix broken = MiddleRow(SlotSymbol.Seven, SlotSymbol.Lemon, SlotSymbol.Seven, SlotSymbol.Seven, SlotSymbol.Seven);
            SlotMatrix late = MiddleRow(SlotSymbol.Cherry, SlotSymbol.Seven, SlotSymbol.Seven, SlotSymbol.Seven, SlotSymbol.Seven);

            foreach (SlotMatrix matrix in new[] { broken, late })
            {
                PayLines payLines = Pay(matrix);
                Assert.Equal(0, payLines.WinCount);
                Assert.Equal(0, payLines.CalcTotalWin());
                Assert.False(payLines.CheckWin(matrix));
            }
        }

        [Fact]
        public void WinAlertIsSetFromFifteenTimesTheStake()
        {
            // Five grapes are expected to pay at least fifteen times the stake and four melons
            // less than that.
            Assert.True(Pay(MiddleRow(SlotSymbol.Grapes, SlotSymbol.Grapes, SlotSymbol.Grapes, SlotSymbol.Grapes, SlotSymbol.Grapes)).WinAlert);
            Assert.False(Pay(MiddleRow(SlotSymbol.Melon, SlotSymbol.Melon, SlotSymbol.Melon, SlotSymbol.Melon)).WinAlert);
        }

        [Fact]
        public void AnimationMapMarksWonCellsAndWonBonusSymbolsAsFeatureCellsInAFeature()
        {
            // The map's first index is the reel, so every inner array is one reel and its middle
            // entry is row 1. Won cells are 1 without a feature and 2 with one.
            PayLines payLines = Pay(MiddleRow(SlotSymbol.Bonus, SlotSymbol.Bonus, SlotSymbol.Bonus));
            int[,] map = new int[5, 3];

            payLines.ToAnimationMap(ref map, false);
            Assert.Equal(new[,] { { 0, 1, 0 }, { 0, 1, 0 }, { 0, 1, 0 }, { 0, 0, 0 }, { 0, 0, 0 } }, map);

            payLines.ToAnimationMap(ref map, true);
            Assert.Equal(new[,] { { 0, 2, 0 }, { 0, 2, 0 }, { 0, 2, 0 }, { 0, 0, 0 }, { 0, 0, 0 } }, map);
        }

        [Fact]
        public void EachSymbolPlaysItsOwnAnimationAndOnlyTheBonusAlways()
        {
            foreach (SlotSymbol symbol in Enum.GetValues<SlotSymbol>())
            {
                // Outside a feature each symbol maps to the animation type of the same name.
                // Inside a feature only bonus symbols map to an animation, and all others map to
                // None.
                Assert.Equal(symbol.ToString(), AnimationHelper.WinPatternToType(symbol, false).ToString());
                Assert.Equal(SlotInfo.IsBonus(symbol) ? SlotAnimationType.Bonus : SlotAnimationType.None, AnimationHelper.WinPatternToType(symbol, true));
            }
        }

        [Fact]
        public void ARunOnceMovieEndsAfterItsLastFrame()
        {
            SymbolMovieAnimation movie = new SymbolMovieAnimation("reelrun", 14, 10, SlotAnimationType.None);
            movie.Type = AnimationType.RunOnce;
            movie.Enabled = true;
            // Each update advances the movie by 100 ms. After thirteen updates it is still
            // enabled, and the fourteenth ends it because RunOnce does not start over.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));

            for (int i = 0; i < 13; i++)
                movie.Update(frame);
            Assert.True(movie.Enabled);

            movie.Update(frame);
            Assert.False(movie.Enabled);
        }
    }
}
