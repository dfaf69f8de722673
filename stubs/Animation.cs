// Stand-in for the maker's framework (RENNONEX.Core.Animation, RENNONEX.Core.Timer): a time
// based 0-to-1 animation and a one-shot timer.
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    public enum AnimationType
    {
        Loop,
        RunOnce
    }

    /// <summary>
    /// Position runs from 0 to 1 over the given time for direction 1, from 1 to 0 for -1.
    /// </summary>
    public class TimeBasedAnimation
    {
        private TimeSpan duration;
        private TimeSpan elapsed;

        public float Position { get; private set; }
        public int Direction { get; private set; }
        public bool Enabled { get; private set; }

        public void Start(TimeSpan duration, int direction)
        {
            this.duration = duration;
            elapsed = TimeSpan.Zero;
            Direction = direction;
            Position = direction > 0 ? 0f : 1f;
            Enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;

            elapsed += gameTime.ElapsedGameTime;
            float t = duration > TimeSpan.Zero ? (float)Math.Min(1.0, elapsed / duration) : 1f;

            Position = Direction > 0 ? t : 1f - t;
            Enabled = t < 1f;
        }
    }
}

namespace RENNONEX.Core.Timer
{
    /// <summary>
    /// Enabled from Start until the time has run out or Stop is called.
    /// </summary>
    public class SimpleTimer
    {
        private TimeSpan remaining;

        public bool Enabled { get; private set; }

        public void Start(TimeSpan time)
        {
            remaining = time;
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;

            remaining -= gameTime.ElapsedGameTime;
            Enabled = remaining > TimeSpan.Zero;
        }
    }
}
