using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fruitizer.Logic;

namespace Fruitizer.Reels
{
    /// <summary>
    /// The strip of symbols a spinning reel scrolls through. SpinPosition is in pixels: the
    /// symbol at strip index k is drawn at rect.Y + (k - 1) * Height - SpinPosition.
    /// </summary>
    public class VirtualReel
    {
        private Slotmachine slotMachine;
        private int[] slots;

        public VirtualReel(int count, Slotmachine slotMachine)
        {
            this.slotMachine = slotMachine;
            Init(count);
        }

        public int SlotCount
        {
            get { return slots.Length; }
        }

        public int SpinPosition { get; set; }

        public int[] GetSlots
        {
            get { return slots; }
        }

        public void Init(int count)
        {
            slots = new int[count];
        }

        public void SetSlots(int[] slots)
        {
            this.slots = slots;
        }

        /// <summary>
        /// Draws the symbols in view, cropped to rect, wrapping past the strip's end; from the
        /// blur sheet while blur is set.
        /// </summary>
        public void Draw(SpriteBatch batch, Rectangle rect, bool blur, Color color, int speed, bool spinEnd)
        {
            Texture2D sheet = blur ? slotMachine.sheetSymbolsBlur : slotMachine.sheetSymbols;

            for (int k = SpinPosition / ReelInfo.Height + 1; ; k++)
            {
                int y = rect.Y + (k - 1) * ReelInfo.Height - SpinPosition;
                if (y >= rect.Bottom)
                    break;

                int top = Math.Max(y, rect.Y);
                int height = Math.Min(y + ReelInfo.Height, rect.Bottom) - top;
                int symbol = slots[k % slots.Length];

                Rectangle source = new Rectangle(0, symbol * ReelInfo.Height + top - y, ReelInfo.Width, height);
                batch.Draw(sheet, new Rectangle(rect.X, top, ReelInfo.Width, height), source, color);
            }
        }
    }
}
