/*
 * These tests drive the slot machine through TestMachine, which sets fixed reel strips so that
 * every draw is known, then start games and step frames until SlotState is Ready. Sounds and music
 * are checked in the console lines that TestMachine.Console captures. Results are checked through
 * StopValues, SlotLines, PayLines, TotalWin and the Finished counter. Several tests set the static
 * PlayerAccount state through SetRtp, and that state carries over from one test to the next.
 */
using System;
using System.Linq;
using Fruitizer.Logic;
using Fruitizer.Reels;
using Xunit;

namespace Fruitizer.Tests
{
    public class SlotmachineTests
    {
        /// <summary>
        /// Strips are int arrays, so symbols are kept as ints; TestMachine.Strips(B, B, Cherry)
        /// puts a lone bonus on reels 0 and 1 and a lone cherry on reel 2.
        /// </summary>
        private const int B = (int)SlotSymbol.Bonus;
        private const int Cherry = (int)SlotSymbol.Cherry;

        [Fact]
        public void AGameShowsTheResultDrawnAndStopsTheReelsLeftToRight()
        {
            TestMachine t = new TestMachine(TestMachine.NoWinStrips);
            // The stake is set on the player's logic, and Start must pass it on to
            // PayLines.Einsatz, which is checked below.
            t.Machine.Player.Logic.Einsatz = 7;

            // Two games in a row show that a second Start works after Ready and that Finished
            // rises by one for each game.
            for (int game = 1; game <= 2; game++)
            {
                string[] sounds = TestMachine.Console(() =>
                {
                    t.Machine.Start();
                    t.RunUntilReady();
                });

                Assert.Equal(7, t.Machine.PayLines.Einsatz);
                // Substring(10) cuts "PlaySound " off each line, so the order of the five stop
                // sounds shows that reel 0 stops first and reel 4 stops last.
                Assert.Equal(new[] { "reelstop", "reelstop1", "reelstop2", "reelstop3", "reelstop4" },
                    sounds.Where(s => s.StartsWith("PlaySound reelstop")).Select(s => s.Substring(10)));
                Assert.Equal(game, t.Finished);

                // All 5 reels times 3 rows on screen must match the drawn StopValues.
                for (int reel = 0; reel < 5; reel++)
                    for (int row = 0; row < 3; row++)
                        Assert.Equal(t.Machine.StopValues.GetValues(reel, row), t.Machine.SlotLines[reel].Symbol(row));
            }
        }

        [Fact]
        public void StopEndsTheSpinAtOnceWithOneStopSound()
        {
            TestMachine t = new TestMachine(TestMachine.NoWinStrips);

            string[] sounds = TestMachine.Console(() =>
            {
                t.Machine.Start();
                // After five frames the reels are still spinning; the second Stop must add no
                // second stop sound and no second finish.
                t.Update(5);
                t.Machine.Stop();
                t.Update();
                t.Machine.Stop();
                t.RunUntilReady();
            });

            Assert.Single(sounds, s => s.StartsWith("PlaySound reelstop"));
            Assert.Equal(1, t.Finished);
        }

        [Fact]
        public void StartDrawsUntilALossOnlyWhileMoreWasPaidThanTheTarget()
        {
            // Reel 1 can draw Cherry or a 1, so a draw can be a loss even though reels 0 and 2
            // always show Cherry.
            TestMachine t = new TestMachine(TestMachine.Strips(Cherry, Cherry, Cherry));
            t.Machine.PARSheet.Strips[1] = new[] { Cherry, 1, 1, 1, 1 };
            try
            {
                // SetRtp(false) books wins of 1000000 until CheckRTP turns false; each of the ten
                // starts must then show no winning line.
                TestMachine.SetRtp(false);
                for (int game = 0; game < 10; game++)
                {
                    t.Machine.Start();
                    Assert.Equal(0, t.Machine.PayLines.WinCount);
                    t.RunUntilReady();
                }

                TestMachine.SetRtp(true);
                // With the target met and only cherries left on reels 0 to 2, the drawn win is
                // kept, and the assert expects five winning lines.
                t.Machine.PARSheet.Strips[1] = new[] { Cherry };
                t.Machine.Start();
                Assert.Equal(5, t.Machine.PayLines.WinCount);
            }
            finally
            {
                // The account is static and shared, so it is reset to met even when an assert
                // fails.
                TestMachine.SetRtp(true);
            }
        }

        [Fact]
        public void CopyToRestoreAndCopyFromCarryTheReelsToAnotherMachine()
        {
            TestMachine first = new TestMachine(TestMachine.NoWinStrips);
            first.Machine.Start();
            first.RunUntilReady();

            SlotMatrix saved = new SlotMatrix();
            foreach (SlotLine line in first.Machine.SlotLines)
                line.CopyTo(saved);

            TestMachine second = new TestMachine(TestMachine.NoWinStrips);
            TestMachine third = new TestMachine(TestMachine.NoWinStrips);
            SlotMatrix copied = new SlotMatrix();
            foreach (SlotLine line in second.Machine.SlotLines)
            {
                // Second machine: Restore then CopyFrom, and CopyTo fills copied so that the reel
                // index can be compared.
                line.Restore(saved);
                line.CopyFrom(saved);
                line.CopyTo(copied);
            }
            // CopyFrom alone restores the symbols too
            foreach (SlotLine line in third.Machine.SlotLines)
                line.CopyFrom(saved);

            for (int reel = 0; reel < 5; reel++)
            {
                // CopyTo must carry each reel's stop index as well as its symbols.
                Assert.Equal(first.Machine.StopValues.ReelIndex[reel], copied.ReelIndex[reel]);
                for (int row = 0; row < 3; row++)
                {
                    Assert.Equal(first.Machine.SlotLines[reel].Symbol(row), second.Machine.SlotLines[reel].Symbol(row));
                    Assert.Equal(first.Machine.SlotLines[reel].Symbol(row), third.Machine.SlotLines[reel].Symbol(row));
                }
            }
        }

