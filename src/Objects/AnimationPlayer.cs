/*
 * Keeps one looping symbol movie for each animation type except None, and controls which of those
 * movies have textures. LoadAll loads the bonus movie for good. For each win, AddFromPayLines
 * lists the movies of the winning symbols, StartLoading loads them and UnloadAnimations releases
 * them again. Update advances every movie, loaded or not.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using Fruitizer.Core;
using Fruitizer.Logic;
using Fruitizer.Reels;

namespace Fruitizer.Objects
{
    /// <summary>
    /// Holds one looping movie per symbol animation. The bonus symbols' movies stay loaded
    /// (LoadAll); the ones a win needs are loaded for it and let go after it.
    /// </summary>
    public class AnimationPlayer : Widget
    {
        private Dictionary<SlotAnimationType, SymbolMovieAnimation> animations = new Dictionary<SlotAnimationType, SymbolMovieAnimation>();

        private List<SlotAnimationType> permanent = new List<SlotAnimationType>();
        private List<SlotAnimationType> winAnimations = new List<SlotAnimationType>();

        public AnimationPlayer(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // None gets no movie, so indexing this player with None throws KeyNotFoundException.
            foreach (SlotAnimationType type in Enum.GetValues<SlotAnimationType>())
            {
                if (type == SlotAnimationType.None)
                    continue;

                // The asset name is the lowercased type name, so Seven reads animation_seven. With
                // 8 frames at 12 per second, each frame lasts 1/12 s and a full cycle about 0.67
                // s.
                SymbolMovieAnimation animation = new SymbolMovieAnimation("Games/Fruitizer/Symbols/animation_" + type.ToString().ToLower(), 8, 12, type);
                animation.Type = AnimationType.Loop;
                animation.Enabled = true;

                animations.Add(type, animation);
            }
        }

        public SymbolMovieAnimation this[SlotAnimationType type]
        {
            get { return animations[type]; }
        }

        public void LoadAll()
        {
            foreach (SlotSymbol symbol in Enum.GetValues<SlotSymbol>())
            {
                // With bonusOnly, only SlotSymbol.Bonus maps to a type: its value 7 plus 1 gives
                // SlotAnimationType.Bonus, and every other symbol gives None.
                SlotAnimationType type = AnimationHelper.WinPatternToType(symbol, true);

                if (type != SlotAnimationType.None)
                {
                    animations[type].LoadContent(manager.ContentByName("animations"));
                    permanent.Add(type);
                }
            }
        }

        /// <summary>
        /// Picks the animations of the symbols won that are not loaded yet.
        /// </summary>
        public void AddFromPayLines(PayLines payLines, Slotmachine slotMachine)
        {
            foreach (PayLine line in payLines.Lines)
            {
                SlotAnimationType type = AnimationHelper.WinPatternToType(line.Symbol, false);

                // Both Contains checks keep each type listed once. A Cherry win on two lines loads
                // its movie once, and the bonus movie is never loaded or released as a win movie.
                if (line.Win > 0 && !permanent.Contains(type) && !winAnimations.Contains(type))
                    winAnimations.Add(type);
            }
        }

        /// <summary>
        /// Runs on the loading thread.
        /// </summary>
        public void StartLoading()
        {
            foreach (SlotAnimationType type in winAnimations)
                animations[type].LoadContent(manager.ContentByName("winanimation"));
        }

        public void UnloadAnimations()
        {
            foreach (SlotAnimationType type in winAnimations)
                animations[type].ReleaseContent();

            // Clearing the list makes the next win start from an empty list, while the bonus movie
            // stays loaded.
            winAnimations.Clear();
        }

        public override void UnLoadContent()
        {
            UnloadAnimations();

            foreach (SlotAnimationType type in permanent)
                animations[type].ReleaseContent();

            permanent.Clear();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (SymbolMovieAnimation animation in animations.Values)
                animation.Update(gameTime);

            base.Update(gameTime);
        }
    }
}
