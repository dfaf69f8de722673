using Microsoft.Xna.Framework;

namespace Fruitizer.Logic
{
    /// <summary>
    /// The symbols on the reels. The value is the symbol's row in the symbol sheet.
    /// </summary>
    public enum SlotSymbol
    {
        Cherry,
        Lemon,
        Orange,
        Plum,
        Grapes,
        Melon,
        Seven,
        Bonus
    }

    public static class SlotInfo
    {
        /// <summary>
        /// The bonus symbol is the scatter: on reels from the left it starts the feature.
        /// </summary>
        public static bool IsBonus(SlotSymbol symbol)
        {
            return symbol == SlotSymbol.Bonus;
        }
    }

    /// <summary>
    /// Size of one reel: RowCount is the number of rows a reel shows, Width and Height the size
    /// of one symbol cell.
    /// </summary>
    public static class ReelInfo
    {
        public const int RowCount = 3;
        public const int Width = 222;
        public const int Height = 200;

        public static readonly Vector2 ReelOffset = Vector2.Zero;
    }
}
