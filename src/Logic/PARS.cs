namespace Fruitizer.Logic
{
    /// <summary>
    /// The PAR sheet: one reel strip per reel, as symbol numbers (SlotSymbol).
    /// </summary>
    public class PARS
    {
        // 0 Cherry, 1 Lemon, 2 Orange, 3 Plum, 4 Grapes, 5 Melon, 6 Seven, 7 Bonus; the low
        // symbols are common, the bonus twice on the first three reels
        private static readonly int[][] reelStrips = new int[][]
        {
            new int[] { 0, 1, 0, 2, 7, 0, 1, 3, 0, 1, 4, 0, 1, 5, 7, 0, 1, 6, 2, 3 },
            new int[] { 1, 0, 2, 0, 7, 1, 0, 3, 1, 0, 4, 1, 0, 7, 5, 0, 1, 6, 3, 2 },
            new int[] { 0, 0, 1, 2, 0, 7, 1, 3, 0, 1, 5, 0, 4, 1, 0, 6, 1, 7, 3, 2 },
            new int[] { 1, 0, 3, 0, 1, 2, 0, 7, 1, 0, 4, 1, 0, 5, 3, 0, 1, 6, 2, 0 },
            new int[] { 0, 1, 0, 2, 1, 0, 3, 7, 0, 1, 4, 0, 1, 5, 0, 6, 1, 3, 0, 2 }
        };

        /// <summary>
        /// The strips in play, one per reel; Initialize fills them.
        /// </summary>
        public int[][] Strips;

        public void Initialize(int reels, int rows)
        {
            Strips = new int[reels][];

            for (int i = 0; i < reels; i++)
                Strips[i] = (int[])reelStrips[i].Clone();
        }

        /// <summary>
        /// Steps reelIndex one on, wrapping at the strip's end, and fills slots from the reel's
        /// strip from there on, wrapping too.
        /// </summary>
        public void GenerateStripe(int[] slots, int reel, int rows, ref int reelIndex)
        {
            int[] strip = Strips[reel];

            reelIndex = (reelIndex + 1) % strip.Length;

            for (int i = 0; i < slots.Length; i++)
                slots[i] = strip[(reelIndex + i) % strip.Length];
        }
    }
}
