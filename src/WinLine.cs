/*
 * Draws one winning pay line: its line artwork, clipped by a stencil pass, plus a border frame
 * over each winning cell. Once started it blinks, toggling every 300 ms. LoadContent loads the
 * textures and lays out one rectangle per cell the line covers. PreProcessLine then decides which
 * of those rectangles go into the stencil pass. Both walk line.Map in the same order, so index k
 * in borderRect and stencilMap refers to the same cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;
using SpriteSheetRuntime;
using RENNONEX.Core.Timer;
using Fruitizer.Logic;

namespace Fruitizer.Reels
{
    public class WinLine : Widget
    {
        #region Fields

        /// <summary>
        /// Only its length is used here; it sizes borderRect and stencilMap to five entries.
        /// </summary>
        private static int[] borderMap = new int[5]{0, 0, 0, 1, 2};

        private SimpleTimer timer = new SimpleTimer();

        private PayLine line;
        private PayLines lines;

        private List<SlotLine> slotLines;

        private Texture2D textureLine;

        /// <summary>
        /// True before Start, so the line is drawn even when not blinking; Stop sets it false,
        /// which hides the line.
        /// </summary>
        private bool visstate = true;

        private SpriteSheet border;

        private WinLines winlines;

        private bool started;

        /// <summary>
        /// Half of the blink period: 300 ms shown, then 300 ms hidden.
        /// </summary>
        private TimeSpan interval = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Filled in InitRects with one entry per marked cell of line.Map, walking reel by reel and
        /// row by row; more than five marked cells would overrun these arrays.
        /// </summary>
        private Rectangle[] borderRect;
        /// <summary>
        /// Allocated in InitRects, so PreProcessLine must run after LoadContent.
        /// </summary>
        private bool[] stencilMap;

        #endregion
        
        #region Properties

        public PayLine PayLine
        {
            get { return line; }
        }

        #endregion

        #region Ctor

        public WinLine(IWidgetManager manager, IWidget parent, WinLines winlines, PayLine line, PayLines lines, List<SlotLine> slotLines) 
            : base(manager, parent)
        {
            this.slotLines = slotLines;
            this.line = line;
            this.lines = lines;
            this.winlines = winlines;
        }

        #endregion

        #region Overridden Methods
        
        public override void LoadContent(ContentManager content)
        {
            textureLine = content.Load<Texture2D>(WinLineHelper.WinLineAssetName(line.Line));

            border = content.Load<SpriteSheet>("Games/Fruitizer/Textures/Winlines/winborders");
            
            InitRects();

            base.LoadContent(content);
        }
        
        public override void UnLoadContent()
        {
            textureLine = null;

            border = null;

            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (visstate)
                Render(spriteBatch);
            base.Draw(spriteBatch);
        }
        
        public override void Update(GameTime gameTime)
        {
            // When the timer runs out, the visibility flips and the timer restarts, which gives
            // the blink.
            if (started)
            {
                timer.Update(gameTime);

                if (!timer.Enabled)
                {
                    visstate = !visstate;

                    timer.Start(interval);
                }
            }

            base.Update(gameTime);
        }

        #endregion
        #region Publics

        /// <summary>
        /// Calling it while already started does nothing, so it does not reset the blink phase.
        /// </summary>
        public void Start()
        {
            if(!started)
            {
                started = true;
                visstate = true;

                timer.Start(interval);
            }
        }

        public void Stop()
        {
            if (started)
            {
                started = false;
                visstate = false;

                timer.Stop();
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            DrawLine(spriteBatch);

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                for (int i = 0; i <= borderRect.GetUpperBound(0); i++)
                {
                    if (line.Won(i))
                    {
                        Vector2 position = new Vector2(borderRect[i].X, borderRect[i].Y);
                        spriteBatch.Draw(border.Texture, position, border.SourceRectangle(Math.Max(0, line.Line - 3)), FadeColor);
                    }
                }
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        #endregion
        #region Helpers
        
        protected void DrawLine(SpriteBatch batch)
        {
            // The first pass draws into each flagged rectangle with a fully transparent color, so
            // it adds nothing visible itself. It matters only through the stencilMask state it
            // runs under; the line texture is then drawn under stencilTexture.
            SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, null, null, winlines.stencilMask, null);
            try
            {
                for (int s = stencilMap.GetLowerBound(0); s <= stencilMap.GetUpperBound(0); s++)
                {
                    if(stencilMap[s])
                    {
                        batch.Draw(winlines.textureLight, borderRect[s], new Color(0, 0, 0, 0));
                    }
                }
            }
            finally
            {
                batch.End();
            }

            // LinePositions.Position expects line.Line between 1 and 5.
            Vector2 position = LinePositions.Position(line.Line);

            SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, null, null, winlines.stencilTexture, null);
            try
            {
                batch.Draw(textureLine, position, FadeColor);
            }
            finally
            {
                batch.End();
            }
        }

        protected void InitRects()
        {
            borderRect = new Rectangle[borderMap.GetUpperBound(0) + 1];
            stencilMap = new bool[borderMap.GetUpperBound(0) + 1];

            int width = ReelInfo.Width;
            int height = ReelInfo.Height;

            byte[,] map = line.Map;
            int index = 0;

            for (int c = map.GetLowerBound(0); c <= map.GetUpperBound(0); c++)
            {
                // py starts at the top slot of the reel and moves down one Height per row, so row
                // r sits at SlotY(0) + r * Height.
                int py = slotLines[c].SlotY(0);
                int px = slotLines[c].SlotX;

                for (int r = map.GetLowerBound(1); r <= map.GetUpperBound(1); r++)
                {
                    if (map[c, r] != 0)
                    {
                        // Each rectangle is 4 pixels narrower and shorter than a reel cell.
                        borderRect[index] = new Rectangle(px, py, width - 4, height - 4);
                        index++;
                    }

                    py += height;
                }
            }
        }

        protected void UpdateStencilMap()
        {
            // Cleared first, because cells left over from an earlier call would otherwise stay
            // flagged.
            for (int s = stencilMap.GetLowerBound(0); s <= stencilMap.GetUpperBound(0); s++)
            {
                stencilMap[s] = false;
            }

            int index = 0;
            byte[,] map = line.Map;
            int[,] slotmap = new int[SlotMatrix.Reels, SlotMatrix.Rows];
            line.ToSlotMap(ref slotmap, true, false);

            // Must walk the map in the same order as InitRects, so that stencilMap[index] matches
            // borderRect[index].
            for (int c = map.GetLowerBound(0); c <= map.GetUpperBound(0); c++)
            {
                for (int r = map.GetLowerBound(1); r <= map.GetUpperBound(1); r++)
                {
                    if (map[c, r] != 0)
                    {
                        // Set stenciling
                        stencilMap[index] = (slotmap[c, r] != 0);

                        index++;
                    }
                }
            }
        }

        public void PreProcessLine()
        {
            UpdateStencilMap();
        }

        #endregion
    }
}
