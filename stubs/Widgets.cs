// Stand-in for the maker's widget framework (RENNONEX.Core): the widget base classes and the
// interfaces the game's widgets are built on. Only what the game calls is here.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core;
using RENNONEX.Core.Animation;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// What a widget's parent is.
    /// </summary>
    public interface IWidget
    {
    }

    public interface IWidgetManager
    {
        SoundManager SoundManager { get; }
        TimerManager Timer { get; }
        bool InGameLoading { get; set; }

        /// <summary>
        /// One named content manager per name, made on first use.
        /// </summary>
        ContentManager ContentByName(string name);
    }
}

namespace RENNONEX.Core.Widgets
{
    using RENNONEX.Core.Interfaces;

    public class Widget : IWidget
    {
        protected IWidgetManager manager;

        private TimeBasedAnimation fade = new TimeBasedAnimation();
        private bool faded;

        public Widget(IWidgetManager manager, IWidget parent)
        {
            this.manager = manager;
        }

        public virtual Vector2 Position { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// White times the fade; fully opaque before any fade.
        /// </summary>
        public Color FadeColor
        {
            get { return Color.White * (faded ? fade.Position : 1f); }
        }

        public virtual void Initialize()
        {
            DoInitWidget();
        }

        protected virtual void DoInitWidget()
        {
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        /// <summary>
        /// Loads the widget's content on demand, from the content manager given.
        /// </summary>
        public virtual void ManualLoadContent(ContentManager content)
        {
            LoadContent(content);
        }

        public virtual void UnLoadContent()
        {
        }

        public virtual void AddedToManager()
        {
        }

        public virtual void RemovedFromManager()
        {
        }

        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }

        /// <summary>
        /// Advances a running fade; a finished fade-out hides the widget.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (fade.Enabled)
            {
                fade.Update(gameTime);

                if (!fade.Enabled && fade.Direction < 0)
                    Visible = false;
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        public virtual void FadeInTransition(TimeSpan time)
        {
            Visible = true;
            faded = true;
            fade.Start(time, 1);
        }

        public virtual void FadeOutTransition(TimeSpan time)
        {
            faded = true;
            fade.Start(time, -1);
        }
    }

    /// <summary>
    /// Draws one texture at Position with FadeColor.
    /// </summary>
    public class TextureWidget : Widget
    {
        private Texture2D texture;

        public TextureWidget(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            BatchDraw = true;
        }

        public string TextureName { get; set; }

        /// <summary>
        /// When set, only ManualLoadContent loads the texture.
        /// </summary>
        public bool ManualLoading { get; set; }

        /// <summary>
        /// When set, Draw wraps its own Begin and End around the texture.
        /// </summary>
        public bool BatchDraw { get; set; }

        public override void LoadContent(ContentManager content)
        {
            if (!ManualLoading)
                ManualLoadContent(content);
        }

        public override void ManualLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(TextureName);
        }

        public override void UnLoadContent()
        {
            texture = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (texture == null)
                return;

            if (BatchDraw)
                spriteBatch.Begin();

            spriteBatch.Draw(texture, Position, FadeColor);

            if (BatchDraw)
                spriteBatch.End();
        }
    }
}
