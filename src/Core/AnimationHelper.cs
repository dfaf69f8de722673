using Fruitizer.Logic;
using Fruitizer.Objects;

namespace Fruitizer.Core
{
    public static class AnimationHelper
    {
        /// <summary>
        /// The animation a symbol plays. With bonusOnly, only the bonus symbols get one: those
        /// animate on every stopped reel.
        /// </summary>
        public static SlotAnimationType WinPatternToType(SlotSymbol symbol, bool bonusOnly)
        {
            if (bonusOnly && !SlotInfo.IsBonus(symbol))
                return SlotAnimationType.None;

            return (SlotAnimationType)((int)symbol + 1);
        }
    }
}
