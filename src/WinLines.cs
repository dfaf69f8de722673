/*
 * Loads the won paylines of a game and shows them in turn. StartLoading builds one WinLine for
 * each payline with a positive win. PlayAnimation lights all won cells and starts a 1.5 second
 * timer. Each time that timer runs out, Update calls NextLine, which stops the current line,
 * starts the next one, relights the reels for it and shows its points. Passing the last line wraps
 * to the first, ends the first pass and starts a new loop. StopAnimation hides everything and ends
 * a first pass that is still running.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using Fruitizer.Logic;
using Fruitizer.Objects;

namespace Fruitizer.Reels
{
    public static class WinLineHelper
    {
        public static string WinLineAssetName(int line)
        {
            return "Games/Fruitizer/Textures/Winlines/winline" + line;
        }
    }

    /// <summary>
    /// Shows the won lines of a game: first all won cells lit, then one WinLine after another,
    /// over and over until stopped. The first pass ends with OnAnimationFinished, each new pass
    /// starts with OnAnimationStartLoop.
    /// </summary>
    public class WinLines : Widget
    {
        #region Fields

        internal Texture2D textureLight;

        // the masked cells are written 1; the line texture is drawn where the stencil is not 1
        internal DepthStencilState stencilMask = new DepthStencilState
        {
            DepthBufferEnable = false,
            StencilEnable = true,
            StencilFunction = CompareFunction.Always,
            StencilPass = StencilOperation.Replace,
            ReferenceStencil = 1
        };
        /// <summary>
        /// Draws only where the stencil differs from the 1 that stencilMask wrote, so the cells
        /// written under stencilMask stay uncovered. The stencil values themselves are left as they
        /// are.
        /// </summary>
        internal DepthStencilState stencilTexture = new DepthStencilState
        {
            DepthBufferEnable = false,
            StencilEnable = true,
            StencilFunction = CompareFunction.NotEqual,
            ReferenceStencil = 1
        };

        private PayLines payLines;
        private Slotmachine slotMachine;

        private List<WinLine> lines = new List<WinLine>();
        /// <summary>
        /// -1 means no line is showing. Draw, Update and StopAnimation check for it before they
        /// index lines.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// True from PlayAnimation until FinishFirstPass runs, which keeps OnAnimationFinished to
        /// one call per PlayAnimation.
        /// </summary>
        private bool firstPass;

        private SimpleTimer timer = new SimpleTimer();
        private TimeSpan lineTime = TimeSpan.FromMilliseconds(1500);

        #endregion

        #region Events

        public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
        public event EventHandler OnAnimationFinished;
        public event EventHandler OnAnimationStartLoop;
        public event EventHandler OnPlayWin;

        #endregion

        public WinLines(IWidgetManager manager, IWidget parent, PayLines payLines, SlotAnimations slotAnimations, Slotmachine slotMachine)
            : base(manager, parent)
        {
            this.payLines = payLines;
            this.slotMachine = slotMachine;
        }

        /// <summary>
        /// Runs on the loading thread: makes and loads one WinLine per won payline.
        /// </summary>
        public void StartLoading()
        {
            // Every call with this name returns the same content manager, so all the win-line
            // assets share one cache.
            ContentManager content = manager.ContentByName("winanimation");

            textureLight = content.Load<Texture2D>("Core/Textures/blank");

            // Clearing first keeps lines from an earlier call out of the new list.
            lines.Clear();

            foreach (PayLine payLine in payLines.Lines)
            {
                if (payLine.Win > 0)
                {
                    WinLine line = new WinLine(manager, this, this, payLine, payLines, slotMachine.SlotLines);
                    line.LoadContent(content);
                    line.PreProcessLine();
                    lines.Add(line);
                }
            }
        }

        public void PlayAnimation()
        {
            firstPass = true;

            // With no won line there is nothing to cycle through. The first pass ends at once so
            // OnAnimationFinished still fires, and Visible is left unchanged.
            if (lines.Count == 0)
            {
                FinishFirstPass();
                return;
            }

            Visible = true;
            index = -1;
            slotMachine.SwitchLightByMap();
            timer.Start(lineTime);

            if (OnPlayWin != null)
                OnPlayWin(this, EventArgs.Empty);
        }

        public void PlayWinLineSound()
        {
            manager.SoundManager.PlaySound("win", false);
        }

        /// <summary>
        /// Hides the lines; a first pass still running ends.
        /// </summary>
        public void StopAnimation()
        {
            // The line that is showing gets its Stop call before index is reset and the line is
            // lost.
            if (index >= 0)
                lines[index].Stop();

            index = -1;
            timer.Stop();
            Visible = false;
            slotMachine.WinLinePoints.ShowLine(null);

            // Raises OnAnimationFinished only if the first pass has not yet ended, so repeated
            // calls raise it no more than once.
            FinishFirstPass();
        }

        /// <summary>
        /// Ends the first pass at once; with autostart the lines stop too.
        /// </summary>
        public void AbortAnimation(bool autostart)
        {
            // Without autostart the lines keep cycling, and only the finished event comes early.
            FinishFirstPass();

            if (autostart)
                StopAnimation();
        }

        public override void UnLoadContent()
        {
            // Resetting index to -1 first stops Draw and Update from indexing the list after it is
            // cleared.
            StopAnimation();

            foreach (WinLine line in lines)
                line.UnLoadContent();

            lines.Clear();
            textureLight = null;
        }

        public override void Update(GameTime gameTime)
        {
            if (Visible)
            {
                timer.Update(gameTime);

                // The timer goes out once its 1.5 seconds are used up. The first expiry after
                // PlayAnimation moves index from -1 to 0.
                if (!timer.Enabled)
                    NextLine();

                if (index >= 0)
                    lines[index].Update(gameTime);
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draw does not check Visible; it relies on StopAnimation having set index to -1.
            if (index >= 0)
                lines[index].Draw(spriteBatch);
        }

        private void NextLine()
        {
            if (index >= 0)
                lines[index].Stop();

            index++;

            if (index == lines.Count)
            {
                index = 0;
                FinishFirstPass();

                if (OnAnimationStartLoop != null)
                    OnAnimationStartLoop(this, EventArgs.Empty);
            }

            WinLine line = lines[index];
            line.Start();

            slotMachine.SwitchLightByLine(line.PayLine, slotMachine.Feature);
            slotMachine.WinLinePoints.ShowLine(line.PayLine);

            timer.Start(lineTime);

            if (OnWinLineAnimation != null)
                OnWinLineAnimation(this, new WinLineEventArgs(line.PayLine, !firstPass, index == lines.Count - 1));
        }

        private void FinishFirstPass()
        {
            if (firstPass)
            {
                firstPass = false;

                if (OnAnimationFinished != null)
                    OnAnimationFinished(this, EventArgs.Empty);
            }
        }
    }
}
