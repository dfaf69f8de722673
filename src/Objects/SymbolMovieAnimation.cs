using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;

namespace Fruitizer.Objects
{
    /// <summary>
    /// The animations a symbol plays when it wins; None for no animation.
    /// </summary>
    public enum SlotAnimationType
    {
        None,
        Cherry,
        Lemon,
        Orange,
        Plum,
        Grapes,
        Melon,
        Seven,
        Bonus
    }

    /// <summary>
    /// A movie from a strip of frames side by side in one texture. A RunOnce movie disables
    /// itself after its last frame, a Loop movie starts over.
    /// </summary>
    public class SymbolMovieAnimation
    {
        private string asset;
        private int frames;
        private TimeSpan frameTime;

        private Texture2D texture;
        private TimeSpan elapsed;
        private int frame;
        private bool enabled;

        public SymbolMovieAnimation(string asset, int frames, int framesPerSecond, SlotAnimationType slotAnimationType)
        {
            this.asset = asset;
            this.frames = frames;
            frameTime = TimeSpan.FromSeconds(1.0 / framesPerSecond);
        }

        public AnimationType Type { get; set; }

        /// <summary>
        /// Enabling a stopped movie starts it from its first frame.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value && !enabled)
                {
                    frame = 0;
                    elapsed = TimeSpan.Zero;
                }

                enabled = value;
            }
        }

        public void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(asset);
        }

        public void ReleaseContent()
        {
            texture = null;
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            elapsed += gameTime.ElapsedGameTime;

            while (elapsed >= frameTime)
            {
                elapsed -= frameTime;

                if (++frame == frames)
                {
                    frame = 0;

                    if (Type == AnimationType.RunOnce)
                    {
                        enabled = false;
                        return;
                    }
                }
            }
        }

        public void Draw(SpriteBatch batch, Rectangle rect, Color color, bool flip)
        {
            if (texture == null)
                return;

            int width = texture.Width / frames;

            batch.Draw(texture, rect, new Rectangle(frame * width, 0, width, texture.Height), color, 0f, Vector2.Zero,
                flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
        }
    }
}
