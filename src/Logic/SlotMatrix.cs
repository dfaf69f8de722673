using System;

namespace Fruitizer.Logic
{
    /// <summary>
    /// The result of a game: five reels by three rows, with the strip index each reel stopped at.
    /// </summary>
    public class SlotMatrix
    {
        public const int Reels = 5;
        public const int Rows = ReelInfo.RowCount;

        private static readonly Random random = new Random();

        private SlotSymbol[,] values = new SlotSymbol[Reels, Rows];
        private bool[] locked = new bool[Reels];

        public int[] ReelIndex = new int[Reels];

        /// <summary>
        /// The number of reels from the left, without a gap, that show a bonus symbol.
        /// </summary>
        public int ScatterCount
        {
            get
            {
                int count = 0;

                while (count < Reels && HasBonus(count))
                    count++;

                return count;
            }
        }

        public SlotSymbol GetValues(int reel, int row)
        {
            return values[reel, row];
        }

        public void SetValues(int reel, int row, SlotSymbol symbol)
        {
            values[reel, row] = symbol;
        }

        public void setIsLocked(int reel, bool value)
        {
            locked[reel] = value;
        }

        public void ResetLocked()
        {
            Array.Clear(locked);
        }

        /// <summary>
        /// Draws a random stop on each reel's strip; in a feature, locked reels stay as they were.
        /// </summary>
        public void Generate(PARS pars, bool feature)
        {
            for (int reel = 0; reel < Reels; reel++)
            {
                if (feature && locked[reel])
                    continue;

                int[] strip = pars.Strips[reel];
                ReelIndex[reel] = random.Next(strip.Length);

                for (int row = 0; row < Rows; row++)
                    values[reel, row] = (SlotSymbol)strip[(ReelIndex[reel] + row) % strip.Length];
            }
        }

        public void CopyTo(SlotMatrix matrix)
        {
            Array.Copy(values, matrix.values, values.Length);
            Array.Copy(ReelIndex, matrix.ReelIndex, Reels);
        }

        private bool HasBonus(int reel)
        {
            for (int row = 0; row < Rows; row++)
                if (SlotInfo.IsBonus(values[reel, row]))
                    return true;

            return false;
        }
    }
}
