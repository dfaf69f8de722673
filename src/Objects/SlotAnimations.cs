/*
 * Keeps animation state for each reel cell, set by Animate and cleared by Reset, and draws it in
 * two passes through one routine. Each pass walks the slot lines and their rows and draws the
 * chosen movie into the cell's rectangle. Where the line's light for that row is off, it also
 * draws the light after the movie. Each pass begins and ends its own sprite batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using Fruitizer.Core;
using Fruitizer.Logic;
using Fruitizer.Reels;

namespace Fruitizer.Objects
{
    /// <summary>
    /// Draws the symbol animations over the reel cells: the animated cells while Enabled (the
    /// overlay cells in DrawOverlay, above the win lines), and the bonus symbols of every reel
    /// that stands still, which SlotLine.Draw leaves out.
    /// </summary>
    public class SlotAnimations : Widget
    {
        private AnimationPlayer player;
        private List<SlotLine> slotLines;

        /// <summary>
        /// The first index is the reel and the second the row; Reset sets every cell back to None,
        /// with flip and overlay false.
        /// </summary>
        private SlotAnimationType[,] types = new SlotAnimationType[SlotMatrix.Reels, SlotMatrix.Rows];
        private bool[,] flipped = new bool[SlotMatrix.Reels, SlotMatrix.Rows];
        private bool[,] overlay = new bool[SlotMatrix.Reels, SlotMatrix.Rows];

        /// <summary>
        /// While this is false, the per-cell animations are ignored and only the bonus symbols of
        /// reels that stand still are drawn.
        /// </summary>
        public bool Enabled;

        public SlotAnimations(IWidgetManager manager, IWidget parent, AnimationPlayer player, List<SlotLine> slotLines, Slotmachine slotMachine)
            : base(manager, parent)
        {
            this.player = player;
            this.slotLines = slotLines;
        }

        public void Animate(int reel, int row, SlotAnimationType type, bool flip, bool overlay)
        {
            types[reel, row] = type;
            flipped[reel, row] = flip;
            this.overlay[reel, row] = overlay;
        }

        public void Reset()
        {
            Array.Clear(types);
            Array.Clear(flipped);
            Array.Clear(overlay);
        }

        public override void UnLoadContent()
        {
            Reset();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            DrawCells(spriteBatch, false);
        }

        public void DrawOverlay(SpriteBatch spriteBatch)
        {
            DrawCells(spriteBatch, true);
        }

        private void DrawCells(SpriteBatch spriteBatch, bool overlays)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                for (int c = 0; c < slotLines.Count; c++)
                {
                    SlotLine line = slotLines[c];

                    for (int r = 0; r < ReelInfo.RowCount; r++)
                    {
                        SlotAnimationType type = Enabled ? types[c, r] : SlotAnimationType.None;

                        if (type != SlotAnimationType.None)
                        {
                            // An animated cell is drawn only in the pass that matches its overlay
                            // flag, so across Draw and DrawOverlay it is drawn exactly once.
                            if (overlay[c, r] != overlays)
                                continue;
                        }
                        else if (overlays || line.IsSpinning || (type = AnimationHelper.WinPatternToType(line.Symbol(r), true)) == SlotAnimationType.None)
                            continue;

                        Rectangle rect = new Rectangle(line.SlotX, line.SlotY(r), ReelInfo.Width, ReelInfo.Height);
                        // Cells drawn through the bonus branch still use the flip flag stored for
                        // that cell, which is false after Reset.
                        player[type].Draw(spriteBatch, rect, FadeColor, flipped[c, r]);

                        if (!line.Light(r))
                            line.DrawLight(spriteBatch, r, false);
                    }
                }
            }
            finally
            {
                // Ending the batch in finally closes the batch begun above even if a draw throws.
                spriteBatch.End();
            }
        }
    }

    /// <summary>
    /// The overlay layer of the symbol animations; SlotAnimations.DrawOverlay draws its cells.
    /// </summary>
    public class SlotAnimationsOverlay : Widget
    {
        public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations slotAnimations)
            : base(manager, parent)
        {
        }
    }
}