        [Fact]
        public void RewinAddsTheSameWinAgainAndSpinsOnToTheWin()
        {
            // The target must be met, or Start could draw again until it finds a loss.
            TestMachine.SetRtp(true);
            TestMachine t = new TestMachine(TestMachine.Strips(Cherry, Cherry, Cherry));

            t.Machine.Start();
            int win = t.Machine.TotalWin;
            // Rewin adds the same win to TotalWin a second time and leaves the machine Spinning.
            t.Machine.Rewin();

            Assert.True(win > 0);
            Assert.Equal(2 * win, t.Machine.TotalWin);
            Assert.Equal(SlotMachineState.Spinning, t.Machine.SlotState);
        }

        [Fact]
        public void ScatterReelsFromTheLeftLightUpAndATeaserPlays()
        {
            TestMachine t = new TestMachine(TestMachine.Strips(B, B, Cherry));

            string[] sounds = TestMachine.Console(() =>
            {
                t.Machine.Start();
                t.RunUntilReady();
            });

            Assert.Equal(new[] { "PlayMusic teaser2", "PlayMusic teaser1" }, sounds.Where(s => s.Contains("teaser")));
            // DoesNotContain compares whole lines, so this rules out only the plain reel-0 stop
            // sound; the numbered stop sounds are not checked here.
            Assert.DoesNotContain("PlaySound reelstop", sounds);
            Assert.Equal(2, t.Machine.ScatterCount);
            Assert.True(t.Machine.SlotLines[0].IsLocked && t.Machine.SlotLines[1].IsLocked);

            // a second reel without a scatter puts every highlight out
            t.Machine.PARSheet.Strips = TestMachine.Strips(B, Cherry + 1, Cherry);
            t.Machine.Start();
            t.RunUntilReady();

            Assert.All(t.Machine.SlotLines, line => Assert.False(line.IsLocked));
        }

        [Fact]
        public void StopWithFewerThanTwoScatterReelsPutsTheHighlightsOut()
        {
            TestMachine t = new TestMachine(TestMachine.Strips(B, Cherry + 1, Cherry));

            t.Machine.Start();
            // Steps at most 500 frames, waiting until reel 0 stops on its bonus and locks.
            for (int i = 0; i < 500 && !t.Machine.SlotLines[0].IsLocked; i++)
                t.Update();
            Assert.True(t.Machine.SlotLines[0].IsLocked);

            t.Machine.Stop();

            Assert.False(t.Machine.SlotLines[0].IsLocked);
        }

        [Fact]
        public void AFreeGameKeepsTheLockedReelsAndLocksAFurtherScatterReel()
        {
            TestMachine t = new TestMachine(TestMachine.Strips(B, B, Cherry));
            t.Machine.Start();
            t.RunUntilReady();

            // the start turns the trigger into a feature
            t.Machine.Feature = true;
            t.Machine.FeatureCount = 10;
            // scatters at the top of reel 1 and the bottom of reel 2: on no line with reel 3
            foreach (var (reel, row) in new[] { (0, 1), (0, 2), (1, 0), (1, 1) })
                t.Machine.StopValues.SetValues(reel, row, SlotSymbol.Lemon);
            SlotMatrix before = new SlotMatrix();
            // Snapshot of the stop values, used to prove that the locked reels 0 and 1 do not move
            // in the free game.
            t.Machine.StopValues.CopyTo(before);
            // Only reel 2 can draw a bonus now, and the assert expects it to lock as a third
            // scatter reel.
            t.Machine.PARSheet.Strips = TestMachine.Strips(Cherry, Cherry, B);

            string[] sounds = TestMachine.Console(() =>
            {
                t.Machine.Start();
                t.RunUntilReady();
            });

            // The free game uses one of the ten games: 10 becomes 9.
            Assert.Equal(9, t.Machine.FeatureCount);
            Assert.Contains("PlaySound woosh", sounds);
            for (int reel = 0; reel < 2; reel++)
            {
                Assert.Equal(before.ReelIndex[reel], t.Machine.StopValues.ReelIndex[reel]);
                for (int row = 0; row < 3; row++)
                    Assert.Equal(before.GetValues(reel, row), t.Machine.StopValues.GetValues(reel, row));
            }
            Assert.Equal(new[] { true, true, true, false, false }, t.Machine.SlotLines.Select(line => line.IsLocked));

            t.Machine.Feature = false;
            // Once the feature is off, the scatter count reads 0.
            Assert.Equal(0, t.Machine.ScatterCount);
        }

        [Fact]
        public void TotalWinAddsUpOverFreeGamesAndStartsAfreshInABaseGame()
        {
            TestMachine.SetRtp(true);
            TestMachine t = new TestMachine(TestMachine.Strips(Cherry, Cherry, Cherry));
            // During a feature, each game's win is added to TotalWin.
            t.Machine.Feature = true;
            t.Machine.FeatureCount = 10;

            t.Machine.Start();
            int win = t.Machine.TotalWin;
            // Runs to Ready without the win path, so TotalWin stays as Start booked it.
            t.FinishAsLoss();
            t.Machine.Start();
            Assert.Equal(2 * win, t.Machine.TotalWin);
            t.FinishAsLoss();

            t.Machine.Feature = false;
            t.Machine.Start();
            // A base game starts TotalWin afresh: win, not 3 times win.
            Assert.Equal(win, t.Machine.TotalWin);
        }
    }
}
