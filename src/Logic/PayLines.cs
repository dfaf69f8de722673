using System;

namespace Fruitizer.Logic
{
    /// <summary>
    /// One payline: the row it runs through on each reel, and after CalculateWinning how many
    /// reels from the left won and what that pays.
    /// </summary>
    public class PayLine
    {
        // rows per line: middle, top, bottom, V, inverted V
        private static readonly int[][] lineRows = new int[][]
        {
            new int[] { 1, 1, 1, 1, 1 },
            new int[] { 0, 0, 0, 0, 0 },
            new int[] { 2, 2, 2, 2, 2 },
            new int[] { 0, 1, 2, 1, 0 },
            new int[] { 2, 1, 0, 1, 2 }
        };

        // pays for 3, 4 and 5 of a symbol, times the stake; rows in SlotSymbol order
        private static readonly int[,] paytable = new int[,]
        {
            { 1, 2, 5 },
            { 1, 2, 5 },
            { 1, 3, 8 },
            { 2, 4, 10 },
            { 2, 5, 15 },
            { 3, 8, 20 },
            { 5, 20, 50 },
            { 2, 10, 25 }
        };

        private int wonReels;

        public PayLine(int line)
        {
            Line = line;
            Map = new byte[SlotMatrix.Reels, SlotMatrix.Rows];

            for (int c = 0; c < SlotMatrix.Reels; c++)
                Map[c, lineRows[line - 1][c]] = 1;
        }

        /// <summary>
        /// 1 to 5: middle, top, bottom row, then the two V shapes.
        /// </summary>
        public int Line { get; private set; }

        /// <summary>
        /// One cell per reel: the cell of the line on that reel is 1.
        /// </summary>
        public byte[,] Map { get; private set; }

        public SlotSymbol Symbol { get; private set; }

        public int Win { get; private set; }

        public bool Won(int reel)
        {
            return reel < wonReels;
        }

        /// <summary>
        /// Three or more of one symbol from the leftmost reel on pay from the paytable times the
        /// stake.
        /// </summary>
        public void CalculateWinning(SlotMatrix matrix, int einsatz)
        {
            Symbol = matrix.GetValues(0, lineRows[Line - 1][0]);

            int count = 1;
            while (count < SlotMatrix.Reels && matrix.GetValues(count, lineRows[Line - 1][count]) == Symbol)
                count++;

            wonReels = count >= 3 ? count : 0;
            Win = count >= 3 ? paytable[(int)Symbol, count - 3] * einsatz : 0;
        }

        public void ToSlotMap(ref int[,] map, bool onlyWon, bool feature)
        {
            ToAnimationMap(ref map, onlyWon, false);
        }

        /// <summary>
        /// Marks the line's cells (only the won ones with onlyWon) with 1, or with 2 for a won
        /// bonus symbol when feature is set.
        /// </summary>
        public void ToAnimationMap(ref int[,] map, bool onlyWon, bool feature)
        {
            for (int c = 0; c < SlotMatrix.Reels; c++)
            {
                if (onlyWon && !Won(c))
                    continue;

                map[c, lineRows[Line - 1][c]] = feature && Won(c) && SlotInfo.IsBonus(Symbol) ? 2 : 1;
            }
        }
    }

    /// <summary>
    /// The five paylines and the win of a game.
    /// </summary>
    public class PayLines
    {
        /// <summary>
        /// A game that pays this many times the stake or more is a big win.
        /// </summary>
        public const int WinAlertFactor = 15;

        public readonly PayLine[] Lines = new PayLine[5];

        public int Einsatz;

        public PayLines()
        {
            for (int i = 0; i < Lines.Length; i++)
                Lines[i] = new PayLine(i + 1);
        }

        public int WinCount { get; private set; }

        public bool WinAlert { get; private set; }

        public void CalculateWinning(SlotMatrix matrix)
        {
            WinCount = 0;

            foreach (PayLine line in Lines)
            {
                line.CalculateWinning(matrix, Einsatz);

                if (line.Win > 0)
                    WinCount++;
            }

            WinAlert = CalcTotalWin() >= WinAlertFactor * Einsatz;
        }

        public bool CheckWin(SlotMatrix matrix)
        {
            CalculateWinning(matrix);

            return WinCount > 0;
        }

        public int CalcTotalWin()
        {
            int total = 0;

            foreach (PayLine line in Lines)
                total += line.Win;

            return total;
        }

        /// <summary>
        /// Clears the map, then marks the won cells of every line with 1.
        /// </summary>
        public void ToSlotMap(ref int[,] map, bool feature)
        {
            Array.Clear(map);

            foreach (PayLine line in Lines)
                line.ToSlotMap(ref map, true, feature);
        }

        /// <summary>
        /// Clears the map, then marks the won cells of every line; with feature, won bonus
        /// symbols get 2.
        /// </summary>
        public void ToAnimationMap(ref int[,] map, bool feature)
        {
            Array.Clear(map);

            foreach (PayLine line in Lines)
                line.ToAnimationMap(ref map, true, feature);
        }
    }
}
