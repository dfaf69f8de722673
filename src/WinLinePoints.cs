/*
 * Draws the win of one payline as a row of digit sprites, starting at that line's screen position.
 * A caller picks the line with ShowLine, and null clears it. Draw does nothing while no line is
 * set or the digit sheet is not loaded. UnLoadContent drops the sheet, so drawing stops until
 * LoadContent runs again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;
using Fruitizer.Logic;

namespace Fruitizer.Reels
{
    /// <summary>
    /// Draws the win of the line shown, in digits from a sprite sheet, at the line's start.
    /// </summary>
    public class WinLinePoints : Widget
    {
        private SpriteSheet digits;
        private PayLine line;

        public WinLinePoints(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void LoadContent(ContentManager content)
        {
            digits = content.Load<SpriteSheet>("Games/Fruitizer/Textures/Winlines/digits");
        }

        public override void UnLoadContent()
        {
            digits = null;
        }

        /// <summary>
        /// Shows the points of the line given; null shows none.
        /// </summary>
        public void ShowLine(PayLine line)
        {
            this.line = line;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (line == null || digits == null)
                return;

            Vector2 position = LinePositions.Position(line.Line);

            SpriteBatchExtension.Begin(spriteBatch);
            // The finally block ends the batch even if a draw throws, so the next Begin does not
            // find a batch still open.
            try
            {
                // Each decimal digit picks rectangle digit - '0', so rectangle k of the sheet must
                // show digit k. A win of 150 draws rectangles 1, 5 and 0 from left to right, each
                // placed after the width of the one before it.
                foreach (char digit in line.Win.ToString())
                {
                    Rectangle source = digits.SourceRectangle(digit - '0');
                    spriteBatch.Draw(digits.Texture, position, source, FadeColor);
                    position.X += source.Width;
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
