/*
 * Runs simple sprite particle systems for the slot screen. Update turns the emit rate into whole
 * particles through a fractional accumulator and asks the subclass's Emit for each new one. It
 * then moves every particle by its velocity and gravity, ages it and drops it once Age reaches
 * Life. Draw renders the rest with additive blending, their alpha falling with age. Start and Stop
 * switch emission and visibility together, and Stop also throws away the live particles; the three
 * subclasses differ only in texture, rate, gravity and how Emit places and launches a particle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace Fruitizer.Core.Particles
{
    /// <summary>
    /// A particle effect: from Start to Stop it emits particles that move, fall by their gravity
    /// and fade out over their life.
    /// </summary>
    public abstract class ParticleEffect : Widget
    {
        protected class Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public float Age;
            public float Life;
        }

        /// <summary>
        /// Shared by all effects; Between and the firework burst choice both draw from it.
        /// </summary>
        protected static readonly Random random = new Random();

        private List<Particle> particles = new List<Particle>();
        private string textureName;
        private float perSecond;
        private float gravity;

        private Texture2D texture;
        /// <summary>
        /// Holds the fraction of a particle still owed from earlier frames, carried from one Update
        /// call to the next.
        /// </summary>
        private float emit;
        private bool running;

        protected ParticleEffect(IWidgetManager manager, IWidget parent, string textureName, float perSecond, float gravity)
            : base(manager, parent)
        {
            this.textureName = textureName;
            this.perSecond = perSecond;
            this.gravity = gravity;
        }

        public void Start()
        {
            running = true;
            Visible = true;
        }

        public void Stop()
        {
            running = false;
            Visible = false;
            particles.Clear();
        }

        public override void ManualLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
        }

        public override void UnLoadContent()
        {
            texture = null;
        }

        protected abstract Particle Emit();

        protected static float Between(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public override void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (running)
            {
                // At 30 per second and 1/60 s per frame, emit gains 0.5 each frame, so one
                // particle is added every second frame and the remainder carries over; a long
                // frame can add several particles at once.
                for (emit += perSecond * seconds; emit >= 1; emit--)
                    particles.Add(Emit());
            }

            foreach (Particle particle in particles)
            {
                // Position moves with the old velocity before gravity is added; a positive gravity
                // pulls down, because screen Y grows downward.
                particle.Position += particle.Velocity * seconds;
                particle.Velocity.Y += gravity * seconds;
                particle.Age += seconds;
            }

            // Removing expired particles right after ageing them keeps Age/Life below 1 in Draw,
            // so the fade factor stays positive.
            particles.RemoveAll(p => p.Age >= p.Life);

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (texture == null)
                return;

            // Shifting each sprite by half the texture size makes Position the centre of the
            // sprite.
            Vector2 center = new Vector2(texture.Width, texture.Height) / 2;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            // Ending the batch in finally keeps it from staying open if a draw throws, which would
            // make the next Begin fail.
            try
            {
                foreach (Particle particle in particles)
                    spriteBatch.Draw(texture, particle.Position - center, FadeColor * (1 - particle.Age / particle.Life));
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }

    /// <summary>
    /// Coins thrown up from the bottom edge that fall back.
    /// </summary>
    public class CoinParticles : ParticleEffect
    {
        public CoinParticles(IWidgetManager manager, IWidget parent)
            : base(manager, parent, "Games/Fruitizer/Particles/coin", 30, 900)
        {
        }

        protected override Particle Emit()
        {
            // Coins start at the bottom edge, Y 720, moving up at 700 to 1100. With gravity 900, a
            // coin launched at -900 peaks after one second and is back at its start after two,
            // within its 2.5 s life.
            return new Particle { Position = new Vector2(Between(100, 1180), 720), Velocity = new Vector2(Between(-150, 150), Between(-1100, -700)), Life = 2.5f };
        }
    }

    /// <summary>
    /// Glows that rise slowly over the reels.
    /// </summary>
    public class GlowParticles : ParticleEffect
    {
        public GlowParticles(IWidgetManager manager, IWidget parent)
            : base(manager, parent, "Games/Fruitizer/Particles/glow", 15, -30)
        {
        }

        protected override Particle Emit()
        {
            // No velocity is set, so the gravity of -30 alone speeds each glow upward; over its
            // 1.5 s life it rises roughly 34 pixels.
            return new Particle { Position = new Vector2(Between(69, 1211), Between(46, 646)), Life = 1.5f };
        }
    }

    /// <summary>
    /// Sparks that burst from a point in the sky, a new point now and then.
    /// </summary>
    public class ParticleFireWorks : ParticleEffect
    {
        private Vector2 burst;

        public ParticleFireWorks(IWidgetManager manager, IWidget parent)
            : base(manager, parent, "Games/Fruitizer/Particles/spark", 150, 150)
        {
        }

        public void StartWin()
        {
            Start();
        }

        protected override Particle Emit()
        {
            // The first emit finds burst at zero and picks a point. After that, each particle has
            // a 1 in 40 chance of moving the point, which at 150 per second is about every 0.27 s.
            if (random.Next(40) == 0 || burst == Vector2.Zero)
                burst = new Vector2(Between(200, 1080), Between(80, 360));

            float angle = Between(0, MathHelper.TwoPi);

            // Each spark flies off in a random direction at 80 to 300 pixels per second, and the
            // shared gravity of 150 then bends its path downward.
            return new Particle { Position = burst, Velocity = new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * Between(80, 300), Life = 1.2f };
        }
    }
}
